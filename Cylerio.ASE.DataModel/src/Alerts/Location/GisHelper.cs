/*
 * Decides whether a position, widened by an optional margin in metres, reaches any area in a list.
 * MatchGisInformation checks each area's circle, point and polygon in turn and returns on the
 * first hit. Distances to circle centres and points come from the haversine formula in
 * GetDistance. Polygon containment comes from ray casting in IsInPolygon, and nearness to a
 * polygon's border from GetDistanceToEdges on a local flat projection.
 */
using System;
using System.Collections.Generic;
using Cylerio.ASE.DataModel.Alerts.Location;

namespace Cylerio.ASE.CommonLibrary.Utilities
{
    /// <summary>
    /// Tells whether a position, with an optional radius in metres around it, meets one of the
    /// areas of an alert: a circle, a polygon or a point. It lives with the data model because it
    /// needs its Area.
    /// </summary>
    public static class GisHelper
    {
        /// <summary>
        /// Mean Earth radius in metres, so every distance computed here is in metres.
        /// </summary>
        private const double EarthRadius = 6371000;

        public static bool MatchGisInformation(double? latitude, double? longitude, double? radius, List<Area> areaList)
        {
            // A missing coordinate or area list gives no match rather than an error; a null radius
            // is allowed and counts as zero.
            if (latitude == null || longitude == null || areaList == null)
            {
                return false;
            }

            var position = new Coordinate(latitude.Value, longitude.Value);
            // With no radius a circle still matches when the position lies inside it, but a point
            // area matches only at distance zero.
            var margin = radius ?? 0;
            foreach (var area in areaList)
            {
                // The two circles only need to overlap: with an area radius of 500 and a margin of
                // 200, a position 650 m from the centre matches because 650 <= 700.
                if (area.Circle != null &&
                    GetDistance(position, new Coordinate(area.Circle.Latitude, area.Circle.Longitude)) <= area.Circle.Radius + margin)
                {
                    return true;
                }

                if (area.Point?.Coordinate != null && GetDistance(position, area.Point.Coordinate) <= margin)
                {
                    return true;
                }

                // Fewer than three points enclose no area, so such a polygon is skipped; Points is
                // read without a null check, so a polygon needs a list. One matching shape in any
                // area is enough.
                if (area.Polygon != null && area.Polygon.Points.Count > 2 &&
                    (IsInPolygon(position, area.Polygon.Points) || GetDistanceToEdges(position, area.Polygon.Points) <= margin))
                {
                    return true;
                }
            }

            // Also reached for an empty area list.
            return false;
        }

        /// <summary>
        /// Great-circle distance in metres (haversine).
        /// </summary>
        private static double GetDistance(Coordinate from, Coordinate to)
        {
            var dLatitude = ToRadians(to.Latitude - from.Latitude);
            var dLongitude = ToRadians(to.Longitude - from.Longitude);
            var a = Math.Pow(Math.Sin(dLatitude / 2), 2) +
                    Math.Cos(ToRadians(from.Latitude)) * Math.Cos(ToRadians(to.Latitude)) * Math.Pow(Math.Sin(dLongitude / 2), 2);
            // Math.Min keeps rounding from pushing the root above 1, where Asin would give NaN;
            // one degree of latitude gives 2 × 6371000 × asin(sin 0.5°) ≈ 111195 m.
            return 2 * EarthRadius * Math.Asin(Math.Min(1, Math.Sqrt(a)));
        }

        /// <summary>
        /// Ray casting over latitude and longitude.
        /// </summary>
        private static bool IsInPolygon(Coordinate position, List<Coordinate> points)
        {
            var inside = false;
            // j trails i, so each pass looks at the edge from points[j] to points[i], starting
            // with the closing edge from the last point to the first; the list need not repeat its
            // first point.
            for (int i = 0, j = points.Count - 1; i < points.Count; j = i++)
            {
                // The first test only passes when the edge spans the position's latitude, so the
                // two latitudes differ and the division cannot be by zero. For the square 0..1
                // around (0.5, 0.5), only the edge at longitude 1 lies east of the point, giving
                // one crossing: inside.
                if ((points[i].Latitude > position.Latitude) != (points[j].Latitude > position.Latitude) &&
                    position.Longitude < (points[j].Longitude - points[i].Longitude) * (position.Latitude - points[i].Latitude) /
                    (points[j].Latitude - points[i].Latitude) + points[i].Longitude)
                {
                    inside = !inside;
                }
            }

            return inside;
        }

        /// <summary>
        /// Shortest distance in metres from the position to the polygon's edges, on a flat
        /// projection around the position.
        /// </summary>
        private static double GetDistanceToEdges(Coordinate position, List<Coordinate> points)
        {
            // A degree of longitude shrinks with latitude: at 60° the scale is 0.5, so it counts
            // half as many metres as a degree of latitude.
            var scale = Math.Cos(ToRadians(position.Latitude));
            // Always replaced, because the caller passes at least three points.
            var shortest = double.MaxValue;
            for (int i = 0, j = points.Count - 1; i < points.Count; j = i++)
            {
                // The position is the origin; a is the edge start points[j] and b is the end
                // points[i], both in metres east and north.
                var ax = ToRadians(points[j].Longitude - position.Longitude) * scale * EarthRadius;
                var ay = ToRadians(points[j].Latitude - position.Latitude) * EarthRadius;
                var bx = ToRadians(points[i].Longitude - position.Longitude) * scale * EarthRadius;
                var by = ToRadians(points[i].Latitude - position.Latitude) * EarthRadius;
                var length = (bx - ax) * (bx - ax) + (by - ay) * (by - ay);
                // t projects the origin onto the edge and is clamped to 0..1 so the nearest point
                // stays on the segment; a repeated vertex has length 0 and uses a. For a=(-10,5),
                // b=(10,5): t = 200/400 = 0.5, giving (0,5) and a distance of 5.
                var t = length == 0 ? 0 : Math.Max(0, Math.Min(1, -(ax * (bx - ax) + ay * (by - ay)) / length));
                var x = ax + t * (bx - ax);
                var y = ay + t * (by - ay);
                shortest = Math.Min(shortest, Math.Sqrt(x * x + y * y));
            }

            return shortest;
        }

        private static double ToRadians(double degrees)
        {
            return degrees * Math.PI / 180;
        }
    }
}
