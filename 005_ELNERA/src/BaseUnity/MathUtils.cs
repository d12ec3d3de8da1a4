using UnityEngine;
using Time = UnityEngine.Time;

namespace ELNERA.BaseUnity
{
    
    /// <summary>
    /// Angle helpers come in two ranges: WrapAngle and ValidateAngle return (-360, 180] because C#
    /// % keeps the dividend's sign, so -270 stays -270.
    /// </summary>
    public static class MathUtils
    {//correct 360 deg math
        /// <summary>
        /// True when the value lies between the two bounds, both included, in either order.
        /// </summary>
        public static bool IsBetween(this int value, int a, int b)
        {
            return value >= Mathf.Min(a, b) && value <= Mathf.Max(a, b);
        }

        /// <summary>
        /// Only values above 180 are shifted; 540 gives 180, 350 gives -10, and -190 stays -190.
        /// </summary>
        public static float WrapAngle(float angle)
        {
            angle %= 360;
            if (angle >  180)
                return angle - 360;

            return angle;
        }

        /// <summary>
        /// Maps a negative angle into (0, 360], so -30 gives 330 and -360 gives 360, not 0;
        /// non-negative input is returned unchanged even above 360.
        /// </summary>
        public static float UnwrapAngle(float angle)
        {
            if (angle >= 0)
                return angle;

            angle = -angle % 360;

            return 360 - angle;
        }

        public static Vector3 GetFriendlyEulerAngles(Vector3 euler)
        {
            // Quaternion.eulerAngles can report a pitch past 90 as (x, 180, 180); folding that
            // into (180 - x, 0, 0) gives the same rotation without the roll and yaw flip.
            if (euler.y == 180 && euler.z == 180)
            {
                euler.y = 0;
                euler.z = 0;
                euler.x = 180 - euler.x;
            }

            var x = euler.x;
            var y = euler.y;
            var z = euler.z;

            x = WrapAngle(x);
            y = WrapAngle(y);
            z = WrapAngle(z);

            euler = new Vector3(x, y, z);

            return euler;
        }

        public static Vector3 GetFriendlyEulerAngles(this Quaternion quat)
        {
            return GetFriendlyEulerAngles(quat.eulerAngles);
        }

        public static bool AlmostZero(float f)
        {
            // The threshold is far below float precision near 1, so in practice this only accepts
            // values that are exactly zero or subnormal.
            return Mathf.Abs(f) < 0.00000001;
        }

        public static bool AlmostZero(this Quaternion quaternion)
        {
            return AlmostEquals(quaternion, Quaternion.identity);
        }

        public static bool AlmostZero(this Vector3 vector)
        {
            // Compares the squared length, so a vector counts as zero only when its length is
            // under about 1e-4.
            return AlmostZero(vector.sqrMagnitude);
        }

        public static bool AlmostEquals(this Quaternion a, Quaternion b)
        {
            return AlmostZero(Quaternion.Angle(a, b));
        }

        public static bool AlmostEquals(this Vector3 v1, Vector3 v2)
        {
            return AlmostZero(v1 - v2);
        }

        public static float DistanceToLine(Vector3 point, Vector3 lineStart, Vector3 lineEnd)
        {
            var stopPoint = ProjectPointLine(point, lineStart, lineEnd);

            return (stopPoint - point).magnitude;
        }

        public static Vector3 ProjectPointLine(Vector3 point, Vector3 lineStart, Vector3 lineEnd)
        {
            var rhs = point - lineStart;
            var vector2 = lineEnd - lineStart;
            var magnitude = vector2.magnitude;
            var lhs = vector2;
            // A degenerate segment keeps lhs as the zero vector, so the projection collapses to
            // lineStart.
            if (magnitude > 1E-06f)
            {
                lhs = lhs / magnitude;
            }

            // Clamping to [0, length] limits the result to the segment, not the infinite line.
            var num2 = Mathf.Clamp(Vector3.Dot(lhs, rhs), 0f, magnitude);

            return lineStart + (lhs * num2);
        }

        /// <summary>
        /// Each bound is mapped through ValidateAngle first; with from above to after mapping,
        /// Mathf.Clamp gives to precedence.
        /// </summary>
        public static float ClampAngle(float angle, float from, float to)
        {
            angle = ValidateAngle(angle);
            from = ValidateAngle(from);
            to = ValidateAngle(to);
            
            return Mathf.Clamp(angle, from, to);
        }

        public static float PositiveAngle(this float angle)
        {
            // Result lies in [0, 360): -30 gives 330, 720 gives 0.
            if (Mathf.Abs(angle) >= 360) 
                angle %= 360;
            
            if (angle < 0)
                angle += 360;

            return angle;
        }

        /// <summary>
        /// Result lies in [-360, 0): 30 gives -330, and 0 gives -360.
        /// </summary>
        public static float NegativeAngle(this float angle)
        {
            if (Mathf.Abs(angle) >= 360)
                angle %= 360;
            
            if (angle >= 0)
                angle -= 360;

            return angle;
        }

        public static float ValidateAngle(this float angle)
        {
            angle %= 360;
            if (angle > 180)
                angle -= 360;
            
            return angle;
        }

        public static bool CalculateExplosionForce(Rigidbody2D body, Vector2 position, float radius, float force, float upwardsModifier, out Vector2 explosionForce)
        {
            explosionForce = Vector2.zero;
            // Force direction is from the explosion toward the body's centre of mass, scaled to
            // length force regardless of distance.
            var rangeToRB = body.worldCenterOfMass - position;
            var range = rangeToRB.magnitude;

            if (range > radius)
                return false;
            
            // Bodies below the blast get no downward push; only the horizontal part and the
            // upwards term remain.
            if (rangeToRB.y <= 0) 
                rangeToRB.y = 0;

            // A body exactly at position has range 0, and this division then yields NaN
            // components.
            var distanceVector = rangeToRB / range * force;
            var upwardsVector = Vector2.up * upwardsModifier;
            explosionForce = distanceVector + upwardsVector;

            return true;
        }
        /// <summary>
        /// Compute a ray on ray intersection. If both rays start at the same point, that origin is returned
        /// </summary>
        /// <param name="aOrigin">The origin of the first ray</param>
        /// <param name="aDirection">The direction vector of the first ray</param>
        /// <param name="bOrigin">The origin of the second ray</param>
        /// <param name="bDirection">The direction vector of the second ray</param>
        /// <param name="result">The result, Vector2.zero is the rays do not intersect</param>
        /// <returns>True if the rays intersect</returns>
        public static bool TryRayOnRayIntersection(Vector2 aOrigin, Vector2 aDirection, Vector2 bOrigin, Vector2 bDirection, out Vector2 result)
        {
            if (aOrigin == bOrigin)
            {
                result = aOrigin;
                return true;
            }

            var c1 = bOrigin.x - aOrigin.x;
            var c2 = bOrigin.y - aOrigin.y;
            // 2D cross product of the directions; zero means parallel rays, which are reported as
            // not intersecting even if collinear.
            var cross = bDirection.x * aDirection.y - bDirection.y * aDirection.x;
            if (cross != 0)
            {
                var f = (c2 * bDirection.x - c1 * bDirection.y) / cross;
                var u = (c2 * aDirection.x - c1 * aDirection.y) / cross;
                // f and u are the parameters along each ray; both must be non-negative so the hit
                // lies ahead of both origins.
                if (f >= 0 && u >= 0)
                {
                    result = aOrigin + aDirection * f;
                    return true;
                }
            }

            result = Vector2.zero;
            return false;
        }

        public static Vector2 IntersectionPointOnLine(Ray2D ray, Vector2 point)
        {
            // Assumes ray.direction is unit length, as Ray2D normalises it; the result is the foot
            // of the perpendicular and may lie behind the origin.
            var normalLine = Vector3.Dot(ray.direction, point - ray.origin);
            return ray.origin + ray.direction * normalLine;
        }

        /// <summary>
        /// Computes the shortest distance from a line, to a point.
        /// </summary>
        /// <param name="ray">The source ray.</param>
        /// <param name="point">The target point</param>
        /// <returns>The shortest distance from the line, to the target point</returns>
        public static float DistanceToLine(Ray2D ray, Vector2 point)
        {
            // The cross of two XY vectors is along Z, so its magnitude is the perpendicular
            // distance for a unit direction.
            return Vector3.Cross(ray.direction, point - ray.origin).magnitude;
        }

        /// <summary>
        ///  Determine if two numbers are the same sign.
        /// </summary>
        /// <param name="a">The first number.</param>
        /// <param name="b">The second number.</param>
        /// <returns>Returns true if the numbers are the same sign, false otherwise.</returns>
        public static bool SameSign(float a, float b)
        {
            // Mathf.Sign returns 1 for zero, so 0 and 5 count as the same sign but 0 and -5 do
            // not.
            return Mathf.Sign(a) == Mathf.Sign(b);
        }
        
        //https://www.geeksforgeeks.org/angle-between-two-lines-in-radian/
        public static float Angle(Vector2 v1, Vector2 v2)
        {
            // Signed difference in radians, not wrapped, so the result can lie anywhere in (-2π,
            // 2π).
            return Mathf.Atan2(v1.y, v1.x) - Mathf.Atan2(v2.y, v2.x);
        }

        public static Vector3 SuperLerp(Vector3 currentVector, Vector3 targetVectorLastFrame, Vector3 targetVector, float speed)
        {
            // speed scales the time step; a zero step (zero speed or a paused frame) would divide by
            // zero below, so it gives the limit of the formula: the target's move is added as is.
            var timestep = Time.deltaTime * speed;
            if (timestep == 0) return currentVector + targetVector - targetVectorLastFrame;
            var targetVelocity = (targetVector - targetVectorLastFrame) / timestep; // [pixel/sec]
            var trackingVectorError = currentVector - targetVectorLastFrame + targetVelocity;
            var ret = targetVector - targetVelocity + trackingVectorError * Mathf.Exp(-timestep);
            return ret;
        }


        
        //Use only when we want to parse with . as decimal point, ignoring the culture.
        public static float ParseFloatIgnoreCulture(this string value)
        {
            // A failed parse leaves result at 0, so invalid text and "0" are indistinguishable.
            // The styles allow no whitespace, thousands separators or exponent.
            float.TryParse(value, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowTrailingSign | System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out var result);
            return result;
        }

        //Use only when we want to parse with . as decimal point, ignoring the culture.
        public static bool TryParseFloatIgnoreCulture(this string value, out float result)
        {
            return float.TryParse(value, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowTrailingSign | System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out result);
        }
        
        
        // https://en.wikipedia.org/wiki/M%C3%B6ller%E2%80%93Trumbore_intersection_algorithm
        /// <summary>
        /// Check whether or not a Ray intersects a triangle
        /// </summary>
        /// <param name="ray">The ray</param>
        /// <param name="v0">The first vertex of the triangle</param>
        /// <param name="v1">The second vertex of the triangle</param>
        /// <param name="v2">The third vertex of the triangle</param>
        /// <returns>True if the ray intersects the triangle fully, it will return false if the ray just touches an edge in the triangle</returns>
        public static bool TryGetRayTriangleIntersection(Ray ray, Vector3 v0, Vector3 v1, Vector3 v2, out Vector3 intersectionPoint)
        {
            intersectionPoint = Vector3.zero;
            var edge1 = v1 - v0;
            var edge2 = v2 - v0;

            var h = Vector3.Cross(ray.direction, edge2);

            
            var t = ray.origin - v0; // Find the vector between our origin and v0
            var q = Vector3.Cross(t, edge1);

            var det = Vector3.Dot(edge1, h);
            // det can be zero here; the resulting infinities are harmless because the det check
            // below returns first.
            var invDet = 1f / det;
            
            var u = invDet * Vector3.Dot(t, h); // Check u
            var v = invDet * Vector3.Dot(ray.direction, q); // Check u+v
            var pointDistance = invDet * Vector3.Dot(edge2, q); // Find point distance

            var sumUV = u + v;
            
            
            // A near-zero determinant means the ray is parallel to the triangle plane.
            if (det > -Mathf.Epsilon && det < Mathf.Epsilon)
                return false;
    
            if (u is < 0 or > 1)
                return false;

            if (v is < 0 || sumUV > 1)
                return false;
            
            // Hits at or behind the origin are rejected; pointDistance is in units of
            // ray.direction, which Ray normalises.
            if (pointDistance > Mathf.Epsilon)
            {
                intersectionPoint =  ray.origin + ray.direction * pointDistance;
                return true;
            }

            return false;
        }
    }
}
