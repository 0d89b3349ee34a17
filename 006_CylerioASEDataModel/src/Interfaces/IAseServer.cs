using System.Collections.Generic;

namespace Cylerio.ASE.DataModel.Interfaces
{
    public interface IAseServer : IId_Object
    {
        string ServerName { get; set; }

        string IpAddress { get; set; }

        int ServerPort { get; set; }

        IList<int> Templates { get; set; }
    }
}
