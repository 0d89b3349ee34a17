/*
 * Collects distinct pairs of site id and program type. AddSite converts the program-type text with
 * ProgramTypeConvertor and skips only exact duplicates of a pair already held.
 */
using Cylerio.ASE.DataModel.Alerts;
using System.Collections.Generic;
using System.Linq;

namespace Cylerio.ASE.DataModel.DataObject
{
    public class SiteList : ISiteList
    {
        private readonly List<KeyValuePair<int, ProgramType>> _sites = new List<KeyValuePair<int, ProgramType>>();

        public List<KeyValuePair<int, ProgramType>> Sites
        {
            get
            {
                return _sites;
            }
        }

        #region Interface implementations
        public bool AddSite(int id, string strProgramType)
        {
            var programType = ProgramTypeConvertor.ToEnum(strProgramType);
            // The same id with a different program type becomes a second entry, so (5, A) and (5,
            // B) are both kept.
            if (_sites.Where(site => site.Key == id && site.Value == programType).Count() == 0)

            {
                _sites.Add(new KeyValuePair<int, ProgramType>(id, programType));
            }
            // Returns true whether or not a pair was added.
            return true;
        }
        #endregion Interface implementations
    }
}
