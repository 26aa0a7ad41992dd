// Stand-in for the template service of the RazorEngine package (not served here): only the
// members that NippoFormatter calls. Templates are parsed by Microsoft.AspNet.Razor into C# and
// compiled by the framework's C# compiler.
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Web.Razor;
using System.Web.Razor.Generator;
using Microsoft.CSharp;
using RazorEngine.Configuration;
using RazorEngine.Text;

namespace RazorEngine.Templating
{
    public class RazorEngineService : IDisposable
    {
        private readonly TemplateServiceConfiguration _config;
        private readonly Dictionary<string, string> _templates = new Dictionary<string, string>();
        private readonly Dictionary<string, Type> _compiled = new Dictionary<string, Type>();

        private RazorEngineService(TemplateServiceConfiguration config)
        {
            _config = config;
        }

        public static RazorEngineService Create(TemplateServiceConfiguration config)
        {
            return new RazorEngineService(config);
        }

        public void AddTemplate(string name, string templateSource)
        {
            _templates[name] = templateSource;
        }

        /// <summary>
        /// Compiles the named template into a class whose Model is of the given type.
        /// </summary>
        public void Compile(string name, Type modelType)
        {
            var host = new RazorEngineHost(new CSharpRazorCodeLanguage())
            {
                DefaultNamespace = "RazorEngine.Compiled",
                DefaultClassName = "Template",
                DefaultBaseClass = typeof(TemplateBase<>).FullName.Replace("`1", "") + "<" + modelType.FullName + ">",
                GeneratedClassContext = new GeneratedClassContext("Execute", "Write", "WriteLiteral"),
            };
            host.NamespaceImports.Add("System");
            host.NamespaceImports.Add("System.Linq");
            host.NamespaceImports.Add("System.Collections.Generic");
            var code = new RazorTemplateEngine(host).GenerateCode(new StringReader(_templates[name]));
            if (!code.Success)
            {
                throw new InvalidOperationException("Template parse failed: " + string.Join("; ", code.ParserErrors.Select(e => e.ToString())));
            }

            // Only System.Core, the template base's assembly, the model's assembly and that
            // assembly's direct references are passed to the compiler, so a template can use types
            // from these alone. RazorEngine's default resolver references every assembly loaded in
            // the AppDomain.
            var parameters = new CompilerParameters { GenerateInMemory = true };
            parameters.ReferencedAssemblies.Add(typeof(Enumerable).Assembly.Location);
            parameters.ReferencedAssemblies.Add(typeof(TemplateBase).Assembly.Location);
            parameters.ReferencedAssemblies.Add(modelType.Assembly.Location);
            foreach (var reference in modelType.Assembly.GetReferencedAssemblies().Where(r => r.Name != "mscorlib"))
            {
                parameters.ReferencedAssemblies.Add(Assembly.Load(reference).Location);
            }
            var results = new CSharpCodeProvider().CompileAssemblyFromDom(parameters, code.GeneratedCode);
            if (results.Errors.HasErrors)
            {
                throw new InvalidOperationException("Template compile failed: " + string.Join("; ", results.Errors.Cast<CompilerError>().Select(e => e.ToString())));
            }
            _compiled[name] = results.CompiledAssembly.GetType("RazorEngine.Compiled.Template");
        }

        /// <summary>
        /// modelType is ignored here, and the template compiled under the name runs with whatever
        /// model type it was built for. RazorEngine looks up the compiled template by both the key
        /// and the model type.
        /// </summary>
        public string Run(string name, Type modelType, object model)
        {
            var template = (TemplateBase)Activator.CreateInstance(_compiled[name]);
            template.ModelObject = model;
            template.EncodedStringFactory = _config.EncodedStringFactory;
            template.Execute();
            return template.Output.ToString();
        }

        public void Dispose()
        {
            _templates.Clear();
            _compiled.Clear();
        }
    }

    /// <summary>
    /// Base of the compiled templates: the generated Execute writes the text through Write and
    /// WriteLiteral.
    /// </summary>
    public abstract class TemplateBase
    {
        internal object ModelObject { get; set; }
        internal IEncodedStringFactory EncodedStringFactory { get; set; }
        internal StringBuilder Output { get; } = new StringBuilder();

        public abstract void Execute();

        public void Write(object value)
        {
            Output.Append(EncodedStringFactory != null ? EncodedStringFactory.CreateEncodedString(value) : WebUtility.HtmlEncode(value == null ? "" : value.ToString()));
        }

        public void WriteLiteral(string literal)
        {
            Output.Append(literal);
        }
    }

    public abstract class TemplateBase<T> : TemplateBase
    {
        public T Model
        {
            get { return (T)ModelObject; }
        }
    }
}
