/*
 * Describes a database provider assembly found through reflection: its name, its full name and the
 * type that implements IDbConnection. IsDatabaseProvider tests whether an assembly has such a
 * type. CreateConnection builds a new connection of that type.
 */
using System;
using System.Data;
using System.Reflection;

namespace MailAttachmentDownloader.Database
{
    public class DatabaseProvider
    {
        private static readonly Type ConnectionInterface = typeof(IDbConnection);

        private string _name;

        public string Name
        {
            get { return _name; }
            private set { _name = value; }
        }

        private string _fullName;

        public string FullName
        {
            get { return _fullName; }
            private set { _fullName = value; }
        }

        private Assembly _assembly;

        public Assembly Assembly
        {
            get { return _assembly; }
            private set { _assembly = value; }
        }

        private Type _connectionType;

        public Type ConnectionType
        {
            get { return _connectionType; }
            private set { _connectionType = value; }
        }

        public DatabaseProvider(System.Reflection.Assembly assembly)
        {
            this.Assembly = assembly;
            // Every ".dll" is removed from the module name, so Foo.Data.dll becomes Foo.Data.
            Name = Assembly.ManifestModule.Name.Replace(".dll",string.Empty);
            FullName = Assembly.FullName;
            // Every matching type overwrites ConnectionType, so the last one in GetTypes order is
            // kept. The interface itself is excluded because it is assignable from itself. When no
            // type matches, ConnectionType stays null.
            foreach (Type t in assembly.GetTypes())
            {
                if (t != ConnectionInterface && ConnectionInterface.IsAssignableFrom(t))
                {
                    ConnectionType = t;
                }
            }
        }

        /// <summary>
        /// Returns true at the first type, other than IDbConnection itself, that implements
        /// IDbConnection. Any exception, such as GetTypes failing to load types, gives false.
        /// </summary>
        public static bool IsDatabaseProvider(Assembly assembly)
        {
            bool isDatabaseProvider = false;
            try
            {
                foreach (Type t in assembly.GetTypes())
                {
                    isDatabaseProvider = (t != ConnectionInterface && ConnectionInterface.IsAssignableFrom(t));
                    if (isDatabaseProvider)
                        break;
                }
            }
            catch (Exception)
            {
            }

            return isDatabaseProvider;
            
        }

        public IDbConnection CreateConnection()
        {
            // Needs ConnectionType to be set and to have a public parameterless constructor, or
            // Activator.CreateInstance throws.
            IDbConnection activateConnection = (IDbConnection)Activator.CreateInstance(ConnectionType);
            if (activateConnection == null) throw  new Exception("Could not create connection for name = "+Name);
            return activateConnection;
        }

       
    }
}
