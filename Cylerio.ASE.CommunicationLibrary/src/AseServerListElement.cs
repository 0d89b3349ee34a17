/*
 * Lets a configuration section hold a list of server entries. Each entry is built as an
 * AseServerElement and keyed by its Index.
 */
using System;
using System.Configuration;

namespace Cylerio.ASE.CommunicationLibrary
{
    public class AseServerListElement : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new AseServerElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((AseServerElement) element).Index;
        }
    }
}
