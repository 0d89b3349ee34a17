/*
 * A site with a nullable MSSiteId, a domain, a list of group ids and three read-only default-group
 * identifiers.
 */
using System.Collections.Generic;

namespace Cylerio.ASE.DataModel.Interfaces
{
    public interface ISite : IId_Object
    {
        int? MSSiteId { get; set; }
        int DomainId { get; set; }

        string Name { get; }

        int DefaultGroupId { get; }
        int DefaultGroupMsId { get; }
        int DefaultGroupAsId { get; }

        List<int> GroupList { get; }
    }
}
