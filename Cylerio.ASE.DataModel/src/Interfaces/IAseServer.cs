using System.Collections.Generic;

namespace Cylerio.ASE.DataModel.Interfaces
{
    public interface IAseServer : IId_Object
    {
        string ServerName { get; set; }

        string IpAddress { get; set; }

        int ServerPort { get; set; }

        IList<int> Templates { get; set; }

        /// <summary>The ids of this server's backup servers with their order.</summary>
        IDictionary<int, int> BackupAseServers { get; set; }
    }
}
