/*
 * Computes the four corners of a rectangle centred on an origin, lying in the plane perpendicular
 * to the given normal. Left is normal × up. The corners are offset by half the width along Left
 * and half the height along Up, and are exact only when normal and up are perpendicular unit
 * vectors.
 */
using Microsoft.Xna.Framework;

namespace Callavio.Rendering
{
    /// <summary>
    /// A 3-dimensional rectangular model.
    /// </summary>
    public struct Quad
    {
        public Vector3 Origin;
        public Vector3 UpperLeft;
        public Vector3 LowerLeft;
        public Vector3 UpperRight;
        public Vector3 LowerRight;
        public Vector3 Normal;
        public Vector3 Up;
        public Vector3 Left;
        public Quad(Vector3 origin, Vector3 normal, Vector3 up, float width, float height)
        {
            Origin = origin;
            Normal = normal;
            Up = up;
            // Left is not normalized here, so a non-unit or non-perpendicular normal or up scales
            // the width.
            Left = Vector3.Cross(normal, Up);
            Vector3 uppercenter = (Up * height / 2) + origin;
            UpperLeft = uppercenter + (Left * width / 2);
            UpperRight = uppercenter - (Left * width / 2);
            LowerLeft = UpperLeft - (Up * height);
            LowerRight = UpperRight - (Up * height);
        }
    }
}
