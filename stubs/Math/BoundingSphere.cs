// Stand-in for the XNA Framework's BoundingSphere, which no package registry serves for this
// platform (net48 on Mono). It holds only the members this project calls.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct BoundingSphere
    {
        public Vector3 Center;
        public float Radius;

        public BoundingSphere(Vector3 center, float radius)
        {
            Center = center;
            Radius = radius;
        }

        // Centred on the points' bounding box, reaching the farthest point. It encloses every
        // point but is not always the smallest such sphere.
        public static BoundingSphere CreateFromPoints(IEnumerable<Vector3> points)
        {
            if (points == null)
            {
                throw new ArgumentNullException("points");
            }
            List<Vector3> list = new List<Vector3>(points);
            BoundingBox box = BoundingBox.CreateFromPoints(list);
            Vector3 center = (box.Min + box.Max) * 0.5f;
            float radiusSquared = 0f;
            foreach (Vector3 p in list)
            {
                radiusSquared = Math.Max(radiusSquared, (p - center).LengthSquared());
            }
            return new BoundingSphere(center, (float)Math.Sqrt(radiusSquared));
        }
    }
}
