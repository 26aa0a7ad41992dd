/*
 * Exported so ToolBarControl can import it as its DataContext; it adds nothing to
 * ComponentViewModelBase.
 */
using NippoDataLib.SQLite.Core.ViewModels;
using NippoDataLib.SQLite.Core;
using System.ComponentModel.Composition;


namespace HelpComponent.ViewModels
{
    /// <summary>
    /// ToolBarControl のビューモデルを提供します。
    /// </summary>
    [Export]
    public class ToolBarControlViewModel : ComponentViewModelBase
    {
        public ToolBarControlViewModel() : base()
        {
        }
    }
}
