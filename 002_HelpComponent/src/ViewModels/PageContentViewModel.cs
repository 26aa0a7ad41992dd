/*
 * Gathers the text shown on the help page. When the view runs LoadedCommand, it reads a readme, a
 * licence and a third-party licence file from the current working directory. It also composes a
 * version summary from the host's entry assembly and the installed component list. Every property
 * goes through SetProperty, so bound views update as the command assigns them.
 */
using Prism.Commands;
using Prism.Mvvm;
using NippoDataLib.SQLite.Core;
using NippoDataLib.SQLite.Core.ViewModels;
using System.ComponentModel.Composition;
using System.IO;
using System.Reflection;
using System;


namespace HelpComponent.ViewModels
{
    [Export]
    public class PageContentViewModel : ComponentViewModelBase
    {
        private string _readmeText;
        private string _versionText;
        private string _eulaText;
        private string _thirdPartyLicenceText;
        private DelegateCommand _loadedCommand;

        public PageContentViewModel() : base()
        {
        }

        /// <summary>
        /// Readme の内容を取得または設定します。
        /// </summary>
        public string ReadmeText
        {
            get { return _readmeText; }
            set { SetProperty(ref _readmeText, value); }
        }

        /// <summary>
        /// バージョン情報を取得または設定します。
        /// </summary>
        public string VersionText
        {
            get { return _versionText; }
            set { SetProperty(ref _versionText, value); }
        }

        /// <summary>
        /// 使用許諾契約書の内容を取得または設定します。
        /// </summary>
        public string EulaText
        {
            get { return _eulaText; }
            set { SetProperty(ref _eulaText, value); }
        }

        /// <summary>
        /// サードパーティーライセンスの内容を取得または設定します。
        /// </summary>
        public string ThirdPartyLicenceText
        {
            get { return _thirdPartyLicenceText; }
            set { SetProperty(ref _thirdPartyLicenceText, value); }
        }

        public DelegateCommand LoadedCommand
        {
            // Created on first access and cached, so the bindings and the view's Loaded handler
            // share one command instance.
            get { return _loadedCommand ?? (_loadedCommand = new DelegateCommand(ExecuteLoadedCommand)); }
        }

        private void ExecuteLoadedCommand()
        {
            string fileName;

            // Readme
            try
            {
                fileName = Path.Combine(Directory.GetCurrentDirectory(), "readme.txt");
                // Any failure, such as a missing file, is swallowed and leaves ReadmeText at its
                // previous value, which is null on the first load.
                ReadmeText = File.ReadAllText(fileName);
            }
            catch (Exception)
            {
            }

            // Info
            var assembly = Assembly.GetEntryAssembly();

            var assemblyTitleAttribute = (AssemblyTitleAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyTitleAttribute));
            var assemblyCopyrightAttribute = (AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyCopyrightAttribute));
            var verno = assembly.GetName().Version;

            // Relies on ComponentInfo having been set by HelpComponent. Each listed component adds
            // one line of its name, " Ver.", its version's ToString and "\n".
            var list = ComponentManager.GetComponentList(ComponentInfo.Connector);
            string other = "";
            foreach (var component in list)
            {
                other = other + component.ComponentName + " Ver." + component.ComponentVersion.ToString() + "\n";
            }

            VersionText = string.Format("{0} Ver.{1}\r\n{2}\r\n[著作権]\r\n{3}\r\n\r\n[連絡先]\r\nhttp://vendor.example/\r\nsupport@vendor.example", assemblyTitleAttribute.Title, verno, other, assemblyCopyrightAttribute.Copyright);

            // EULA
            try
            {
                // As with the readme, a missing licence file is ignored without error.
                EulaText = File.ReadAllText("license.txt");
            }
            catch (Exception)
            {
            }

            // Third party license
            try
            {
                fileName = Path.Combine(Directory.GetCurrentDirectory(), "3rd_party_license.txt");
                ThirdPartyLicenceText = File.ReadAllText(fileName);
            }
            catch (Exception)
            {
            }
        }
    }
}
