/*
 * Computes the straight-line distance between two points and scales it to meters when enough is
 * known about the coordinates. Distance works on DotSpatial coordinates with an optional
 * projection, while MetersFromDecimalDegreesPoints takes raw degree values. For geographic input,
 * both shorten the east-west difference by the cosine of the mean latitude before taking the
 * hypotenuse.
 */
using System;

namespace RenteTix.DotSpatialX
{
    static class Calculator
    {
        /// <summary>
        /// Without a projection the result is the plain Euclidean distance in the coordinates' own
        /// units. For latitude/longitude, the X difference is multiplied by the cosine of the mean
        /// latitude, so at 60° one degree east counts as half a degree, and the hypotenuse is then
        /// multiplied by a fixed factor. For other projections the hypotenuse is multiplied by the
        /// unit's Meters value.
        /// </summary>
        public static double Distance(DotSpatial.Topology.Coordinate c1, DotSpatial.Topology.Coordinate c2, DotSpatial.Projections.ProjectionInfo projection = null)
        {
            double diffX = Math.Abs(c2.X - c1.X);
            double diffY = Math.Abs(c2.Y - c1.Y);
            double dist;
            if (projection != null)
            {
                if (projection.IsLatLon)
                {
                    double meanLatitude = (c2.Y + c1.Y) / 2;
                    double cos = Math.Cos(meanLatitude * Math.PI / 180.0);
                    diffX *= cos;
                    dist = Math.Sqrt(diffX * diffX + diffY * diffY);
                    dist *= 111319.5;
                }
                else
                {
                    dist = Math.Sqrt(diffX * diffX + diffY * diffY);
                    dist *= projection.Unit.Meters;
                }
            }
            else
            {
                dist = Math.Sqrt(diffX * diffX + diffY * diffY);
            }
            return dist;
        }
        /// <summary>
        /// Unlike Distance, each axis gets its own factor before the hypotenuse is taken. X degrees
        /// are scaled by cos(mean latitude) × circumference / 360, which is about 111,317 m per
        /// degree at the equator. Y degrees are scaled by the fixed dDistance value.
        /// </summary>
        public static double MetersFromDecimalDegreesPoints(
            double dDegX1,
            double dDegY1,
            double dDegX2,
            double dDegY2)
        {
            try
            {
                double dRadius = 6378007.0; // Radius of the earth (Equatorial) m
                double dCircumference = dRadius * 2.0 * Math.PI; // Calculate the circumference of the Earth
                double dDistance = 111113.519;		// Leave as static value for now
                double dDeltaX = 0.0;
                double dDeltaY = 0.0;
                double dAdjustedDistX = 0.0;
                double dAdjustedDistY = 0.0;
                double dAveLat = 0.0;
                double dAvePartLongDD = 0;

                dDeltaX = Math.Abs(dDegX1 - dDegX2);
                dDeltaY = Math.Abs(dDegY1 - dDegY2);

                dAveLat = (dDegY1 + dDegY2) / 2.0;

                dAvePartLongDD = Math.Cos(dAveLat * 0.017453292519943295) * dCircumference / 360.0;

                dAdjustedDistX = dAvePartLongDD * dDeltaX;
                dAdjustedDistY = dDistance * dDeltaY;

                // Formula for finding hypotenuse
                return (Math.Sqrt(Math.Pow(dAdjustedDistX, 2.0) + (Math.Pow(dAdjustedDistY, 2.0))));
            }
            catch
            {
                // Any exception thrown in the calculation is swallowed, and the caller receives a
                // distance of 0.
                return 0;
            }
        }

    }
}
