/*
 * Base class for objects identified by an integer Id, with change notification inherited from
 * NotifyPropertyChangedObject. Setting Id itself raises no notification.
 */
using Cylerio.ASE.DataModel.Interfaces;
using Cylerio.CommonLibrary.DataObjects;

namespace Cylerio.ASE.DataModel.DataObject
{
    public class IdObject : NotifyPropertyChangedObject, IId_Object
    {
        #region Properties

            public int Id { get; set; }

        #endregion

        #region Constructor

        public IdObject()
        {
        }

        public IdObject(int id)
        {
            Id = id;
        }

        #endregion

        #region Public methods

        public virtual void Sync(IId_Object idObject)
        {
            // idObject is used without a null check, so a null argument throws.
            Id = idObject.Id;
        }

        #endregion
    }
}
