/*
 * Declares the contracts for a pluggable component: identity and display settings, a database
 * connector it is given, the version it ships and the version installed, and its toolbar and
 * content views with their view models. It also declares install, uninstall and update steps that
 * report progress as text through an UpdateMessageHandler.
 */
using System.Windows.Controls;
using NippoDataLib.SQLite.Core.Models;
using NippoDataLib.SQLite.Core.ViewModels;

namespace NippoDataLib.SQLite.Core
{
    public interface IComponent
    {
        string ComponentID { get; }
        int Priority { get; }
        string ComponentName { get; }
        IDBConnector Connector { get; set; }
        DBVersion ComponentVersion { get; }
        DBVersion InstalledVersion { get; }
        string ComponentIcon { get; }
        string ComponentColor { get; }

        UserControl ToolBarControl { get; }
        IToolBarControlViewModel ToolBarViewModel { get; }
        UserControl ContentViewControl { get; }
        ComponentViewModelBase ContentViewModel { get; }

        bool Install(UpdateMessageHandler handler);
        bool Uninstall(UpdateMessageHandler handler);
        bool Update(UpdateMessageHandler handler);
    }

    public interface IDBConnector
    {
        /// <summary>
        /// Passes the connection to the caller's visitor through SetConnection instead of returning
        /// it.
        /// </summary>
        void GetConnection(ISQLiteDBVisitor visitor);
        void Restore(string dbFilePath);
    }

    public interface IDBConstructor
    {
        void Update(UpdateMessageHandler handler);
        void Create();

        DBVersion ConstructorDBVersion { get; }

        void SetDBConnector(IDBConnector dbConnector);
    }
}
