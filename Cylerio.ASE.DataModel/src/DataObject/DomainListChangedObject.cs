/*
 * Collects the domains touched by one list change, tagged with its ListChangedType, and keys them
 * by message-server id when they are added.
 */
using System.Collections.Generic;

namespace Cylerio.ASE.DataModel.DataObject
{
    public class DomainListChangedObject : IDomainListChangedObject
    {
        #region Non DB Fields
        private readonly List<Domain> _domainList = new List<Domain>();

        private readonly System.ComponentModel.ListChangedType _listChangedType;
        #endregion

        #region Constructors
        public DomainListChangedObject(System.ComponentModel.ListChangedType listChangedType)
        {
            _listChangedType = listChangedType;
        }
        #endregion

        #region Public Properties
        public List<Domain> DomainList
        {
            get
            {
                return _domainList;
            }
        }

        public System.ComponentModel.ListChangedType ListChangedType
        {
            get
            {
                return _listChangedType;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Matches on MsgServerDomainId, not Id, so a repeated id renames the existing entry; for
        /// example, adding (5, "a") and then (5, "b") leaves one domain named "b". Returns true in
        /// both cases.
        /// </summary>
        public bool AddDomain(int id, string name)
        {
            foreach (var domain in _domainList)
            {
                if (domain.MsgServerDomainId == id)
                {
                    domain.Name = name;
                    return true;
                }
            }
            // A new entry gets Id -1 and stores the given id as its message-server id.
            var newDomain = new Domain(-1, name, id);
            _domainList.Add(newDomain);
            return true;
        }
        #endregion
    }
}
