// Stand-in for the XNA Framework's Quaternion, which no package registry serves for this platform
// (net48 on Mono). It holds only the members this project calls.
using System;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct Quaternion
    {
        public float X;
        public float Y;
        public float Z;
        public float W;
    }
}
