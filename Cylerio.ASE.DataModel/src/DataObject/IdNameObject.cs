/*
 * Adds a Name to IdObject that raises a change notification when it is set. Text exposes the same
 * value, and ToString returns it. Sync copies the Id through the base class, then copies Name when
 * the source is also an IdNameObject.
 */
using Cylerio.ASE.DataModel.Interfaces;

namespace Cylerio.ASE.DataModel.DataObject
{
    public class IdNameObject : IdObject
    {
        private string _name;

        #region Properties

            public string Name
            {
                get
                {
                    return _name;
                }
                set
                {
                    // A notification is raised only when the value actually changes, so assigning
                    // the same name raises nothing.
                    if (_name != value)
                    {
                        _name = value;
                        NotifyPropertyChanged(nameof(Name));
                    }
                }
            }

            public string Text => Name;

        #endregion

        public IdNameObject()
        {
        }

        public IdNameObject(int id, string name)
            : base(id)
        {
            Name = name;
        }

        #region Public methods

        public override void Sync(IId_Object idObject)
        {
            base.Sync(idObject);
            // A source that is only an IdObject passes on its Id, and this object keeps its
            // current Name.
            var idNameObject = idObject as IdNameObject;
            if (idNameObject != null)
            {
                Name = idNameObject.Name;
            }
        }

        public override string ToString()
        {
            // Returns Name as it is, which can be null.
            return Name;
        }

        #endregion
    }
}
