/*
 * Defines a configuration section whose uriRequestList element holds the configured URI request
 * entries.
 */
using System.Configuration;

namespace Cylerio.ASE.ServerCode.Server {
  /// <summary>
  /// ASUpdate server configuration section.
  /// </summary>  
  public class ServerConfigSection : ConfigurationSection
  {
    [ConfigurationProperty("uriRequestList")]
    public UriRequestListElement UriRequestList
    {
      // Reads the child collection through the base indexer.
      get { return ((UriRequestListElement)(base["uriRequestList"])); }
    }
  }
}
