/*
 * Describes one server entry read from the application's configuration. Each entry has a required
 * integer index, which is its key within the collection, a required IP address string and a
 * required integer port, all read through the element's indexer.
 */
using System;
using System.Configuration;


namespace Cylerio.ASE.CommunicationLibrary
{
    public class AseServerElement : ConfigurationElement
    {
        [ConfigurationProperty("index", IsRequired = true, IsKey = true, IsDefaultCollection = false)]
        public int Index
        {
            get
            {
                return (int) this["index"];
            }
        }

        [ConfigurationProperty("ipAddress", IsRequired = true, IsKey = false, IsDefaultCollection = false)]
        public string IpAddress
        {
            get
            {
                return (string) this["ipAddress"];
            }
        }

        [ConfigurationProperty("port", IsRequired = true, IsKey = false, IsDefaultCollection = false)]
        public int Port
        {
            get
            {
                return (int) this["port"];
            }
        }
    }
}
