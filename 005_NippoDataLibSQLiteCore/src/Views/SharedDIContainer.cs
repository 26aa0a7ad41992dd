using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;

namespace NippoDataLib.SQLite.Core.Views
{
    /// <summary>
    /// One MEF container per folder over the assemblies in that folder; the connector given to it
    /// is exported under "ApplicationDBConnector".
    /// </summary>
    public static class SharedDIContainer
    {
        private static readonly Dictionary<string, AggregateCatalog> _catalogs = new Dictionary<string, AggregateCatalog>();
        private static readonly Dictionary<string, CompositionContainer> _containers = new Dictionary<string, CompositionContainer>();
        private static readonly Dictionary<string, DBConnector> _connectors = new Dictionary<string, DBConnector>();

        /// <summary>
        /// Given a connector other than the one exported, the folder gets a new container, so no
        /// part holds the former database; without one the current container is kept.
        /// </summary>
        public static CompositionContainer GetContainer(string folder, DBConnector connector)
        {
            if (!_containers.ContainsKey(folder) || (connector != null && connector != _connectors[folder]))
            {
                var container = new CompositionContainer(GetCatalog(folder));
                if (connector != null)
                {
                    container.ComposeExportedValue("ApplicationDBConnector", connector);
                }
                _containers[folder] = container;
                _connectors[folder] = connector;
            }
            return _containers[folder];
        }

        public static void SatisfyImportsOnce(string folder, object part)
        {
            GetContainer(folder, null).SatisfyImportsOnce(part);
        }

        /// <summary>
        /// An assembly whose types can't all be loaded (one naming WPF types under Mono) is left
        /// out, so that it does not break the whole container.
        /// </summary>
        private static AggregateCatalog GetCatalog(string folder)
        {
            if (!_catalogs.ContainsKey(folder))
            {
                var catalog = new AggregateCatalog();
                foreach (var file in Directory.GetFiles(folder, "*.dll"))
                {
                    try
                    {
                        var assemblyCatalog = new AssemblyCatalog(file);
                        assemblyCatalog.Parts.ToList();
                        catalog.Catalogs.Add(assemblyCatalog);
                    }
                    catch (Exception)
                    {
                    }
                }
                _catalogs[folder] = catalog;
            }
            return _catalogs[folder];
        }
    }
}
