/*
 * Carries a ListChangedType together with the sites it affects. AddSite either updates the site
 * already listed under that SiteId or appends a new one, so entries added through it stay unique
 * by id.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Cylerio.ASE.DataModel.DataObject
{
    public class SiteListChangedObject : ISiteListChangedObject
    {
        private readonly List<MessageServerSite> _siteList = new List<MessageServerSite>();

        private readonly ListChangedType _listChangedType;

        public List<MessageServerSite> SiteList
        {
            get
            {
                return _siteList;
            }
        }

        public ListChangedType ListChangedType
        {
            get
            {
                return _listChangedType;
            }
        }

        #region Constructor

        public SiteListChangedObject(ListChangedType listChangedType)
        {
            // The change type is fixed when the object is built and cannot be changed afterwards.
            _listChangedType = listChangedType;
        }


        #endregion

        #region Public methods

        public bool AddSite(int id, int domainId, string name)
        {

            // A match is found by SiteId alone, and its Name and DomainId are overwritten in
            // place.
            foreach (var site in _siteList)
            {
                if (site.SiteId == id)
                {
                    site.Name = name;
                    site.DomainId = domainId;
                    return true;
                }
            }
            var mssite = new MessageServerSite(id, name, domainId);
            _siteList.Add(mssite);
            // Returns true in both the update case and the add case.
            return true;
        }
        #endregion
    }
}
