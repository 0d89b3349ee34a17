/*
 * Connection settings that raise property-change notifications; ConnectionString has only a
 * getter, so it can't be assigned through this interface.
 */
namespace Cylerio.CommonLibrary.Database
{
    using System.ComponentModel;

    public interface IDatabaseConnectionSettings : INotifyPropertyChanged
    {
        DatabaseType DatabaseType { get; set; }
        string ServerName { get; set; }
        string DatabaseName { get; set; }
        string UserName { get; set; }
        string Password { get; set; }
        string ConnectionString { get; }
    }
}
