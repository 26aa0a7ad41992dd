/*
 * Hosts the help page. The constructor fills the imported ViewModel from the shared container
 * scoped to this assembly's folder, binds it as DataContext, and runs its LoadedCommand on every
 * Loaded event.
 */
using System.ComponentModel.Composition;
using System.IO;
using System.Reflection;
using System.Windows.Controls;
using HelpComponent.ViewModels;
using NippoDataLib.SQLite.Core.Views;

namespace HelpComponent.Views
{
    /// <summary>
    /// ViewModel と連動する PageContent.xaml です。
    /// </summary>
    public partial class PageContent : UserControl
    {
        public PageContent()
        {
            this.InitializeComponent();
            // The import must be satisfied before the next line runs, otherwise DataContext would
            // be set to null.
            SharedDIContainer.SatisfyImportsOnce(Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName, this);
            this.DataContext = ViewModel;
            this.Loaded += (sender, e) => ViewModel.LoadedCommand.Execute(null);
        }

        /// <summary>
        /// ViewModel を取得または設定します
        /// </summary>
        [Import(typeof(PageContentViewModel))]
        public PageContentViewModel ViewModel { get; set; }

        public void Navigate(string filePath)
        {
        }
    }
}
