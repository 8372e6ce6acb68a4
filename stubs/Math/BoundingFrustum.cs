// Stand-in for the XNA Framework's BoundingFrustum, which no package registry serves for this
// platform (net48 on Mono). It holds only the members this project calls.
using System;

namespace Microsoft.Xna.Framework
{
    public class BoundingFrustum
    {
        // Normalised planes with normals pointing into the frustum, so a point p is inside all
        // of them when Dot(Normal, p) + D >= 0 for each.
        private readonly Plane[] planes = new Plane[6];

        public BoundingFrustum(Matrix value)
        {
            Matrix = value;
        }

        // The combined view * projection matrix. With row vectors, clip = (p, 1) * M, and a
        // point is inside when -w <= x <= w, -w <= y <= w and 0 <= z <= w.
        public Matrix Matrix
        {
            set
            {
                Matrix m = value;
                planes[0] = MakePlane(m.M14 + m.M11, m.M24 + m.M21, m.M34 + m.M31, m.M44 + m.M41);
                planes[1] = MakePlane(m.M14 - m.M11, m.M24 - m.M21, m.M34 - m.M31, m.M44 - m.M41);
                planes[2] = MakePlane(m.M14 + m.M12, m.M24 + m.M22, m.M34 + m.M32, m.M44 + m.M42);
                planes[3] = MakePlane(m.M14 - m.M12, m.M24 - m.M22, m.M34 - m.M32, m.M44 - m.M42);
                planes[4] = MakePlane(m.M13, m.M23, m.M33, m.M43);
                planes[5] = MakePlane(m.M14 - m.M13, m.M24 - m.M23, m.M34 - m.M33, m.M44 - m.M43);
            }
        }

        private static Plane MakePlane(float a, float b, float c, float d)
        {
            float f = 1f / (float)Math.Sqrt(a * a + b * b + c * c);
            return new Plane(a * f, b * f, c * f, d * f);
        }

        public ContainmentType Contains(Vector3 point)
        {
            foreach (Plane p in planes)
            {
                if (Vector3.Dot(p.Normal, point) + p.D < 0f)
                {
                    return ContainmentType.Disjoint;
                }
            }
            return ContainmentType.Contains;
        }

        // Conservative: false only when the box lies wholly outside one plane. The box corner
        // farthest along each plane's normal is the one tested.
        public bool Intersects(BoundingBox box)
        {
            foreach (Plane p in planes)
            {
                Vector3 far = new Vector3(
                    p.Normal.X >= 0f ? box.Max.X : box.Min.X,
                    p.Normal.Y >= 0f ? box.Max.Y : box.Min.Y,
                    p.Normal.Z >= 0f ? box.Max.Z : box.Min.Z);
                if (Vector3.Dot(p.Normal, far) + p.D < 0f)
                {
                    return false;
                }
            }
            return true;
        }

        // Conservative in the same way as Intersects(BoundingBox).
        public bool Intersects(BoundingSphere sphere)
        {
            foreach (Plane p in planes)
            {
                if (Vector3.Dot(p.Normal, sphere.Center) + p.D < -sphere.Radius)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
