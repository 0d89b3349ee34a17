/*
 * Describes a recipient group: an editable name, description, domain and default flag, read-only
 * counts per recipient kind, and the ids of the sites it belongs to.
 */
using Cylerio.ASE.DataModel.Alerts;
using System.Collections.Generic;

namespace Cylerio.ASE.DataModel.Interfaces
{
    public interface IGroup : IId_Alias_Object
    {
        string Name { get; set; }
        string Description { get; set; }
        int? DomainId { get; set; }
        bool IsDefaultGroup { get; set; }

        int SmsCount { get; }
        int EmailCount { get; }
        int SmartphoneCount { get; }
        int SocialMediaAccountsCount { get; }

        ProgramType ProgramType { get; set; }

        List<int> SiteList { get; }
    }
}
