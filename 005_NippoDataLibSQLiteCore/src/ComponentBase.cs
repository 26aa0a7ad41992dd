using System.Windows.Controls;
using NippoDataLib.SQLite.Core.Models;
using NippoDataLib.SQLite.Core.ViewModels;

namespace NippoDataLib.SQLite.Core
{
    /// <summary>
    /// Base of the components: installs, updates and uninstalls a component through
    /// ComponentManager, with ComponentID as its VERSION row and its constructors' contract.
    /// </summary>
    public abstract class ComponentBase : IComponent
    {
        public abstract string ComponentID { get; }
        public abstract int Priority { get; }
        public abstract string ComponentName { get; }
        public IDBConnector Connector { get; set; }
        public abstract DBVersion ComponentVersion { get; }
        public abstract string ComponentIcon { get; }
        public abstract string ComponentColor { get; }

        public abstract UserControl ToolBarControl { get; }
        public abstract IToolBarControlViewModel ToolBarViewModel { get; }
        public abstract UserControl ContentViewControl { get; }
        public abstract ComponentViewModelBase ContentViewModel { get; }

        /// <summary>
        /// The component's row in VERSION, null when it has none.
        /// </summary>
        public DBVersion InstalledVersion
        {
            get { return ComponentManager.GetInstalledVersion(Connector, ComponentID); }
        }

        public virtual bool Install(UpdateMessageHandler handler)
        {
            ComponentManager.InstallDB(Connector, ComponentID, ComponentID, ComponentVersion, handler);
            return true;
        }

        public virtual bool Update(UpdateMessageHandler handler)
        {
            ComponentManager.InstallDB(Connector, ComponentID, ComponentID, ComponentVersion, handler);
            return true;
        }

        public virtual bool Uninstall(UpdateMessageHandler handler)
        {
            ComponentManager.UninstallDB(Connector, ComponentID);
            return true;
        }
    }
}
