/*
 * Places a point along a raised path between two points. MeasureArc takes the value
 * Common2.Geometry.A gives for start and end, and uses half of it and that value times ratio as
 * the two radii of an ellipse, whose perimeter EllipsePerimeter approximates. BlendPoints turns
 * distance into a fraction of that perimeter, interpolates from start to end by it and adds offset
 * scaled by a lift.
 */
namespace Commands
{
    public static class CurveMath
    {
        public static Common2.ClientConfig BlendPoints(Common2.ClientConfig start, Common2.ClientConfig end, Common2.ClientConfig offset, float ratio, float distance)
        {
            float height, perimeter;
            MeasureArc(start, end, ratio, out perimeter, out height);
            float fraction = distance / perimeter;
            float lift = height * Common2.FloatMath.C(fraction * 3.1415927f);
            Common2.ClientConfig point = App.Core.Interpolator.Lerp(start, end, fraction) + offset * lift;
            return point;
        }

        // The approximate circumference of an ellipse.
        // https://en.wikipedia.org/wiki/Ellipse#Circumference
        public static float EllipsePerimeter(float radiusA, float radiusB)
        {
            // Example: with both radii equal to 1 the ratio term is 0, so the result is 3.1415927
            // * 2, about 6.283.
            float perimeter = 3.1415927f * (radiusA + radiusB);
            float ratio = (radiusA - radiusB) / (radiusA + radiusB);
            perimeter *= 1f + 3f * ratio * ratio / (10f + Common2.FloatMath.a(4f - 3f * ratio * ratio));
            return perimeter;
        }

        private static void MeasureArc(Common2.ClientConfig start, Common2.ClientConfig end, float ratio, out float perimeter, out float height)
        {
            float chord = Common2.Geometry.A(start, end);
            height = chord * ratio;
            perimeter = EllipsePerimeter(chord / 2f, height);
        }

        public static float ChordArcLength(Common2.ClientConfig start, Common2.ClientConfig end, float ratio)
        {
            float chord = Common2.Geometry.A(start, end);
            float height = chord * ratio;
            float perimeter = EllipsePerimeter(chord / 2f, height);
            return perimeter;
        }
    }
}
