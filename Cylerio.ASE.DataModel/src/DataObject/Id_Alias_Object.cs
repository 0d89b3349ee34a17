/*
 * Extends IdNameObject with an optional integer Alias that raises a change notification when it is
 * set. Sync also copies the Alias when the source is of this type.
 */
using Cylerio.ASE.DataModel.Interfaces;

namespace Cylerio.ASE.DataModel.DataObject
{
    public class Id_Alias_Object : IdNameObject, IId_Alias_Object
    {
        private int? _alias;

        public int? Alias
        {
            get { return _alias; }
            set
            {
                // Notification is raised only when the value changes, and two nulls count as
                // equal.
                if (Alias != value)
                {
                    _alias = value;
                    NotifyPropertyChanged(nameof(Alias));
                }
            }
        }

        /// <summary>
        /// This method is required to make sure the Xmlserializer doesn't serialize the Alias if it doesn't have a value.
        /// </summary>
        public bool ShouldSerializeAlias()
        {
            return (Alias != null);
        }

        public Id_Alias_Object()
        {
        }

        public Id_Alias_Object(int id, int? alias, string name)
            : base(id, name)
        {
            // Writing the field directly means the constructor raises no Alias notification,
            // although Name is still set through its notifying setter in the base class.
            _alias = alias;
        }

        #region Public methods

        public override void Sync(IId_Object idObject)
        {
            base.Sync(idObject);
            var idAliasObject = idObject as Id_Alias_Object;
            if (idAliasObject != null)
            {
                // Assigning the field skips the Alias notification, while the Id and Name copied
                // by base.Sync behave as those properties do.
                _alias = idAliasObject.Alias;
            }
        }

        #endregion
    }
}
