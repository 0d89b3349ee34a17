/*
 * A reduced smartphone holding only id, position, radius and unique identifier. Description,
 * country, language and edpr go to the base as null.
 */
using Cylerio.ASE.DataModel.DataObject;

namespace Cylerio.ASE.DataModel.Smartphones
{
    public class SmartphoneLimited : OutputBaseObject
    {
        public string UniqueIdentifier { get; set; }

        public SmartphoneLimited(int id, double? latitude, double? longitude, double? radius, string uniqueIdentifier)
            : base(id, latitude, longitude, radius, null, null, null, null)
        {
            UniqueIdentifier = uniqueIdentifier;
        }
    }
}
