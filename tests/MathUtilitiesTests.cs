/*
 * Checks MathUtilities vector, matrix, plane and bounding-box helpers against results worked by
 * hand, with the arithmetic in comments so each expected value can be traced. Where a helper has
 * both a ref/out form and a value-returning form, the test calls both and expects the same answer.
 * Matrices follow the row-vector convention of Vector3.Transform: a point is multiplied on the
 * left, and the fourth row adds translation. Floating results go through AssertNear, which
 * compares to four decimals.
 */
using System;
using Callavio.Engine;
using Microsoft.Xna.Framework;
using Xunit;

namespace Callavio.Tests
{
    public class MathUtilitiesTests
    {
        /// <summary>
        /// Assert.Equal with a precision rounds both values to that many decimals before comparing,
        /// so float error of about 0.00005 or less passes, while a wrong sign or swapped component
        /// fails.
        /// </summary>
        private static void AssertNear(Vector3 expected, Vector3 actual)
        {
            Assert.Equal(expected.X, actual.X, 4);
            Assert.Equal(expected.Y, actual.Y, 4);
            Assert.Equal(expected.Z, actual.Z, 4);
        }

        private static void AssertBox(Vector3 min, Vector3 max, BoundingBox actual)
        {
            AssertNear(min, actual.Min);
            AssertNear(max, actual.Max);
        }

        // Vectors

        [Fact]
        public void ReflectedKeepsTheNormalPartAndNegatesTheRest()
        {
            // The part of v along the normal is (0,1,0) and the rest is (1,0,0); keeping the first
            // and negating the second gives (-1,1,0).
            Vector3 v = new Vector3(1, 1, 0);
            Vector3 normal = Vector3.UnitY;
            Vector3 result;
            MathUtilities.Reflected(ref v, ref normal, out result);
            AssertNear(new Vector3(-1, 1, 0), MathUtilities.Reflected(v, normal));
            AssertNear(new Vector3(-1, 1, 0), result);
        }

        [Fact]
        public void ProjectionOntoNormalScalesTheNormalNotTheVector()
        {
            // (v . n) n = 1 * (0,1,0); the normal has length one, so nothing here depends on
            // whether the helper divides by its length.
            Vector3 v = new Vector3(1, 1, 0);
            Vector3 normal = Vector3.UnitY;
            Vector3 result;
            MathUtilities.ProjectionOntoNormal(ref v, ref normal, out result);
            AssertNear(new Vector3(0, 1, 0), MathUtilities.ProjectionOntoNormal(v, normal));
            AssertNear(new Vector3(0, 1, 0), result);
        }

        [Fact]
        public void ProjectionOntoVectorDividesByTheSquaredLength()
        {
            // (2,3,0).(4,0,0) = 8, over 16, times (4,0,0) = (2,0,0).
            AssertNear(new Vector3(2, 0, 0), MathUtilities.ProjectionOntoVector(new Vector3(2, 3, 0), new Vector3(4, 0, 0)));
        }

        [Fact]
        public void CreateNormalFollowsTheWindingByTheRightHandRule()
        {
            // (p1 - p0) x (p2 - p0) = (2,0,0) x (2,2,0) = (0,0,4), which must come back at unit
            // length; swapping p1 and p2 reverses the winding and the sign.
            Vector3 p0 = Vector3.Zero, p1 = new Vector3(2, 0, 0), p2 = new Vector3(2, 2, 0);
            Vector3 normal;
            MathUtilities.CreateNormal(ref p0, ref p1, ref p2, out normal);
            AssertNear(Vector3.UnitZ, normal);
            MathUtilities.CreateNormal(ref p0, ref p2, ref p1, out normal);
            AssertNear(-Vector3.UnitZ, normal);
        }

        // Matrices (row vectors, translation in M41..M43)

        [Fact]
        public void InvertRotationTranslationMatrixUndoesTheTransform()
        {
            // Rows (0,1,0), (-1,0,0), (0,0,1), translation (5,0,0): (1,0,0) goes to (0,1,0) + (5,0,0).
            Matrix m = new Matrix(0, 1, 0, 0, -1, 0, 0, 0, 0, 0, 1, 0, 5, 0, 0, 1);
            Matrix inverse = MathUtilities.InvertRotationTranslationMatrix(m);
            // Transforming UnitX picks row 0, (0,1,0), and adds the translation row (5,0,0).
            AssertNear(new Vector3(5, 1, 0), Vector3.Transform(Vector3.UnitX, m));
            AssertNear(Vector3.UnitX, Vector3.Transform(new Vector3(5, 1, 0), inverse));

            // XNA applies the left factor first, so this rotates about the normalized axis
            // (1,2,-2)/3 and then translates; the inverse must bring the point back to four
            // decimals.
            Matrix general = Matrix.CreateFromAxisAngle(Vector3.Normalize(new Vector3(1, 2, -2)), 1.3f) * Matrix.CreateTranslation(new Vector3(4, -7, 2));
            Vector3 point = new Vector3(3, 8, -6);
            AssertNear(point, Vector3.Transform(Vector3.Transform(point, general), MathUtilities.InvertRotationTranslationMatrix(general)));
        }

        [Fact]
        public void ZUpCameraMatrixTurnsYUpIntoZUpAndKeepsW()
        {
            // Checking w as well as xyz makes sure the matrix leaves the homogeneous coordinate of
            // a point at 1.
            Vector4 up = Vector4.Transform(new Vector4(0, 1, 0, 1), MathUtilities.ZUpCameraMatrix);
            AssertNear(Vector3.UnitZ, new Vector3(up.X, up.Y, up.Z));
            Assert.Equal(1, up.W);
        }

        [Fact]
        public void ToAxisAngleGivesTheAxisAndAngleOfTheRotation()
        {
            // A quarter turn about z: (0, 0, sin 45) and cos 45.
            Quaternion q = new Quaternion { Z = (float)Math.Sin(Math.PI / 4), W = (float)Math.Cos(Math.PI / 4) };
            Vector3 axis;
            float angle;
            // With q = (axis sin(a/2), cos(a/2)), w = cos 45 gives a = 2 acos(w) = pi/2, and
            // (0,0,sin 45) divided by sin 45 is the unit z axis.
            MathUtilities.ToAxisAngle(ref q, out axis, out angle);
            AssertNear(Vector3.UnitZ, axis);
            Assert.Equal(Math.PI / 2, angle, 4);
        }

        [Fact]
        public void OrthonormalizeRotationsKeepsTheStartRowDirectionAndTheTranslation()
        {
            // Start row 2 = (0,0,2); row 0 = (1,0,1) loses (0,0,1); row 1 = (1,1,1) loses (0,0,1) and (1,0,0).
            Matrix m = new Matrix(1, 0, 1, 0, 1, 1, 1, 0, 0, 0, 2, 0, 7, 8, 9, 1);
            // After those removals each row is normalized: (1,0,1) - (0,0,1) = (1,0,0) and (1,1,1)
            // - (0,0,1) - (1,0,0) = (0,1,0), while row 3 keeps the translation (7,8,9).
            MathUtilities.OrthonormalizeRotations(ref m, 2);
            Vector3 row0, row1, row2, row3;
            // Index 3 reads the translation row, so valid indices run from 0 to 3.
            MathUtilities.GetRowVector3(ref m, 0, out row0);
            MathUtilities.GetRowVector3(ref m, 1, out row1);
            MathUtilities.GetRowVector3(ref m, 2, out row2);
            MathUtilities.GetRowVector3(ref m, 3, out row3);
            AssertNear(Vector3.UnitX, row0);
            AssertNear(Vector3.UnitY, row1);
            AssertNear(Vector3.UnitZ, row2);
            AssertNear(new Vector3(7, 8, 9), row3);
        }

        [Fact]
        public void GetRowVector3RejectsARowPastTheTranslation()
        {
            Matrix m = Matrix.Identity;
            Vector3 row;
            // Both 4 and -1 fall outside that range.
            Assert.Throws<ArgumentException>(() => MathUtilities.GetRowVector3(ref m, 4, out row));
            Assert.Throws<ArgumentException>(() => MathUtilities.GetRowVector3(ref m, -1, out row));
        }

        [Fact]
        public void CreateDirectionScaleMatrixScalesOnlyAlongTheDirection()
        {
            // d = (1,1,0)/sqrt2, s = 3: I + 2 d dT has rows (2,1,0), (1,2,0), (0,0,1).
            Vector3 direction = Vector3.Normalize(new Vector3(1, 1, 0));
            Matrix m = MathUtilities.CreateDirectionScaleMatrix(direction, 3);
            // (1,1,0) lies along d and is tripled; (1,-1,5) is perpendicular to d and comes back
            // unchanged: (2 - 1, 1 - 2, 5).
            AssertNear(new Vector3(3, 3, 0), Vector3.Transform(new Vector3(1, 1, 0), m));
            AssertNear(new Vector3(1, -1, 5), Vector3.Transform(new Vector3(1, -1, 5), m));
        }

        [Fact]
        public void CreateReflectionMatrixMirrorsThroughThePlane()
        {
            // The plane y = 3: (0,5,0) is 2 above it and goes to 2 below it; points on it stay.
            Matrix m = MathUtilities.CreateReflectionMatrix(new Plane(0, 1, 0, -3));
            // With p' = p - 2 (n . p + D) n and D = -3, (0,5,0) gives 5 - 2 * 2 = 1; a point with
            // y = 3 has n . p + D = 0 and is left alone.
            AssertNear(new Vector3(0, 1, 0), Vector3.Transform(new Vector3(0, 5, 0), m));
            AssertNear(new Vector3(2, 3, 4), Vector3.Transform(new Vector3(2, 3, 4), m));
        }

        [Fact]
        public void CreatePerspectiveFovLHDividesByDepthAndMapsNearAndFarToZeroAndOne()
        {
            // fovY = pi/2, aspect 2: x scale 0.5, y scale 1. zn = 1, zf = 101: z' = 1.01 z - 1.01, w = z.
            Matrix m = MathUtilities.CreatePerspectiveFovLH(MathHelper.PiOver2, 2, 1, 101);
            // (2,3,10) gives x = 2 * 0.5 = 1, y = 3, z = 10.1 - 1.01 = 9.09 and w = 10; after the
            // divide, (0.1, 0.3, 0.909).
            Vector4 p = Vector4.Transform(new Vector4(2, 3, 10, 1), m);
            Assert.Equal(10, p.W, 4);
            AssertNear(new Vector3(0.1f, 0.3f, 0.909f), new Vector3(p.X, p.Y, p.Z) / p.W);
            Vector4 near = Vector4.Transform(new Vector4(0, 0, 1, 1), m);
            Vector4 far = Vector4.Transform(new Vector4(0, 0, 101, 1), m);
            // z = 1 gives 1.01 - 1.01 = 0; z = 101 gives 102.01 - 1.01 = 101, and 101 / 101 = 1.
            Assert.Equal(0, near.Z / near.W, 4);
            Assert.Equal(1, far.Z / far.W, 4);
        }

        [Fact]
        public void CreateOrthoLHMapsTheViewVolumeToTheUnitBoxWithoutDivide()
        {
            // w 4, h 2, zn 1, zf 11: x/2, y/1, (z - 1)/10, w stays 1.
            Matrix m = MathUtilities.CreateOrthoLH(4, 2, 1, 11);
            // The corner (2,-1,11) on the far plane lands on (1,-1,1), and a point on the near
            // plane gets depth 0, both with w left at 1.
            Vector4 corner = Vector4.Transform(new Vector4(2, -1, 11, 1), m);
            Vector4 near = Vector4.Transform(new Vector4(0, 0, 1, 1), m);
            AssertNear(new Vector3(1, -1, 1), new Vector3(corner.X, corner.Y, corner.Z));
            Assert.Equal(1, corner.W, 4);
            Assert.Equal(0, near.Z, 4);
        }

        [Fact]
        public void CreateLookAtLHCarriesCameraPointsIntoTheWorld()
        {
            // Looking along +x with y up, left-handed: right = up x forward = (0,0,-1).
            Matrix m = MathUtilities.CreateLookAtLH(new Vector3(2, 0, 0), new Vector3(7, 0, 0), Vector3.UnitY);
            // The matrix carries camera-space points into the world: (0,0,5) is 5 along forward
            // from the eye (2,0,0), UnitX one step along right, UnitY one step along up.
            AssertNear(new Vector3(7, 0, 0), Vector3.Transform(new Vector3(0, 0, 5), m));
            AssertNear(new Vector3(2, 0, -1), Vector3.Transform(Vector3.UnitX, m));
            AssertNear(new Vector3(2, 1, 0), Vector3.Transform(Vector3.UnitY, m));
        }

        // Planes

        [Fact]
        public void CreatePlanePutsThePointsOnThePlaneFacingTheWindingNormal()
        {
            Vector3 p0 = new Vector3(0, 2, 0), p1 = new Vector3(1, 2, 0), p2 = new Vector3(1, 2, 1);
            Plane plane;
            // (p1 - p0) x (p2 - p0) = (1,0,0) x (1,0,1) = (0,-1,0), and D = -(n . p0) = 2, so -y +
            // 2 = 0 holds for all three points at y = 2.
            MathUtilities.CreatePlane(ref p0, ref p1, ref p2, out plane);
            AssertNear(new Vector3(0, -1, 0), plane.Normal);
            Assert.Equal(2, plane.D, 4);
        }

        [Fact]
        public void DistanceToPointIsSignedByTheNormalsSide()
        {
            Plane plane = new Plane(0, 1, 0, -3);
            Vector3 above = new Vector3(4, 5, 1), below = new Vector3(4, 1, 1);
            // With a unit normal the value is n . p + D: 5 - 3 = 2 above the plane and 1 - 3 = -2
            // below it.
            Assert.Equal(2, MathUtilities.DistanceToPoint(ref plane, ref above), 4);
            Assert.Equal(-2, MathUtilities.DistanceToPoint(ref plane, ref below), 4);
        }

        [Fact]
        public void NormalizePlaneDividesByTheNormalsLengthOnly()
        {
            Plane plane = new Plane(0, 2, 0, -6);
            // Normal and D are both divided by |n| = 2, not by the length of the whole
            // four-component vector.
            MathUtilities.Normalize(ref plane);
            AssertNear(Vector3.UnitY, plane.Normal);
            Assert.Equal(-3, plane.D, 4);
        }

        [Fact]
        public void IntersectThreePlanesFindsTheCommonPointOrFailsWhenTwoAreParallel()
        {
            // x + y = 3, y = 2, z = -1 meet at (1, 2, -1).
            Plane p0 = new Plane(1, 1, 0, -3), p1 = new Plane(0, 1, 0, -2), p2 = new Plane(0, 0, 1, 1);
            Vector3 point;
            // The normal (1,1,0) is not of unit length, and the solve still lands on (1,2,-1).
            Assert.True(MathUtilities.IntersectThreePlanes(ref p0, ref p1, ref p2, out point));
            AssertNear(new Vector3(1, 2, -1), point);

            Plane floor = new Plane(0, 1, 0, 0), ceiling = new Plane(0, 1, 0, -5);
            // Parallel floor and ceiling make the three normals dependent; the call returns false
            // and sets the point to zero.
            Assert.False(MathUtilities.IntersectThreePlanes(ref floor, ref ceiling, ref p2, out point));
            AssertNear(Vector3.Zero, point);
        }

        // Boxes

        [Fact]
        public void BoundingBoxFromPointsTakesComponentwiseExtremesOfTheFirstLengthPoints()
        {
            Vector3[] points = { new Vector3(1, 5, -2), new Vector3(-3, 2, 4), new Vector3(100, 100, 100) };
            BoundingBox box;
            // The count 2 limits the scan to the first two points, so (100,100,100) is ignored: x
            // runs -3 to 1, y 2 to 5, z -2 to 4.
            MathUtilities.BoundingBoxFromPoints(points, 2, out box);
            AssertBox(new Vector3(-3, 2, -2), new Vector3(1, 5, 4), box);
            // An empty array gives a box with both corners at zero.
            MathUtilities.BoundingBoxFromPoints(new Vector3[0], out box);
            AssertBox(Vector3.Zero, Vector3.Zero, box);
        }

        [Fact]
        public void MergedBoundingBoxesCoverAllBoxesWithoutTheOrigin()
        {
            BoundingBox[] boxes =
            {
                new BoundingBox(new Vector3(1, 1, 1), new Vector3(2, 2, 2)),
                new BoundingBox(new Vector3(5, -3, 1), new Vector3(6, -2, 4))
            };
            BoundingBox merged;
            MathUtilities.MergedBoundingBoxes(boxes, 2, out merged);
            // Min x is 1, not 0, so the merge starts from the boxes themselves rather than from a
            // zero box.
            AssertBox(new Vector3(1, -3, 1), new Vector3(6, 2, 4), merged);
            // The cast selects the IEnumerable overload, which must agree with the array-and-count
            // one.
            MathUtilities.MergedBoundingBoxes((System.Collections.Generic.IEnumerable<BoundingBox>)boxes, out merged);
            AssertBox(new Vector3(1, -3, 1), new Vector3(6, 2, 4), merged);
        }

        [Fact]
        public void TransformedBoundingBoxRefitsAllRotatedCorners()
        {
            // 45 degrees about z, then x + 10: (x, y) goes to ((x - y) c + 10, (x + y) c), c = 1/sqrt2.
            // Corners (0,1) and (2,0) give the x extremes 10 - c and 10 + 2c; (2,1) gives y = 3c.
            const float c = 0.70710678f;
            Matrix m = new Matrix(c, c, 0, 0, -c, c, 0, 0, 0, 0, 1, 0, 10, 0, 0, 1);
            BoundingBox box = new BoundingBox(Vector3.Zero, new Vector3(2, 1, 1));
            BoundingBox result;
            // Only transforming all eight corners finds both x extremes; y stays 0 at the corner
            // (0,0), and z passes through unchanged.
            MathUtilities.TransformedBoundingBox(ref m, ref box, out result);
            AssertBox(new Vector3(10 - c, 0, 0), new Vector3(10 + 2 * c, 3 * c, 1), result);
        }

        [Fact]
        public void IntersectRayWithBoundingBoxGivesTheHitDistanceInDirectionLengthsOrMisses()
        {
            BoundingBox box = new BoundingBox(Vector3.Zero, Vector3.One);
            float distance;
            Assert.True(MathUtilities.IntersectRayWithBoundingBox(box, out distance, new Vector3(-2, 0.5f, 0.5f), Vector3.UnitX));
            Assert.Equal(2, distance, 4);
            // The distance is counted in direction lengths: with (2,0,0) a single step covers the
            // 2 units to x = 0.
            Assert.True(MathUtilities.IntersectRayWithBoundingBox(box, out distance, new Vector3(-2, 0.5f, 0.5f), new Vector3(2, 0, 0)));
            Assert.Equal(1, distance, 4);
            // A ray passing beside the box in y and a ray pointing away from it both miss.
            Assert.False(MathUtilities.IntersectRayWithBoundingBox(box, out distance, new Vector3(-2, 3, 0.5f), Vector3.UnitX));
            Assert.False(MathUtilities.IntersectRayWithBoundingBox(box, out distance, new Vector3(-2, 0.5f, 0.5f), -Vector3.UnitX));
            // An origin on a face plane hits at once only when it lies on the box.
            Assert.False(MathUtilities.IntersectRayWithBoundingBox(box, out distance, new Vector3(0, 3, 0.5f), Vector3.UnitY));
            // The origin lies on the x = 1 face and the ray leaves the box, yet a hit is reported
            // at exactly 0.
            Assert.True(MathUtilities.IntersectRayWithBoundingBox(box, out distance, new Vector3(1, 0.5f, 0.5f), Vector3.UnitX));
            Assert.Equal(0, distance);
        }

        [Fact]
        public void SweptSpherePlaneIntersectGivesOrderedTouchTimesWhenMoving()
        {
            // Plane y = 0, radius 1: the centre is at y = 1 and y = -1 after 2 and 3 sweeps of length 2.
            Plane plane = new Plane(0, 1, 0, 0);
            Vector3 centre = new Vector3(0, 5, 0), down = new Vector3(0, -2, 0);
            float t0, t1;
            // Signed distance 5 and speed -2 along the normal: the centre reaches +1 at t = (5 -
            // 1) / 2 = 2 and -1 at t = (5 + 1) / 2 = 3.
            Assert.True(MathUtilities.SweptSpherePlaneIntersect(ref plane, ref centre, 1, ref down, out t0, out t1));
            Assert.Equal(2, t0, 4);
            Assert.Equal(3, t1, 4);

            // From below moving up the raw roots come out reversed: (1 + 5) / 2 = 3, (-1 + 5) / 2 = 2.
            Vector3 below = new Vector3(0, -5, 0), up = new Vector3(0, 2, 0);
            // The asserts expect the reversed roots swapped so that t0 is the smaller.
            Assert.True(MathUtilities.SweptSpherePlaneIntersect(ref plane, ref below, 1, ref up, out t0, out t1));
            Assert.Equal(2, t0, 4);
            Assert.Equal(3, t1, 4);
        }

        [Fact]
        public void SweptSpherePlaneIntersectParallelTouchesForeverOnlyWithinTheRadius()
        {
            Plane plane = new Plane(0, 1, 0, 0);
            Vector3 sideways = Vector3.UnitX, close = new Vector3(0, 0.5f, 0), far = new Vector3(0, 5, 0);
            float t0, t1;
            // Moving parallel to the plane keeps the distance fixed; at 0.5, within the radius,
            // contact runs from 0 to the large value the test calls forever.
            Assert.True(MathUtilities.SweptSpherePlaneIntersect(ref plane, ref close, 1, ref sideways, out t0, out t1));
            Assert.Equal(0, t0);
            Assert.Equal(1e32f, t1);
            // At distance 5 there is no contact, and t1 is set to 0.
            Assert.False(MathUtilities.SweptSpherePlaneIntersect(ref plane, ref far, 1, ref sideways, out t0, out t1));
            Assert.Equal(0, t1);
        }
    }
}
