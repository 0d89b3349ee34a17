/*
 * Returns domain and site lists as out parameters, with a bool result.
 */
using System.Collections.Generic;
using Cylerio.ASE.DataModel.DataObject;

namespace Cylerio.ASE.ServerCode
{
	public interface IAsPostInterfaceServer
	{
		bool GetAsDomainsAndSites(out List<Domain> domainList, out List<Site> siteList);
	}
}
