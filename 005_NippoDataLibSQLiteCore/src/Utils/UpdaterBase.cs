using NippoDataLib.SQLite.Core.Models;

namespace NippoDataLib.SQLite.Core.Utils
{
    /// <summary>
    /// Base of the update steps: each step creates its layout or updates the one before it.
    /// </summary>
    public abstract class UpdaterBase : IDBConstructor
    {
        protected IDBConnector DBConnector { get; private set; }

        public abstract DBVersion ConstructorDBVersion { get; }

        public abstract DBVersion SupportedMinVersion { get; }

        public void SetDBConnector(IDBConnector dbConnector)
        {
            DBConnector = dbConnector;
        }

        public void Create()
        {
            OnCreate();
        }

        public void Update(UpdateMessageHandler handler)
        {
            OnUpdate(handler);
        }

        protected abstract void OnCreate();

        protected abstract void OnUpdate(UpdateMessageHandler handler);
    }
}
