/*
 * Tests motion along an XRSpline in an opened Presentation scene. Each spline is placed one unit
 * above the origin, and Ride drives a cart along it with a two-second SplineTrack clip. Tests seek
 * the shared AnimationPlayer and compare the cart's pose with the curve's own arc-length queries.
 * Further tests cover point insertion and removal, a closed spline after a serializer round trip,
 * a spline of one point, and LineRenderer drawing.
 */
using System.Linq;
using ELNERA.BaseUnity;
using ELNERA.XRPlatform;
using ELNERA.XRProjBase;
using ELNERA.XRSerializer;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

namespace ELNERA.Tests
{
    /// <summary>
    /// Motion along a spline: a spline clip puts its object on the curve by arc length, facing
    /// along it; splines are edited point by point and saved with the scene.
    /// </summary>
    public class SplineTests : LicenseSceneTest
    {
        /// <summary>
        /// Resolved from the scene container once per test. Ride opens each animation on it, and
        /// Seek sets the time the clips evaluate.
        /// </summary>
        private readonly AnimationPlayer _player;

        public SplineTests()
        {
            OpenScene(XRAppScene.Presentation);
            _player = SceneContainer.Resolve<AnimationPlayer>();
        }

        private static XRSpline Spline(params Vector3[] points)
        {
            var spline = XRNode.New<XRSpline>("Path");
            // The spline is raised by one unit so world and local positions differ. That is why
            // the expected poses carry y = 1, such as (0, 1, 0) at the start and (8, 1, 2) at the
            // end.
            spline.transform.position = new Vector3(0, 1, 0);
            spline.SetPoints(points);
            return spline;
        }

        /// <summary>
        /// An animation moving a cart along the spline in two seconds.
        /// </summary>
        private XRAnimation Ride(XRSpline spline, out Transform cart)
        {
            // The track targets the AxisTransform. The out parameter cart is that component's
            // transform, which the tests read to check position and orientation.
            var axis = XRNode.New<XRObject>("Cart").gameObject.AddComponent<AxisTransform>();
            cart = axis.transform;
            var animation = XRAnimation.Create("Ride");
            var track = animation.Add<SplineTrack>();
            track.Target = axis;
            // The clip runs from 0 to 2 seconds, so Seek(1) is half the arc length and Seek(2) is
            // its end.
            track.AddClip(0f, 2f).Spline = spline;
            _player.Open(animation);
            return animation;
        }

        private static void AssertNear(Vector3 expected, Vector3 actual, float tolerance = 1e-3f) =>
            Assert.True(Vector3.Distance(expected, actual) < tolerance, $"expected {expected}, got {actual}");

        [Fact]
        public void ASplineClipPutsItsObjectAtTheStartMiddleByArcLengthAndEndFacingAlongTheCurve()
        {
            // A short leg and a long one: half the length lies well past the corner point.
            var spline = Spline(Vector3.zero, new Vector3(8, 0, 2));
            // Inserting at index 1 puts the corner between the two existing points, giving legs of
            // length 2 and 8.
            spline.InsertPoint(1, new Vector3(0, 0, 2));
            Assert.Equal(new[] { Vector3.zero, new Vector3(0, 0, 2), new Vector3(8, 0, 2) }, spline.GetPoints());
            Ride(spline, out var cart);
            var curve = spline.Curve;

            _player.Seek(0f);
            AssertNear(new Vector3(0, 1, 0), cart.position);
            AssertNear(curve.GetTangentByDistance(0f, Space.World), cart.forward);

            _player.Seek(1f);
            // As a polyline the length is 2 + 8 = 10, so the halfway distance of 5 lies 3 units
            // along the second leg, near (3, 1, 2). The smoothed curve stays inside the asserted x
            // and z ranges.
            var half = curve.InterpolateByDistance(curve.Length / 2f, Space.World);
            AssertNear(half, cart.position);
            Assert.InRange(cart.position.x, 2.5f, 4f);
            Assert.InRange(cart.position.z, 1.9f, 2.2f);
            // The curve runs along x there, so the cart faces +x and stays upright.
            AssertNear(Vector3.right, cart.forward, 0.05f);
            AssertNear(Vector3.up, cart.up, 0.05f);
            // The measured length is the curve's: a finer polyline of it is no longer.
            var fine = Enumerable.Range(0, 1001).Select(i => curve.InterpolateByDistance(curve.Length * i / 1000f)).ToList();
            // The sum of 1000 chords along the curve approximates its arc length, so Length must
            // lie within half a percent of it. A distance measured any other way would fall
            // outside that band.
            var polyline = fine.Zip(fine.Skip(1), Vector3.Distance).Sum();
            Assert.InRange(polyline, curve.Length * 0.995f, curve.Length * 1.005f);
            // Rounding the corner makes the curve close to the polyline's 10 units but not equal
            // to it.
            Assert.InRange(curve.Length, 9.5f, 11f);

            _player.Seek(2f);
            AssertNear(new Vector3(8, 1, 2), cart.position);
            AssertNear(Vector3.right, cart.forward, 0.05f);

            _player.Stop();
            StandInEngine.Step(); // the scene's procedure document lets the stop go in the next frame
            // After Stop and one frame, the cart is back at its pose before playback, the origin.
            AssertNear(Vector3.zero, cart.position);
        }

        [Fact]
        public void ASplineClipWithTheXAxisForwardTurnsThatAxisAlongTheCurve()
        {
            var spline = Spline(Vector3.zero, new Vector3(0, 0, 4));
            var animation = Ride(spline, out var cart);
            var clip = animation.GetComponentInChildren<SplineClip>();
            // ForwardAxis is changed after the animation is opened; the next Seek uses the new
            // value.
            clip.ForwardAxis = TransformAxis.X;

            _player.Seek(1f);
            // The line runs along +z. With X as the forward axis, the cart's right vector is what
            // points along +z.
            AssertNear(Vector3.forward, cart.right, 0.05f);
            AssertNear(Vector3.up, cart.up, 0.05f);
        }

        [Fact]
        public void AClosedSplineRunsBackToItsFirstPointAndIsSavedWithTheScene()
        {
            // This class does not derive from ProjectFileTest, so it resets the JSON settings and
            // runs the BeforeSceneLoad initializers itself before using the serializer.
            JsonConvert.DefaultSettings = null;
            RuntimeInitializeOnLoadMethodAttribute.InvokeAll(RuntimeInitializeLoadType.BeforeSceneLoad);
            var scene = XRNode.New<XRScene>("Yard");
            var spline = Spline(Vector3.zero, new Vector3(4, 0, 0), new Vector3(4, 0, 4), new Vector3(0, 0, 4));
            spline.transform.SetParent(scene.transform, true);
            var openLength = spline.Curve.Length;
            spline.Closed = true;
            // A handle distance of 0 on point 2 is set here to check that a per-point value
            // survives the round trip.
            spline.GetSplinePoint(2).HandlerDistance = 0f;
            var closedLength = spline.Curve.Length;
            // Closing adds the side from (0, 0, 4) back to the origin, 4 units as a straight line.
            // The length must therefore grow by more than 3.
            Assert.True(closedLength > openLength + 3f);

            var copy = new Deserializer().Deserialize(new Serializer().Serialize(scene.gameObject, out _));
            // The deserialized copy comes back inactive, so it is activated before its spline is
            // used.
            copy.SetActive(true);
            var loaded = copy.GetComponentInChildren<XRSpline>();
            Assert.True(loaded.Closed);
            Assert.Equal(spline.GetPoints(), loaded.GetPoints());
            Assert.Equal(0f, loaded.GetSplinePoint(2).HandlerDistance);
            Assert.Equal(closedLength, loaded.Curve.Length, 3);

            Ride(loaded, out var cart);
            _player.Seek(2f);
            // At 2 seconds the cart has travelled the whole closed length and is back at the first
            // point, (0, 1, 0) in world space.
            AssertNear(new Vector3(0, 1, 0), cart.position);
            // The curve goes on through its first point: it faces as it did at the start.
            AssertNear(loaded.Curve.GetTangentByDistance(0f, Space.World), cart.forward, 0.01f);
            _player.Seek(1.5f);
            // 1.5 seconds is three quarters of about 16 units, around (0, 0, 4), where the closing
            // side begins. The cart must be near x = 0 with z above 0.5.
            Assert.True(cart.position.x < 0.5f && cart.position.z > 0.5f); // on the side from (0, 0, 4) back
        }

        [Fact]
        public void ASplineOfOnePointHoldsItsObjectThereFacingTheSplinesForward()
        {
            var spline = Spline(new Vector3(1, 2, 3), new Vector3(5, 0, 0), new Vector3(9, 0, 0));
            // A 90-degree yaw maps the spline's local +z to world +x, so the cart on a one-point
            // spline is expected to face Vector3.right.
            spline.transform.rotation = Quaternion.Euler(0, 90, 0);
            spline.RemovePoint(2);
            // Points are removed from the end, so the remaining point is the first one, (1, 2, 3).
            spline.RemovePoint(1);
            Assert.Equal(1, spline.Curve.ControlPointCount);
            Assert.Equal(0f, spline.Curve.Length);
            Ride(spline, out var cart);

            foreach (var time in new[] { 0f, 1f, 2f })
            {
                _player.Seek(time);
                // The rotation maps (1, 2, 3) to (3, 2, -1), and the position adds (0, 1, 0), so
                // the cart stays at (3, 3, -1) at every time.
                AssertNear(spline.transform.TransformPoint(new Vector3(1, 2, 3)), cart.position);
                AssertNear(Vector3.right, cart.forward);
            }
        }

        [Fact]
        public void ADrawnSplineIsALineAlongTheCurveWidenedAtEachPoint()
        {
            var spline = Spline(Vector3.zero, new Vector3(4, 0, 0), new Vector3(8, 0, 0));
            spline.Draw = true;
            spline.Width = 0.2f;
            spline.GetSplinePoint(1).WidthMultiplier = 3f;
            // The LineRenderer is updated on the next frame, so one step runs before it is read.
            StandInEngine.Step();

            var line = spline.GetComponent<LineRenderer>();
            Assert.True(line.enabled);
            // The line has one vertex per point of the curve's world-space approximation.
            Assert.Equal(spline.Curve.GetApproximation(Space.World).Length, line.positionCount);
            // The last vertex is the end point (8, 0, 0) shifted up by the spline's position.
            AssertNear(new Vector3(8, 1, 0), line.GetPosition(line.positionCount - 1));
            Assert.Equal(0.2f, line.widthMultiplier);
            // Both legs are 4 long, so the middle point sits at 0.5 of the line. The width curve
            // reads its multiplier of 3 there, while the base width 0.2 goes into widthMultiplier.
            Assert.Equal(3f, line.widthCurve.Evaluate(0.5f), 3);

            spline.Draw = false;
            StandInEngine.Step();
            Assert.False(line.enabled);
        }
    }
}
