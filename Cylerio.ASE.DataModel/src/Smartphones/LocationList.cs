/*
 * Gathers GIS points from loosely typed input and can stamp one output kind onto all of them.
 */
using System.Collections.Generic;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DataModel.DataObject;

namespace Cylerio.ASE.DataModel.Smartphones
{
    public class LocationList : ILocationList
    {
        private readonly List<GisInformationObject> _gisInformationObjects = new List<GisInformationObject>();
        public List<GisInformationObject> GisInformationObjects => _gisInformationObjects;

        /// <summary>
        /// Adds an entry on every call with no duplicate check, converting the radius through
        /// GetNullableDouble. It always returns true.
        /// </summary>
        public bool AddLocation(double latitude, double longitude, object radius, string name)
        {
            name = Convertor.TrimPhpDotNetUtf8(name);
            var oRadius = Convertor.GetNullableDouble(radius);

            _gisInformationObjects.Add(new GisInformationObject(latitude, longitude, oRadius, name));

            return true;
        }

        /// <summary>
        /// Only entries already in the list are changed; entries added later keep their own Kind.
        /// </summary>
        public void SetKind(OutputType kind)
        {
            foreach (var gisInformationObject in GisInformationObjects)
                gisInformationObject.Kind = kind;
        }
    }
}
