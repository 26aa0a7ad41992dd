/*
 * Toolbar view that gets its ToolBarControlViewModel from the shared container, scoped to this
 * assembly's folder, and uses it as its DataContext.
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
    /// ToolBarControl.xaml の相互作用ロジック
    /// </summary>
    public partial class ToolBarControl : UserControl
    {
        public ToolBarControl()
        {
            InitializeComponent();
            // Runs before the DataContext assignment, so ViewModel is already imported when it is
            // bound.
            SharedDIContainer.SatisfyImportsOnce(Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName, this);
            this.DataContext = ViewModel;
        }

        /// <summary>
        /// ViewModel を取得または設定します。
        /// </summary>
        [Import(typeof(ToolBarControlViewModel))]
        public ToolBarControlViewModel ViewModel { get; set; }
    }
}
