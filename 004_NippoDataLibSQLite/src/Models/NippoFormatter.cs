/*
 * Renders the loaded nippo through a Razor template file. GetText copies the imported model's
 * connector, record and lists into a fresh NippoDataModel, compiles the template against that type
 * in a service created for this call, and runs it with the copy as the model.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using RazorEngine;
using RazorEngine.Configuration;
using RazorEngine.Templating;
using RazorEngine.Text;

namespace NippoDataLib.SQLite.Models
{
    [Export]
    public class NippoFormatter
    {
        [Import]
        public NippoDataModel SelectedNippoDataModel { get; set; }

        public string GetText(string templatePath)
        {
            var template = File.ReadAllText(templatePath);

            var config = new TemplateServiceConfiguration();
            // RawStringFactory writes model values into the output without HTML encoding.
            config.EncodedStringFactory = new RawStringFactory();
            using (var service = RazorEngineService.Create(config))
            {
                // Assigning WorkData here hooks the same items a second time, so the model is
                // closed once the text is made.
                var nippoModel = new NippoDataModel()
                {
                    DBConnector = SelectedNippoDataModel.DBConnector,
                    NippoData = SelectedNippoDataModel.NippoData,
                    WorkData = SelectedNippoDataModel.WorkData,
                    RestData = SelectedNippoDataModel.RestData,
                };

                Engine.Razor = service;
                service.AddTemplate(templatePath, template);
                service.Compile(templatePath, typeof(NippoDataModel));
                var result = service.Run(templatePath, typeof(NippoDataModel), nippoModel);
                // Close clears only the copy; the handlers it removes belong to the copy, so the
                // imported model stays hooked.
                nippoModel.Close();

                //改行コードを修正
                return result.Replace("\r\n", "\n");
            }
        }
    }
}
