using System.Collections.Generic;
using System.IO;
using System.Linq;
using NippoDataLib.SQLite.Core.Models;
using NippoDataLib.SQLite.Core.Queries;
using NippoDataLib.SQLite.Core.Views;

namespace NippoDataLib.SQLite.Core
{
    /// <summary>
    /// Finds the components and installs the tables of an IDBConstructor contract; names no WPF
    /// type, so that its routine also runs where the components' views can't.
    /// </summary>
    public static class ComponentManager
    {
        /// <summary>
        /// The VERSION row of the report tables, which the "Nippo" constructors make.
        /// </summary>
        public const string CoreComponentName = "Core";

        private static string CoreFolder
        {
            get { return Directory.GetParent(typeof(ComponentManager).Assembly.Location).FullName; }
        }

        /// <summary>
        /// The installed components found in Core's folder, each given the connector, in Priority
        /// order.
        /// </summary>
        public static List<IComponent> GetComponentList(IDBConnector connector)
        {
            var list = new List<IComponent>();
            foreach (var component in SharedDIContainer.GetContainer(CoreFolder, null).GetExportedValues<IComponent>())
            {
                component.Connector = connector;
                if (component.InstalledVersion != null)
                {
                    list.Add(component);
                }
            }
            return list.OrderBy(component => component.Priority).ToList();
        }

        public static DBVersion GetInstalledVersion(IDBConnector connector, string componentName)
        {
            return new VersionQuery(connector).GetVersion(componentName);
        }

        /// <summary>
        /// Brings the tables of a contract's IDBConstructor exports to the newest of them: with no
        /// VERSION row for the component, the newest one's Create; else each newer one's Update in
        /// the order of its "Version" metadata. Each step is recorded in VERSION, then
        /// componentVersion when one is given. Gives the version installed.
        /// </summary>
        public static DBVersion InstallDB(IDBConnector connector, string contract, string componentName, DBVersion componentVersion, UpdateMessageHandler handler)
        {
            var versionQuery = new VersionQuery(connector);
            var installed = versionQuery.GetVersion(componentName);
            var constructors = SharedDIContainer.GetContainer(CoreFolder, null)
                .GetExports<IDBConstructor, IDictionary<string, object>>(contract)
                .OrderBy(export => (int)export.Metadata["Version"]).Select(export => export.Value).ToList();

            if (installed == null && constructors.Count > 0)
            {
                var newest = constructors.Last();
                newest.SetDBConnector(connector);
                newest.Create();
                installed = newest.ConstructorDBVersion;
                versionQuery.SetVersion(componentName, installed);
            }
            else if (installed != null)
            {
                foreach (var constructor in constructors.Where(constructor => constructor.ConstructorDBVersion.CompareTo(installed) > 0).ToList())
                {
                    constructor.SetDBConnector(connector);
                    constructor.Update(handler);
                    installed = constructor.ConstructorDBVersion;
                    versionQuery.SetVersion(componentName, installed);
                }
            }

            if (componentVersion != null)
            {
                installed = componentVersion;
                versionQuery.SetVersion(componentName, installed);
            }
            return installed;
        }

        public static void UninstallDB(IDBConnector connector, string componentName)
        {
            new VersionQuery(connector).DeleteVersion(componentName);
        }
    }
}
