// Stand-in for the configuration and text types of the RazorEngine package (not served here):
// only the members that NippoFormatter calls.
using RazorEngine.Templating;
using RazorEngine.Text;

namespace RazorEngine
{
    public static class Engine
    {
        public static RazorEngineService Razor { get; set; }
    }
}

namespace RazorEngine.Configuration
{
    public class TemplateServiceConfiguration
    {
        /// <summary>
        /// Turns the values that a template writes into text; without one they are HTML-encoded.
        /// </summary>
        public IEncodedStringFactory EncodedStringFactory { get; set; }
    }
}

namespace RazorEngine.Text
{
    public interface IEncodedStringFactory
    {
        string CreateEncodedString(object value);
    }

    /// <summary>
    /// Writes values as they are, not HTML-encoded.
    /// </summary>
    public class RawStringFactory : IEncodedStringFactory
    {
        public string CreateEncodedString(object value)
        {
            return value == null ? "" : value.ToString();
        }
    }
}
