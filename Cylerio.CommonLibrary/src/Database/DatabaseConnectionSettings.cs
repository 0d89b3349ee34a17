/*
 * Holds the values a connection string is built from and writes and reads them as XML by hand.
 * Each value setter goes through SetValue, which ignores an equal value and otherwise stores it,
 * sets IsDirty and raises PropertyChanged under the value's tag name. DeSerializeObject fills a
 * fresh object through those same setters and then clears IsDirty, so a loaded object starts
 * clean. MaxNumberOfTries is written and read, yet it neither marks the object dirty nor appears
 * in the connection string.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using Cylerio.CommonLibrary.Constants;
using Cylerio.CommonLibrary.DataObjects;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.CommonLibrary.Database
{
    /// <summary>
    /// Connection settings of the database. Changing a value that the connection string holds
    /// sets IsDirty, so a caller can tell that a reconnect is needed.
    /// </summary>
    public class DatabaseConnectionSettings : NotifyPropertyChangedObject, IDatabaseConnectionSettings
    {
        /// <summary>
        /// A new object therefore builds a MySQL connection string.
        /// </summary>
        private DatabaseType _databaseType = DatabaseType.MySql;
        private string _serverName;
        private string _databaseName;
        private string _userName;
        private string _password;

        public DatabaseType DatabaseType
        {
            get { return _databaseType; }
            set { SetValue(ref _databaseType, value, CommonTagLibrary.DatabaseTypeTag); }
        }

        public string ServerName
        {
            get { return _serverName; }
            set { SetValue(ref _serverName, value, CommonTagLibrary.ServerNameTag); }
        }

        public string DatabaseName
        {
            get { return _databaseName; }
            set { SetValue(ref _databaseName, value, CommonTagLibrary.DatabaseNameTag); }
        }

        public string UserName
        {
            get { return _userName; }
            set { SetValue(ref _userName, value, CommonTagLibrary.UserNameTag); }
        }

        public string Password
        {
            get { return _password; }
            set { SetValue(ref _password, value, CommonTagLibrary.PasswordTag); }
        }

        /// <summary>
        /// A plain property: changing it does not set IsDirty.
        /// </summary>
        public int MaxNumberOfTries { get; set; } = 3;

        /// <summary>
        /// XmlIgnore keeps XmlSerializer from writing this flag and the derived connection string.
        /// </summary>
        [XmlIgnore]
        public bool IsDirty { get; set; }

        [XmlIgnore]
        public string ConnectionString
        {
            get
            {
                // Rebuilt on each read; MySQL with server "db1", database "ase", user "u" and
                // password "p" gives
                // "Server=db1;Database=ase;Uid=u;Pwd=p;CharSet=utf8mb4;SslMode=None". A null value
                // leaves its slot empty.
                switch (DatabaseType)
                {
                    case DatabaseType.MySql:
                        return $"Server={ServerName};Database={DatabaseName};Uid={UserName};Pwd={Password};CharSet=utf8mb4;SslMode=None";
                    case DatabaseType.MsSql:
                        return $"Data Source={ServerName};Initial Catalog={DatabaseName};User ID={UserName};Password={Password}";
                    case DatabaseType.Access2007:
                        // For Access the DatabaseName is the database file; ServerName and
                        // UserName are not used.
                        return $"Provider=Microsoft.ACE.OLEDB.12.0;Data Source={DatabaseName};Jet OLEDB:Database Password={Password}";
                    default:
                        // Any type other than the three above.
                        return $"Provider=Microsoft.Jet.OLEDB.4.0;Data Source={DatabaseName};Jet OLEDB:Database Password={Password}";
                }
            }
        }

        public DatabaseConnectionSettings Clone()
        {
            // A shallow copy: IsDirty and the PropertyChanged handlers are copied too, so handlers
            // of the original also hear the clone's changes.
            return (DatabaseConnectionSettings)MemberwiseClone();
        }

        public void SerializeObject(XmlWriter xmlWriter)
        {
            xmlWriter.WriteStartElement(CommonTagLibrary.DatabaseConnectionSettingsTag);
            // Written as its number, which DeSerializeObject reads back with int.TryParse.
            xmlWriter.WriteElementString(CommonTagLibrary.DatabaseTypeTag, ((int)DatabaseType).ToString());
            xmlWriter.WriteElementString(CommonTagLibrary.ServerNameTag, ServerName);
            xmlWriter.WriteElementString(CommonTagLibrary.DatabaseNameTag, DatabaseName);
            xmlWriter.WriteElementString(CommonTagLibrary.UserNameTag, UserName);
            xmlWriter.WriteElementString(CommonTagLibrary.PasswordTag, Password);
            xmlWriter.WriteElementString("MaxNumberOfTries", MaxNumberOfTries.ToString());
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Reads the first DatabaseConnectionSettings element of the reader, which may be the
        /// element itself or a whole message around it.
        /// </summary>
        public static DatabaseConnectionSettings DeSerializeObject(XmlReader xmlReader)
        {
            var settings = new DatabaseConnectionSettings();
            try
            {
                // Without such an element the defaults are returned, still marked clean.
                if (!xmlReader.ReadToFollowing(CommonTagLibrary.DatabaseConnectionSettingsTag))
                {
                    return settings;
                }

                // The subtree limits the loop to this element and its children.
                var subtree = xmlReader.ReadSubtree();
                string nodeName = null;
                while (subtree.Read())
                {
                    if (subtree.NodeType == XmlNodeType.Element)
                    {
                        // Text is matched to the last start tag seen; an empty element has no text
                        // node, so its property keeps the default.
                        nodeName = subtree.Name;
                    }
                    else if (subtree.NodeType == XmlNodeType.Text || subtree.NodeType == XmlNodeType.CDATA)
                    {
                        // Text that is not a number is ignored and the type stays MySql.
                        if (nodeName == CommonTagLibrary.DatabaseTypeTag && int.TryParse(subtree.Value, out int databaseType))
                            settings.DatabaseType = (DatabaseType)databaseType;
                        else if (nodeName == CommonTagLibrary.ServerNameTag)
                            settings.ServerName = subtree.Value;
                        else if (nodeName == CommonTagLibrary.DatabaseNameTag)
                            settings.DatabaseName = subtree.Value;
                        else if (nodeName == CommonTagLibrary.UserNameTag)
                            settings.UserName = subtree.Value;
                        else if (nodeName == CommonTagLibrary.PasswordTag)
                            settings.Password = subtree.Value;
                        else if (nodeName == "MaxNumberOfTries" && int.TryParse(subtree.Value, out int tries))
                            settings.MaxNumberOfTries = tries;
                    }
                }
            }
            catch (Exception ex)
            {
                // A read error is logged and the values read so far are kept.
                Logger.LogException(ex);
            }

            // Clears the flag the setters raised while loading.
            settings.IsDirty = false;
            return settings;
        }

        private void SetValue<TValue>(ref TValue field, TValue value, string propertyName)
        {
            // Equals(object, object) handles nulls, so setting null over null does not mark the
            // object dirty.
            if (Equals(field, value))
            {
                return;
            }

            field = value;
            IsDirty = true;
            NotifyPropertyChanged(propertyName);
        }
    }
}
