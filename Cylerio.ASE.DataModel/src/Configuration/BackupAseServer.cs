/*
 * Holds one pairing of a server with a backup server at a given priority position, and turns it
 * into an XML element and back. SerializeObject writes a BackupASEServer element with three
 * integer children, and DeSerializeObject reads that same shape. Both methods rely on the same
 * element names, so output from one can be read by the other. Any value that is not set, or cannot
 * be read, is -1.
 */
namespace Cylerio.ASE.DataModel.Configuration {
    using System;
    using System.Diagnostics.Contracts;
    using System.Xml;

    using Cylerio.ASE.CommonLibrary;
    using Cylerio.CommonLibrary.Logging;

    public class BackupAseServer {
        #region Properties

        private int serverNameId;
        /// <summary>
        /// Index in ApplicationSettings.ServerNames
        /// </summary>
        public int ServerNameId {
            get { return serverNameId; }
            set { serverNameId = value; }
        }

        private int backupServerNameId;
        /// <summary>
        /// Index in ApplicationSettings.ServerNames
        /// </summary>
        public int BackupServerNameId {
            get { return backupServerNameId; }
            set { backupServerNameId = value; }
        }

        private int index;
        /// <summary>
        /// Index in backup priority
        /// Ie 0 is primary backupserver, 1 is secondary backup server ...
        /// </summary>
        public int Index {
            get { return index; }
            set { index = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Default constructor
        /// </summary>
        public BackupAseServer() {
            // -1 marks each value as unset. This matches the defaults DeSerializeObject keeps when
            // a child element is missing.
            serverNameId = -1;
            backupServerNameId = -1;
            index = -1;
        }

        public BackupAseServer(int serverNameId, int backupServerNameId, int index) {
            this.serverNameId = serverNameId;
            this.backupServerNameId = backupServerNameId;
            this.index = index;
        }

        /// <summary>
        /// Serializes a ASE server configuration
        /// </summary>
        /// <returns></returns>
        public XmlElement SerializeObject(XmlDocument document) {
            try {
                // These element names must match the case labels in DeSerializeObject, or a
                // written value is silently dropped when it is read back.
                XmlElement node = document.CreateElement("BackupASEServer");
                XmlElement element = document.CreateElement("ServerNameId");
                element.InnerText = ServerNameId.ToString();
				node.AppendChild(element);

                element = document.CreateElement("BackupServerNameId");
                element.InnerText = BackupServerNameId.ToString();
                node.AppendChild(element);

                element = document.CreateElement("Index");
                element.InnerText = Index.ToString();
                node.AppendChild(element);

                return node;
            } catch(Exception ex) {
                // Any failure is logged rather than thrown, for example when document is null and
                // CreateElement cannot be called, so callers must handle a null result.
                Logger.LogException(ex);
            }
            return null;
        }

        public static BackupAseServer DeSerializeObject(XmlElement element) {
            // Null input or an element with a different name returns null, so callers can tell a
            // rejected element from one that was only partly read.
            if(element == null || element.Name != "BackupASEServer") {
                return null;
            }

            int serverNameId = -1;
            int backupServerNameId = -1;
            int index = -1;

            // Children with unknown names are ignored. If a name repeats, the last readable value
            // wins. For example, with <Index>2</Index><Index>x</Index>, parsing "x" fails and is
            // logged, so index stays 2.
            foreach(XmlElement childElement in element) {
                switch(childElement.Name) {
                    case "ServerNameId":
                        try {
                            serverNameId = Int32.Parse(childElement.InnerText);
                        } catch(Exception ex) {
                            Logger.LogException(ex);
                        }
                        break;

                    case "BackupServerNameId":
                        try {
                            backupServerNameId = Int32.Parse(childElement.InnerText);
                        } catch(Exception ex) {
                            Logger.LogException(ex);
                        }
                        break;

                    case "Index":
                        try {
                            index = Int32.Parse(childElement.InnerText);
                        } catch(Exception ex) {
                            Logger.LogException(ex);
                        }
                        break;
                }

            }

            // Once the name check passes, an object is always returned. If no child could be read,
            // all three values are -1.
            return new BackupAseServer(serverNameId, backupServerNameId, index);
        }

        #endregion
    }
}
