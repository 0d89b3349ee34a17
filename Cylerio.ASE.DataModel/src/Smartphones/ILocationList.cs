/*
 * Adds a named location; the coordinates are doubles, but the radius is an untyped object.
 */
using System;

namespace Cylerio.ASE.DataModel.Smartphones
{
    public interface ILocationList
    {
        bool AddLocation(double latitude, double longitude, Object radius, string name);
    }
}
