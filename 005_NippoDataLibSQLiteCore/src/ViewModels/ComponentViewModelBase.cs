using Prism.Mvvm;

namespace NippoDataLib.SQLite.Core.ViewModels
{
    /// <summary>
    /// Base of a component's view models; ComponentInfo is set by the component that creates the
    /// view.
    /// </summary>
    public class ComponentViewModelBase : BindableBase
    {
        private IComponent _componentInfo;
        public IComponent ComponentInfo
        {
            get { return _componentInfo; }
            set { SetProperty(ref _componentInfo, value); }
        }
    }
}
