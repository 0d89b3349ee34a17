/*
 * Holds a configuration collection of UriRequestElement entries.
 */
using System.Configuration;

namespace Cylerio.ASE.ServerCode.Server {
  /// <summary>
  /// List of son uris
  /// </summary>
  public class UriRequestListElement : ConfigurationElementCollection
  {
    protected override ConfigurationElement CreateNewElement()
    {
      return (new UriRequestElement());
    }

    protected override object GetElementKey(ConfigurationElement element)
    {
      // Each entry is keyed by its required uriRequest string.
      return ((UriRequestElement)element).UriRequest;
    }
  }
}
