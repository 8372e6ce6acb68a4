// Stand-in for the XNA Framework's Plane, which no package registry serves for this platform
// (net48 on Mono). It holds only the members this project calls.
using System;

namespace Microsoft.Xna.Framework
{
    // The points p on the plane satisfy Dot(Normal, p) + D = 0.
    [Serializable]
    public struct Plane
    {
        public Vector3 Normal;
        public float D;

        public Plane(float a, float b, float c, float d)
        {
            Normal = new Vector3(a, b, c);
            D = d;
        }

        public Plane(Vector3 normal, float d)
        {
            Normal = normal;
            D = d;
        }
    }
}
