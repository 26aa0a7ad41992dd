/*
 * Describes the help page component to the host through MEF: the Export of IComponent lets the
 * host discover it, and the fixed properties supply its ID, ordering, display name, version, icon
 * and colour. The two control getters each build their view on first access. Each takes the view
 * model that the view placed in its DataContext and hands it this component through ComponentInfo,
 * so the view model can reach the host connector. ContentViewModel and ToolBarViewModel only
 * return what those getters cached, so they are null until the matching control has been
 * requested. Install and Uninstall add nothing to the base behaviour.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using NippoDataLib.SQLite.Core;
using NippoDataLib.SQLite.Core.Models;
using NippoDataLib.SQLite.Core.ViewModels;
using HelpComponent.ViewModels;
using HelpComponent.Views;


namespace HelpComponent
{
    [Export(typeof(IComponent))]
    public class HelpComponent : ComponentBase
    {
        private UserControl _toolBarControl;
        private UserControl _contentViewControl;
        private ComponentViewModelBase _contentViewModel;
        private IToolBarControlViewModel _toolBarViewModel;

        /// <summary>
        /// コンポーネントの ID です。
        /// </summary>
        public override string ComponentID
        {
            get { return "Help"; }
        }

        /// <summary>
        /// 表示順序です。
        /// </summary>
        public override int Priority
        {
            // Display-order value compared against the other components' Priority values.
            get { return 9000; }
        }

        /// <summary>
        /// コンポーネントの名前です。
        /// </summary>
        public override string ComponentName
        {
            get { return "使用方法"; }
        }

        /// <summary>
        /// コンポーネントのバージョンです。
        /// </summary>
        public override DBVersion ComponentVersion
        {
            get { return new DBVersion(1, 0); }
        }

        /// <summary>
        /// コンポーネントのアイコンです。
        /// </summary>
        public override string ComponentIcon
        {
            get { return "Question"; }
        }

        /// <summary>
        /// コンポーネントのカラーです。
        /// </summary>
        public override string ComponentColor
        {
            get { return "#78858e"; }
        }

        /// <summary>
        /// ツールバーに表示する UserControl です。
        /// </summary>
        public override UserControl ToolBarControl
        {
            get
            {
                // Built lazily once, so later reads return the same control and its view model is
                // wired only once.
                if (_toolBarControl == null)
                {
                    _toolBarControl = new ToolBarControl();

                    var vm = _toolBarControl.DataContext as ComponentViewModelBase;
                    // ComponentInfo is assigned only when the DataContext is a
                    // ComponentViewModelBase; otherwise the view model is left unwired.
                    if (vm != null) vm.ComponentInfo = this;

                    // This is an as-cast, so if the DataContext does not implement
                    // IToolBarControlViewModel, ToolBarViewModel stays null.
                    _toolBarViewModel = _toolBarControl.DataContext as IToolBarControlViewModel;
                }
                return _toolBarControl;
            }
        }

        /// <summary>
        /// コンテンツに表示する UserControl です。
        /// </summary>
        public override UserControl ContentViewControl
        {
            get
            {
                if (_contentViewControl == null)
                {
                    _contentViewControl = new PageContent();
                    _contentViewModel = _contentViewControl.DataContext as ComponentViewModelBase;
                    // This must happen before the control raises Loaded, because the loaded
                    // command reads ComponentInfo.Connector to list the installed components.
                    if (_contentViewModel != null) _contentViewModel.ComponentInfo = this;
                }
                return _contentViewControl;
            }
        }

        /// <summary>
        /// Null until ContentViewControl has been read at least once.
        /// </summary>
        public override ComponentViewModelBase ContentViewModel { get { return _contentViewModel; } }
        public override IToolBarControlViewModel ToolBarViewModel { get { return _toolBarViewModel; } }

        /// <summary>
        /// NippoDataLib.NET へのコンポーネントのインストール時に呼び出されます。
        /// </summary>
        /// <param name="handler">コンポーネントの状態を報告するのに利用するハンドラです。</param>
        /// <returns>インストールに成功したかどうかです。</returns>
        public override bool Install(UpdateMessageHandler handler)
        {
            return base.Install(handler);
        }

        /// <summary>
        /// NippoDataLib.NET からのコンポーネントのアンインストール時に呼び出されます。
        /// </summary>
        /// <param name="handler">コンポーネントの状態を報告するのに利用するハンドラです。</param>
        /// <returns>アンインストールに成功したかどうかです。</returns>
        public override bool Uninstall(UpdateMessageHandler handler)
        {
            return base.Uninstall(handler);
        }
    }
}
