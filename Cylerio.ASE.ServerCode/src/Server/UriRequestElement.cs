using System.Configuration;

namespace Cylerio.ASE.ServerCode.Server {
  /// <summary>
  /// Alert update uri that have to be obtained.
  /// </summary>  
  public class UriRequestElement : ConfigurationElement
  {
    /// <summary>
    /// Required and used as the collection key, so two entries with the same uri are rejected as
    /// duplicates.
    /// </summary>
    [ConfigurationProperty("uriRequest", IsRequired = true, IsKey = true)]
    public string UriRequest
    {
      get { return ((string)(base["uriRequest"])); }
    }

  }
}
