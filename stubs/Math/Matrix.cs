// Stand-in for the XNA Framework's Matrix, which no package registry serves for this platform
// (net48 on Mono). It holds only the members this project calls.
using System;
using System.Xml.Serialization;

namespace Microsoft.Xna.Framework
{
    // Row-vector convention: v' = v * M, with the translation in M41, M42, M43.
    [Serializable]
    public struct Matrix
    {
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;

        public Matrix(
            float m11, float m12, float m13, float m14,
            float m21, float m22, float m23, float m24,
            float m31, float m32, float m33, float m34,
            float m41, float m42, float m43, float m44)
        {
            M11 = m11; M12 = m12; M13 = m13; M14 = m14;
            M21 = m21; M22 = m22; M23 = m23; M24 = m24;
            M31 = m31; M32 = m32; M33 = m33; M34 = m34;
            M41 = m41; M42 = m42; M43 = m43; M44 = m44;
        }

        public static Matrix Identity
        {
            get { return new Matrix(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1); }
        }

        /// <summary>
        /// Only a setter is defined here, while XNA's Translation also has a getter that reads M41,
        /// M42 and M43.
        /// </summary>
        [XmlIgnore]
        public Vector3 Translation
        {
            set
            {
                M41 = value.X;
                M42 = value.Y;
                M43 = value.Z;
            }
        }

        public static Matrix CreateTranslation(Vector3 position)
        {
            Matrix result = Identity;
            result.Translation = position;
            return result;
        }

        // Rotates by angle radians about a unit axis, counter-clockwise when the axis points at
        // the viewer (right-handed), so 90 degrees about UnitY takes UnitX to -UnitZ.
        public static Matrix CreateFromAxisAngle(Vector3 axis, float angle)
        {
            Matrix result;
            CreateFromAxisAngle(ref axis, angle, out result);
            return result;
        }

        public static void CreateFromAxisAngle(ref Vector3 axis, float angle, out Matrix result)
        {
            float x = axis.X, y = axis.Y, z = axis.Z;
            float s = (float)Math.Sin(angle);
            float c = (float)Math.Cos(angle);
            float t = 1f - c;
            result = new Matrix(
                t * x * x + c, t * x * y + s * z, t * x * z - s * y, 0f,
                t * x * y - s * z, t * y * y + c, t * y * z + s * x, 0f,
                t * x * z + s * y, t * y * z - s * x, t * z * z + c, 0f,
                0f, 0f, 0f, 1f);
        }

        // Right-handed view matrix: the camera sits at the origin of view space looking down -Z.
        public static Matrix CreateLookAt(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector)
        {
            Vector3 zAxis = Vector3.Normalize(cameraPosition - cameraTarget);
            Vector3 xAxis = Vector3.Normalize(Vector3.Cross(cameraUpVector, zAxis));
            Vector3 yAxis = Vector3.Cross(zAxis, xAxis);
            return new Matrix(
                xAxis.X, yAxis.X, zAxis.X, 0f,
                xAxis.Y, yAxis.Y, zAxis.Y, 0f,
                xAxis.Z, yAxis.Z, zAxis.Z, 0f,
                -Vector3.Dot(xAxis, cameraPosition), -Vector3.Dot(yAxis, cameraPosition), -Vector3.Dot(zAxis, cameraPosition), 1f);
        }

        // Right-handed projection: view-space z = -near maps to depth 0 and z = -far to depth 1
        // after the divide by w = -z.
        public static Matrix CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio, float nearPlaneDistance, float farPlaneDistance)
        {
            if (fieldOfView <= 0f || fieldOfView >= Math.PI)
            {
                throw new ArgumentOutOfRangeException("fieldOfView");
            }
            // This stub reports a far distance at or below zero under the parameter name
            // nearPlaneDistance, while XNA names farPlaneDistance for that case and keeps
            // nearPlaneDistance for a near plane at or beyond the far one.
            if (nearPlaneDistance <= 0f || farPlaneDistance <= 0f || nearPlaneDistance >= farPlaneDistance)
            {
                throw new ArgumentOutOfRangeException("nearPlaneDistance");
            }
            float yScale = 1f / (float)Math.Tan(fieldOfView / 2f);
            float xScale = yScale / aspectRatio;
            float range = nearPlaneDistance - farPlaneDistance;
            return new Matrix(
                xScale, 0f, 0f, 0f,
                0f, yScale, 0f, 0f,
                0f, 0f, farPlaneDistance / range, -1f,
                0f, 0f, nearPlaneDistance * farPlaneDistance / range, 0f);
        }

        public static void Multiply(ref Matrix a, ref Matrix b, out Matrix result)
        {
            result = new Matrix(
                a.M11 * b.M11 + a.M12 * b.M21 + a.M13 * b.M31 + a.M14 * b.M41,
                a.M11 * b.M12 + a.M12 * b.M22 + a.M13 * b.M32 + a.M14 * b.M42,
                a.M11 * b.M13 + a.M12 * b.M23 + a.M13 * b.M33 + a.M14 * b.M43,
                a.M11 * b.M14 + a.M12 * b.M24 + a.M13 * b.M34 + a.M14 * b.M44,
                a.M21 * b.M11 + a.M22 * b.M21 + a.M23 * b.M31 + a.M24 * b.M41,
                a.M21 * b.M12 + a.M22 * b.M22 + a.M23 * b.M32 + a.M24 * b.M42,
                a.M21 * b.M13 + a.M22 * b.M23 + a.M23 * b.M33 + a.M24 * b.M43,
                a.M21 * b.M14 + a.M22 * b.M24 + a.M23 * b.M34 + a.M24 * b.M44,
                a.M31 * b.M11 + a.M32 * b.M21 + a.M33 * b.M31 + a.M34 * b.M41,
                a.M31 * b.M12 + a.M32 * b.M22 + a.M33 * b.M32 + a.M34 * b.M42,
                a.M31 * b.M13 + a.M32 * b.M23 + a.M33 * b.M33 + a.M34 * b.M43,
                a.M31 * b.M14 + a.M32 * b.M24 + a.M33 * b.M34 + a.M34 * b.M44,
                a.M41 * b.M11 + a.M42 * b.M21 + a.M43 * b.M31 + a.M44 * b.M41,
                a.M41 * b.M12 + a.M42 * b.M22 + a.M43 * b.M32 + a.M44 * b.M42,
                a.M41 * b.M13 + a.M42 * b.M23 + a.M43 * b.M33 + a.M44 * b.M43,
                a.M41 * b.M14 + a.M42 * b.M24 + a.M43 * b.M34 + a.M44 * b.M44);
        }

        public static Matrix operator *(Matrix a, Matrix b)
        {
            Matrix result;
            Multiply(ref a, ref b, out result);
            return result;
        }

        public static void Transpose(ref Matrix m, out Matrix result)
        {
            result = new Matrix(
                m.M11, m.M21, m.M31, m.M41,
                m.M12, m.M22, m.M32, m.M42,
                m.M13, m.M23, m.M33, m.M43,
                m.M14, m.M24, m.M34, m.M44);
        }

        // Laplace expansion along the top two rows: sN are 2x2 minors of rows 1-2 and cN the
        // complementary minors of rows 3-4. A singular matrix gives infinite or NaN entries.
        public static void Invert(ref Matrix m, out Matrix result)
        {
            float s0 = m.M11 * m.M22 - m.M21 * m.M12;
            float s1 = m.M11 * m.M23 - m.M21 * m.M13;
            float s2 = m.M11 * m.M24 - m.M21 * m.M14;
            float s3 = m.M12 * m.M23 - m.M22 * m.M13;
            float s4 = m.M12 * m.M24 - m.M22 * m.M14;
            float s5 = m.M13 * m.M24 - m.M23 * m.M14;
            float c5 = m.M33 * m.M44 - m.M43 * m.M34;
            float c4 = m.M32 * m.M44 - m.M42 * m.M34;
            float c3 = m.M32 * m.M43 - m.M42 * m.M33;
            float c2 = m.M31 * m.M44 - m.M41 * m.M34;
            float c1 = m.M31 * m.M43 - m.M41 * m.M33;
            float c0 = m.M31 * m.M42 - m.M41 * m.M32;
            float inv = 1f / (s0 * c5 - s1 * c4 + s2 * c3 + s3 * c2 - s4 * c1 + s5 * c0);
            result = new Matrix(
                (m.M22 * c5 - m.M23 * c4 + m.M24 * c3) * inv,
                (-m.M12 * c5 + m.M13 * c4 - m.M14 * c3) * inv,
                (m.M42 * s5 - m.M43 * s4 + m.M44 * s3) * inv,
                (-m.M32 * s5 + m.M33 * s4 - m.M34 * s3) * inv,
                (-m.M21 * c5 + m.M23 * c2 - m.M24 * c1) * inv,
                (m.M11 * c5 - m.M13 * c2 + m.M14 * c1) * inv,
                (-m.M41 * s5 + m.M43 * s2 - m.M44 * s1) * inv,
                (m.M31 * s5 - m.M33 * s2 + m.M34 * s1) * inv,
                (m.M21 * c4 - m.M22 * c2 + m.M24 * c0) * inv,
                (-m.M11 * c4 + m.M12 * c2 - m.M14 * c0) * inv,
                (m.M41 * s4 - m.M42 * s2 + m.M44 * s0) * inv,
                (-m.M31 * s4 + m.M32 * s2 - m.M34 * s0) * inv,
                (-m.M21 * c3 + m.M22 * c1 - m.M23 * c0) * inv,
                (m.M11 * c3 - m.M12 * c1 + m.M13 * c0) * inv,
                (-m.M41 * s3 + m.M42 * s1 - m.M43 * s0) * inv,
                (m.M31 * s3 - m.M32 * s1 + m.M33 * s0) * inv);
        }
    }
}
