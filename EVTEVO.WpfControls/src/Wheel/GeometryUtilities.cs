/*
 * Converts polar coordinates to screen points and computes the centroid of a ring sector, which
 * the wheel uses to place its pieces and their content.
 */
using System;
using System.Windows;

namespace EVTEVO.WpfControls.Wheel
{
    public static class GeometryUtilities
    {
        /// <summary>
        /// Angle is in radians; because the WPF y axis points down, growing angles turn clockwise
        /// on screen. Example: angle 0, radius 2, center (1,1) gives (3,1).
        /// </summary>
        public static Point PolarToCartesian(double angle, double radius, Point center = default)
        {
            var sin = radius * Math.Sin(angle);
            var cos = radius * Math.Cos(angle);

            return new Point(cos + center.X, sin + center.Y);
        }

        public static Point GetArcCentroid(
            double startAngle,
            double endAngle,
            double innerRadius,
            double outerRadius,
            Point center = default)
        {
            // Half the sweep; the centroid lies on the bisecting ray. A zero sweep makes
            // sin(angle)/angle NaN, and equal radii make the radius ratio zero over zero.
            var angle = (endAngle - startAngle) / 2.0;
            var f = (2.0 / 3.0) * (Math.Sin(angle) / angle);

            var r2r3 = Math.Pow(outerRadius, 3) - Math.Pow(innerRadius, 3);
            var r1r2 = Math.Pow(outerRadius, 2) - Math.Pow(innerRadius, 2);

            var ca = startAngle + angle;
            var r = f * (r2r3 / r1r2);

            return PolarToCartesian(ca, r, center);
        }
    }
}
