using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace Callavio.Engine
{
    /// <summary>
    /// Provides additional utilities and static variables to XNA.
    /// </summary>
    /// <remarks>
    /// Prefer defining static methods in this class
    /// to only defining extension methods because while extension methods
    /// provide a convenient means for writing code, they can cause
    /// ambiguous aspects of the code.
    /// </remarks>
    public static class MathUtilities
    {
        #region Fields

        /// <summary>
        /// This matrix gives a rotation of -90 degrees in the x-axis.
        /// </summary>
        public static readonly Matrix ZUpCameraMatrix = new Matrix
        (
            // first row of 4x4 matrix
            1, 0, 0, 0,

            // second row of 4x4 matrix
            0, 0, 1, 0,

            // third row of 4x4 matrix
            0, -1, 0, 0,

            // fourth row of 4x4 matrix
            0, 0, 0, 1
        );

        /// <summary>
        /// Stores identity Matrix
        /// </summary>
        public static readonly Matrix IdentityMatrix = Matrix.Identity;

        /// <summary>
        /// Stores Vector3.UnitX
        /// </summary>
        public static readonly Vector3 UnitX = Vector3.UnitX;

        /// <summary>
        /// Stores Vector3.UnitY
        /// </summary>
        public static readonly Vector3 UnitY = Vector3.UnitY;

        /// <summary>
        /// Stores Vector3.UnitZ
        /// </summary>
        public static Vector3 UnitZ = Vector3.UnitZ;

        /// <summary>
        /// For use in pre-multiplying a matrix with a 2D perspective
        /// projection to transform shadows cast by directional lights.
        /// </summary>
        public const float DirectShadowLightType = 0.0f;

        /// <summary>
        /// For use in pre-multiplying a matrix with a 2D perspective
        /// projection to transform shadows cast by omni lights.
        /// </summary>
        public const float OmniShadowLightType = 1.0f;

        #endregion

        #region Methods
        /// <summary>
        /// Gets the square root of a value
        /// </summary>
        /// <remarks>
        /// Deliberately not inlined to a call to Math.Sqrt to more consistently
        /// manage the return type.
        /// </remarks>
        /// <param name="value">Value from which to take the square root </param>
        /// <returns>The square root of the value parameter </returns>
        public static float Sqrt(float value)
        {
            // A negative value gives NaN.
            return (float)System.Math.Sqrt(value);
        }

        /// <summary>
        /// Gets the SIN of a value
        /// </summary>
        /// <remarks>
        /// Deliberately not inlined to a call to Math.Sin to more consistently
        /// manage the return type.
        /// </remarks>
        /// <param name="value">Value from which to take the SIN</param>
        /// <returns>The SIN of the value parameter</returns>
        public static float Sin(float value)
        {
            return (float)System.Math.Sin(value);
        }

        /// <summary>
        /// Gets the COS of a value
        /// </summary>
        /// <remarks>
        /// Deliberately not inlined to a call to Math.Cos to more consistently
        /// manage the return type.
        /// </remarks>
        /// <param name="value">Value from which to take the COS</param>
        /// <returns>The COS of the value parameter</returns>
        public static float Cos(float value)
        {
            return (float)System.Math.Cos(value);
        }
        
        /// <summary>
        /// Gets the sin and cos of a value
        /// </summary>
        /// <remarks>
        /// Deliberately not inlined to calls to Math.Sin and Math.Cos to more consistently
        /// manage the return type.
        /// </remarks>
        /// <param name="value">Value from which to take the values</param>
        /// <param name="sin">Stores the sine value of the value parameter be put</param>
        /// <param name="cos">Stores the cosine value of the value parameter be put</param>
        public static void SinCos(float value, out float sin, out float cos)
        {
            sin = (float)System.Math.Sin(value);
            cos = (float)System.Math.Cos(value);
        }

        /// <summary>
        /// Returns the sign of a float, where zero is defined as positive.
        /// </summary>
        /// <param name="value">The value for which to determine the sign</param>
        /// <returns>The sign of value</returns>
        /// <remarks>
        /// We could return something negative for zero, but such a result would not be very useful and is typically avoided
        /// </remarks>
        public static float Sign(float value)
        {
            // -0.0f and NaN both fail the < test and return 1.
            return value < 0.0f ? -1.0f : 1.0f;
        }
        
        /// <summary>
        /// Returns the sign of an int, where zero is defined as positive.
        /// </summary>
        /// <param name="value">The value for which to determine the sign</param>
        /// <returns>The sign of value</returns>
        /// <remarks>
        /// We could return something negative for zero, but such a result would not be very useful and is typically avoided
        /// </remarks>
        public static int Sign(int value)
        {
            return value < 0 ? -1 : 1;
        }

        /// <summary>
        /// Determines whether a float is almost zero
        /// </summary>
        /// <param name="f"> The float to compare </param>
        /// <returns>Whether or not f is almost 0 </returns>
        public static bool AlmostZero(float f)
        {
            // A strict test against 1e-7. NaN never counts as almost zero.
            return System.Math.Abs(f) < 0.0000001f;
        }

        /// <summary>
        /// Computes the dot product of two 3-component  vectors.
        /// </summary>
        /// <param name="v0">One of the 3-component vectors </param>
        /// <param name="v1">One of the 3-component vectors </param>
        /// <returns>The dot product of the vectors </returns>
        public static float Dot(ref Vector3 v0, ref Vector3 v1)
        {
            return v0.X * v1.X + v0.Y * v1.Y + v0.Z * v1.Z;
        }

        /// <summary>
        /// Returns the maximum component mangitude of v.X, v.Y, and v.Z.
        /// </summary>
        /// <param name="v">Vector whose components are considered for maximum match </param>
        /// <returns>The maximum element</returns>
        public static float Max(ref Vector3 v)
        {
            // Compares signed components, so (-5, 1, 2) gives 2.
            return System.Math.Max(v.X, System.Math.Max(v.Y, v.Z));
        }

        /// <summary>
        /// Computes the normal of the triangle composed of the three vertices represented by p1, p2, and p3.
        /// </summary>
        /// <param name="p0">One corner of the triangle</param>
        /// <param name="p1">One corner of the triangle</param>
        /// <param name="p2">One corner of the triangle</param>
        /// <param name="result">The normal to be put in the triangle defined by the 3 vectors</param>
        public static void CreateNormal(ref Vector3 p0, ref Vector3 p1, ref Vector3 p2, out Vector3 result)
        {
            Vector3 v0, v1;
            // The normal follows the winding p0 -> p1 -> p2, so swapping two points flips it.
            // (0,0,0), (1,0,0), (1,1,0) give (0,0,1). Collinear or coincident points give a zero
            // cross product with no direction to normalize.
            Vector3.Subtract(ref p1, ref p0, out v0);
            Vector3.Subtract(ref p2, ref p1, out v1);
            Vector3.Cross(ref v0, ref v1, out result);
            result.Normalize();
        }

        /// <summary>
        /// Computes the vector giving the reflection of vector v off of a plane with the
        /// normal normal.
        /// </summary>
        /// <param name="v"> Vector to reflect </param>
        /// <param name="normal"> Surface normal off of which to reflect v </param>
        /// <returns> The reflected vector </returns>
        public static Vector3 Reflected(Vector3 v, Vector3 normal)
        {
            // Keeps v's component along normal and negates the rest. For v = (1,1,0) and normal
            // (0,1,0): 2 * 1 * (0,1,0) - (1,1,0) = (-1,1,0). normal must be unit length, otherwise
            // the kept part is scaled by its squared length.
            return normal * (2.0f * Dot(ref v, ref normal)) - v;
        }

        /// <summary>
        /// Computes the vector giving the reflection of vector v off of a plane with the
        /// normal normal.
        /// </summary>
        /// <param name="v"> Vector to reflect </param>
        /// <param name="normal"> Surface normal off of which to reflect v </param>
        /// <param name="result"> The vector to be put in a copy of the reflected vector</param>
        public static void Reflected(ref Vector3 v, ref Vector3 normal, out Vector3 result)
        {
            result = normal * (2.0f * Dot(ref v, ref normal)) - v;
        }

        /// <summary>
        /// Computes the projection of a vector onto the unit normal of a plane.
        /// </summary>
        /// <param name="v">Vector whose projection is sought </param>
        /// <param name="normal"> The normal of the line or plane bording the normal </param>
        /// <returns> The projection of v onto normal </returns>
        public static Vector3 ProjectionOntoNormal(Vector3 v, Vector3 normal)
        {
            return normal * Dot(ref v, ref normal);
        }
        /// <summary>
        /// Computes the projection of a vector onto the unit normal of a plane.
        /// </summary>
        /// <param name="v">Vector whose projection is sought </param>
        /// <param name="normal"> The normal of the line or plane bording the normal </param>
        /// <param name="result"> Object to be put a copy of the projection of v onto normal</param>
        public static void ProjectionOntoNormal(ref Vector3 v, ref Vector3 normal, out Vector3 result)
        {
            result = normal * Dot(ref v, ref normal);
        }

        /// <summary>
        /// Computes the rejection of a vector by another vector.
        /// </summary>
        /// <param name="v0">The projected vector </param>
        /// <param name="v1">The projection vector</param>
        /// <returns> The projection of vector v0 onto vector v1</returns>
        public static Vector3 ProjectionOntoVector(Vector3 v0, Vector3 v1)
        {
            Vector3 result;
            ProjectionOntoVector(ref v0, ref v1, out result);
            return result;
        }

        /// <summary>
        /// Computes the rejection of a vector by another vector.
        /// </summary>
        /// <param name="v0">The projected vector </param>
        /// <param name="v1">The projection vector </param>
        /// <param name="result">The vector to be put a copy rejection of vector v0 onto vector v1</param>
        public static void ProjectionOntoVector(ref Vector3 v0, ref Vector3 v1, out Vector3 result)
        {
            // This is the part of v0 parallel to v1. Dividing by v1 dot v1 means v1 need not be
            // unit length, but a zero v1 gives 0/0. For v0 = (2,3,0) and v1 = (2,0,0): 4 / 4 times
            // v1 = (2,0,0).
            result = v1 * (Dot(ref v0, ref v1) / Dot(ref v1, ref v1));
        }

        /// <summary>
        /// Transforms each vector in an array by a specified matrix
        /// </summary>
        /// <param name="v">Array of vectors to be transformed </param>
        /// <param name="m">Matrix by which to transform the vectors</param>
        public static void TransformArray(Vector3[] v, ref Matrix m)
        {
            // Writing through temp keeps the read and the write from sharing an array slot.
            // Vector3.Transform treats each point as w = 1, so translation applies and no
            // perspective divide happens. The array is overwritten in place.
            Vector3 temp;

            for (int i = 0; i < v.Length; i++)
            {
                Vector3.Transform(ref v[i], ref m, out temp);
                v[i] = temp;
            }
        }

        /// <summary>
        /// Performs the matrix multiplication m*v (we interpret v to be a column vector)
        /// </summary>
        /// <param name="m">The Matrix to be multiplied with a vector</param>
        /// <param name="result">The vector to be put a copy of the product m*v</param>
        /// <param name="v">The vector in the multiplication</param>
        public static void TransformRotation(ref Vector3 v, ref Matrix m, out Vector3 result)
        {
            // v is used as a row vector with only the upper-left 3x3 block, so translation and the
            // fourth column are ignored. This suits directions rather than points.
            result = new Vector3
            (
                v.X * m.M11 + v.Y * m.M21 + v.Z * m.M31,
                v.X * m.M12 + v.Y * m.M22 + v.Z * m.M32,
                v.X * m.M13 + v.Y * m.M23 + v.Z * m.M33
            );
        }

        /// <summary>
        /// Performs the matrix multiplication v*m (we interpret v to be a row vector).
        /// Also performs the perspective divide, as is the convention when treating
        /// a Vector3 as a Vector4.
        /// </summary>
        /// <remarks>
        /// This perspective version does not appear in the XNA Framework, which is a little
        /// inexplicable, as this is the most common pipeline task outside of GPU use.
        /// I don't know whether this implementation is optimal.
        /// </remarks>
        /// <param name="m">Matrix by which to transform the vector</param>
        /// <param name="result">The vector to be put a copy of the transformed vector m*v</param>
        /// <param name="v">Vector to transform</param>
        public static void ProjectVector3(ref Vector3 v, ref Matrix m, out Vector3 result)
        {
            result = new Vector3 (
                v.X * m.M11 + v.Y * m.M21 + v.Z * m.M31 + m.M41,
                v.X * m.M12 + v.Y * m.M22 + v.Z * m.M32 + m.M42,
                v.X * m.M13 + v.Y * m.M23 + v.Z * m.M33 + m.M43
            );

            // v is read as (x, y, z, 1), and the divisor is that 4-vector dotted with m's fourth
            // column. With a perspective matrix whose M34 is 1 and M44 is 0, this is the
            // view-space z, so a point at z = 10 is divided by 10. A zero w gives infinities or
            // NaN.
            float f = 1.0f / (m.M14 * v.X + m.M24 * v.Y + m.M34 * v.Z + m.M44);
            result.X *= f;
            result.Y *= f;
            result.Z *= f;
        }

        /// <summary>
        /// Calculates the squared distance between two vectors.
        /// </summary>
        /// <param name="p0">A vector</param>
        /// <param name="p1">A vector</param>
        /// <returns>The squared distance between the two vector parameters</returns>
        public static float SquaredDistance(ref Vector3 p0, ref Vector3 p1)
        {
            Vector3 temp;
            Vector3.Subtract(ref p0, ref p1, out temp);
            return temp.LengthSquared();
        }

        /// <summary>
        /// Converts 4 3D row vectors into a matrix
        /// </summary>
        /// <param name="m0">3-Component vector to use as the first row of a transform matrix</param>
        /// <param name="m1">3-Component vector to use as the second row of a transform matrix</param>
        /// <param name="m2">3-Component vector to use as the third row of a transform matrix</param>
        /// <param name="m3">3-Component vector to use as the fourth row of a transform matrix</param>
        /// <returns>The transformed matrix</returns>
        public static Matrix MatrixFromRowVectors(Vector3 m0, Vector3 m1, Vector3 m2, Vector3 m3)
        {
            // The fourth column is fixed at (0,0,0,1), so m3 becomes the Translation row. A zero
            // m3 means no translation.
            return new Matrix (
                // first row of 4x4 matrix
                m0.X, m0.Y, m0.Z, 0f,

                // second row of 4x4 matrix
                m1.X, m1.Y, m1.Z, 0f,

                // third row of 4x4 matrix
                m2.X, m2.Y, m2.Z, 0f,

                // fourth row of 4x4 matrix
                m3.X, m3.Y, m3.Z, 1f
            );
        }

        /// <summary>
        /// Converts 4 3D row vectors into a matrix
        /// </summary>
        /// <param name="m0">3-Component vector to use as the first row of a transform matrix</param>
        /// <param name="m1">3-Component vector to use as the second row of a transform matrix</param>
        /// <param name="m2">3-Component vector to use as the third row of a transform matrix</param>
        /// <param name="m3">3-Component vector to use as the fourth row of a transform matrix</param>
        /// <param name="result">The transformed matrix</param>
        public static void MatrixFromRowVectors(ref Vector3 m0, ref Vector3 m1, ref Vector3 m2, ref Vector3 m3, out Matrix result)
        {
            result = new Matrix(
                // first row of 4x4 matrix
                m0.X, m0.Y, m0.Z, 0f,

                // second row of 4x4 matrix
                m1.X, m1.Y, m1.Z, 0f,

                // third row of 4x4 matrix
                m2.X, m2.Y, m2.Z, 0f,

                // fourth row of 4x4 matrix
                m3.X, m3.Y, m3.Z, 1f
            );
        }

        /// <summary>
        /// Takes the upper left 3x3 block as a proper rotation matrix,
        /// removing any effects of translation in the upper right 3x1 block 
        /// and any scaling.
        /// </summary>
        /// <remarks>This can't be right... you generally want to apply the inverse transpose of the
        /// rotation, not the rotation itself [Eberly 2001 p.323]</remarks>
        /// <param name="m">Matrix from which to get rotation matrix </param>
        /// <returns>A pure rotation matrix</returns>
        public static Matrix GetRotationMatrix(Matrix m)
        {
            // The 3x3 block is copied unchanged, so any scale in it is kept. Only the translation
            // row and fourth column are reset.
            return new Matrix (
                // first row of 4x4 matrix
                m.M11, m.M12, m.M13, 0f,

                // second row of 4x4 matrix
                m.M21, m.M22, m.M23, 0f,

                // third row of 4x4 matrix
                m.M31, m.M32, m.M33, 0f,

                // fourth row of 4x4 matrix
                0f, 0f, 0f, 1f
            );
        }

        /// <summary>
        /// Takes the upper left 3x3 block as a proper rotation matrix,
        /// removing any effects of translation in the upper right 3x1 block 
        /// and any scaling.
        /// </summary>
        /// <remarks>This can't be right... you generally want to apply the inverse transpose of the
        /// rotation, not the rotation itself [Eberly 2001 p.323]</remarks>
        /// <param name="result">The matrix to be put the rotation matrix </param>
        /// <param name="m">Matrix from which to get rotation matrix </param>
        public static void GetRotationMatrix(ref Matrix m, out Matrix result)
        {
            result = new Matrix(
                // first row of 4x4 matrix
                m.M11, m.M12, m.M13, 0f,

                // second row of 4x4 matrix
                m.M21, m.M22, m.M23, 0f,

                // third row of 4x4 matrix
                m.M31, m.M32, m.M33, 0f,

                // fourth row of 4x4 matrix
                0f, 0f, 0f, 1f
            );
        }

        /// <summary>
        /// This method computes one of the row vectors of the matrix
        /// m and stores it in the specified result vector.
        /// </summary>
        /// <param name="m">The Matrix from which to get the vector </param>
        /// <param name="row"> 
        /// The row of the matrix (between 0 and 3) from which to get the vector </param>
        /// <param name="result"> 
        /// The vector to be literally overwritten with the specified row data </param>
        public static void GetRowVector3(ref Matrix m, int row, out Vector3 result)
        {
            // Valid rows are 0 to 3, and row 3 is the translation. Any other value throws
            // ArgumentException.
            switch (row)
            {
                case 0:
                    result = new Vector3(m.M11, m.M12, m.M13);
                    break;

                case 1:
                    result = new Vector3(m.M21, m.M22, m.M23);
                    break;

                case 2:
                    result = new Vector3(m.M31, m.M32, m.M33);
                    break;

                case 3:
                    result = new Vector3(m.M41, m.M42, m.M43);
                    break;

                default:
                    throw new System.ArgumentException("Invalid row index: " + row);
            }
        }

        /// <summary>
        /// This method computes sets the cooresponding row of the matrix m 
        /// to the three component vector v.
        /// </summary>
        /// <param name="m">The Matrix </param>
        /// <param name="row"> Indicates which row of the matrix to return</param>
        /// <param name="v">The vector the row to become </param>
        public static void SetRowVector3(ref Matrix m, int row, ref Vector3 v)
        {
            // Only the first three columns of the chosen row are written. The caller's matrix is
            // changed through ref.
            switch (row)
            {
                case 0:
                    m.M11 = v.X;
                    m.M12 = v.Y;
                    m.M13 = v.Z;
                    break;

                case 1:
                    m.M21 = v.X;
                    m.M22 = v.Y;
                    m.M23 = v.Z;
                    break;

                case 2:
                    m.M31 = v.X;
                    m.M32 = v.Y;
                    m.M33 = v.Z;
                    break;

                case 3:
                    m.M41 = v.X;
                    m.M42 = v.Y;
                    m.M43 = v.Z;
                    break;

                default:
                    throw new System.ArgumentException("Invalid row index: " + row);
            }
        }

        /// <summary>
        /// This method computes one of the column vectors of the matrix
        /// m and stores it in the specified result vector.
        /// </summary>
        /// <param name="m">The Matrix from which to get the vector </param>
        /// <param name="row"> The row of the matrix (between 0 and 3) from which to get the vector </param>
        /// <param name="result"> The vector to be literally overwritten with the specified row data </param>
        public static void GetColumnVector3(ref Matrix m, int row, out Vector3 result)
        {
            // Despite the parameter name, this selects a column. Index 3 gives M14, M24 and M34.
            switch (row)
            {
                case 0:
                    result = new Vector3(m.M11, m.M21, m.M31);
                    break;

                case 1:
                    result = new Vector3(m.M12, m.M22, m.M32);
                    break;

                case 2:
                    result = new Vector3(m.M13, m.M23, m.M33);
                    break;

                case 3:
                    result = new Vector3(m.M14, m.M24, m.M34);
                    break;

                default:
                    throw new System.ArgumentException("Invalid column index: " + row);
            }
        }

        /// <summary>
        /// Takes the inverse transpose of the upper left 3x3 block of a matrix as a proper rotation matrix,
        /// removing any effects of translation in the upper right 3x1 block 
        /// and any scaling.  Normally, this will amount to the transpose of m, since m should 
        /// be a proper rotation matrix to begin with.  We want to do this for transforming normals.
        /// </summary>
        /// <param name="m">The Matrix from which to apply the inverse transpose of the rotation matrix</param>
        /// <returns> The transformed matrix</returns>
        public static Matrix TransposedRotation(Matrix m)
        {
            // The transposed 3x3 block equals its inverse only when that block is orthonormal.
            // Translation is dropped.
            return new Matrix(
                // first row of 4x4 matrix
                m.M11, m.M21, m.M31, 0f,

                // second row of 4x4 matrix
                m.M12, m.M22, m.M32, 0f,

                // third row of 4x4 matrix
                m.M13, m.M23, m.M33, 0f,

                // fourth row of 4x4 matrix
                0f, 0f, 0f, 1f
            );
        }

        /// <summary>
        /// Takes the inverse transpose of the upper left 3x3 block of a matrix as a proper rotation matrix,
        /// removing any effects of translation in the upper right 3x1 block 
        /// and any scaling.  Normally, this will amount to the transpose of m, since m should 
        /// be a proper rotation matrix to begin with.  We want to do this for transforming normals.
        /// </summary>
        /// <param name="m">The Matrix from which to apply the inverse transpose of the rotation matrix</param>
        /// <param name="result">The matrix to be put the transformed matrix</param>
        public static void TransposedRotation(ref Matrix m, out Matrix result)
        {
            result = new Matrix(
                // first row of 4x4 matrix
                m.M11, m.M21, m.M31, 0f,

                // second row of 4x4 matrix
                m.M12, m.M22, m.M32, 0f,

                // third row of 4x4 matrix
                m.M13, m.M23, m.M33, 0f,

                // fourth row of 4x4 matrix
                0f, 0f, 0f, 1f
            );
        }

        /// <summary>
        /// Computes the inverse of a rotation-translation matrix
        /// using a simple operation to decompose the matrix and invert it.
        /// </summary>
        /// <param name="m">The Matrix to be inverted</param>
        /// <returns>The inverse of m</returns>
        public static Matrix InvertRotationTranslationMatrix(Matrix m)
        {
            Matrix r;

            InvertRotationTranslationMatrix(ref m, out r);
            return r;
        }

        /// <summary>
        /// Computes the inverse of a rotation-translation matrix
        /// using a simple operation to decompose the matrix and invert it.
        /// </summary>
        /// <param name="m">The Matrix to be inverted</param>
        /// <param name="result">The matrix to be put the inverse of m</param>
        public static void InvertRotationTranslationMatrix(ref Matrix m, out Matrix result)
        {
            // Must run first, because it zeroes the fourth row that the next three lines fill.
            TransposedRotation(ref m, out result);

            // For m = rotation R then translation t (row vectors), the inverse is R transposed
            // then -t R transposed. Component j is -(t dot row j of R). Example: R has rows
            // (0,1,0), (-1,0,0), (0,0,1) and t = (5,0,0). This gives (0,5,0), which sends (5,1,0)
            // back to (1,0,0). The result is a true inverse only when the upper 3x3 block is
            // orthonormal. The same variable must not be passed as both m and result, since m.M41
            // to m.M43 would be read after TransposedRotation has zeroed them.
            result.M41 = -(m.M41 * m.M11 + m.M42 * m.M12 + m.M43 * m.M13);
            result.M42 = -(m.M41 * m.M21 + m.M42 * m.M22 + m.M43 * m.M23);
            result.M43 = -(m.M41 * m.M31 + m.M42 * m.M32 + m.M43 * m.M33);
        }

        /// <summary>
        /// Computes just the translational component of the inverse of a rotation-translation matrix
        /// using a simple operation to decompose the matrix and invert it.
        /// </summary>
        /// <param name="m">The Matrix to be inverted</param>
        /// <param name="result">Vector to be put the translation part of the inverse of m</param>
        public static void InvertRotationTranslationMatrixTranslations(ref Matrix m, out Vector3 result)
        {
            result = new Vector3(
                -(m.M41 * m.M11 + m.M42 * m.M12 + m.M43 * m.M13),
                -(m.M41 * m.M21 + m.M42 * m.M22 + m.M43 * m.M23),
                -(m.M41 * m.M31 + m.M42 * m.M32 + m.M43 * m.M33));
        }

        /// <summary>
        /// Computes just the translational component of the inverse of a rotation-translation matrix
        /// using a simple operation to decompose the matrix and invert it.
        /// </summary>
        /// <param name="m">The Matrix to be inverted</param>
        /// <param name="result">Matrix whose translation to be put the translation part of the inverse of m</param>
        public static void InvertRotationTranslationMatrixTranslations(ref Matrix m, ref Matrix result)
        {
            // Only the translation row is written, so result should already hold the transposed
            // rotation. Passing the same matrix as m and result makes the second and third lines
            // read an M41 or M42 that has just been overwritten.
            result.M41 = -(m.M41 * m.M11 + m.M42 * m.M12 + m.M43 * m.M13);
            result.M42 = -(m.M41 * m.M21 + m.M42 * m.M22 + m.M43 * m.M23);
            result.M43 = -(m.M41 * m.M31 + m.M42 * m.M32 + m.M43 * m.M33);
        }

        /// <summary>
        /// Computes the transpose of the inverse of a transform matrix.
        /// </summary>
        /// <param name="m">Transform Matrix from which to get the transpose of the inverse</param>
        /// <returns>The transpose of the inverse of the transform matrix m</returns>
        public static Matrix InverseTranspose(Matrix m)
        {
            Matrix result;
            InverseTranspose(ref m, out result);
            return result;
        }

        /// <summary>
        /// Computes the transpose of the inverse of a transform matrix.
        /// </summary>
        /// <param name="m">Transform Matrix from which to get the transpose of the inverse</param>
        /// <param name="result">Matrix to be put the transpose of the inverse of the transform matrix m</param>
        public static void InverseTranspose(ref Matrix m, out Matrix result)
        {
            Matrix invertedMatrix;

            // Normals carried through this inverse transpose stay perpendicular to surfaces under
            // non-uniform scale.
            Matrix.Invert(ref m, out invertedMatrix);
            Matrix.Transpose(ref invertedMatrix, out result);
        }

        /// <summary>
        /// Normalizes the upper left 3x3 block of a matrix, but does not alter the translation column in the
        /// fourth row.  
        /// </summary>
        /// <param name="m">Matrix whose rotation component to normalize </param>
        public static void Normalize(ref Matrix m)
        {
            // Each row is scaled to unit length on its own, without being made perpendicular to
            // the others. A zero row makes f infinite and its entries NaN.
            float f = 1.0f / Sqrt(m.M11 * m.M11 + m.M12 * m.M12 + m.M13 * m.M13);
            m.M11 *= f;
            m.M12 *= f;
            m.M13 *= f;

            f = 1.0f / Sqrt(m.M21 * m.M21 + m.M22 * m.M22 + m.M23 * m.M23);
            m.M21 *= f;
            m.M22 *= f;
            m.M23 *= f;

            f = 1.0f / Sqrt(m.M31 * m.M31 + m.M32 * m.M32 + m.M33 * m.M33);
            m.M31 *= f;
            m.M32 *= f;
            m.M33 *= f;
        }

        /// <summary>
        /// Normalizes the upper left 3x3 block of a matrix, but does not alter the translation column in the
        /// fourth row.  
        /// </summary>
        /// <param name="m">Matrix whose rotation component to normalize </param>
        /// <returns>The matrix to be put the normalized version of m</returns>
        public static Matrix Normalized(Matrix m)
        {
            // m is a copy here, so the caller's matrix is unchanged.
            Normalize(ref m);
            return m;
        }

        /// <summary>
        /// Generates an orthogonal, normalized rotation matrix from a general matrix.
        /// </summary>
        /// <param name="m">The Matrix whose rotation to orthonormalize</param>
        /// <param name="startRow">The first row of the rotation matrix to be orthonormalized</param>
        /// <returns>The matrix to be put result of orthonormalizing m's rotation</returns>
        public static Matrix OrthonormalizedRotations(Matrix m, int startRow)
        {
            OrthonormalizeRotations(ref m, startRow);
            return m;
        }

        /// <summary>
        /// Generates an orthogonal, normalized rotation matrix from a general matrix.
        /// </summary>
        /// <param name="m">The Matrix whose rotation to orthonormalize</param>
        /// <param name="startRow">The first row of the rotation matrix to be orthonormalized</param>
        public static void OrthonormalizeRotations(ref Matrix m, int startRow)
        {
            // Gram-Schmidt over rows 0 to 2. startRow must be 0, 1 or 2. A value of 3 pulls the
            // translation row into the process, and other values make GetRowVector3 throw
            // ArgumentException.
            Vector3 p0;
            Vector3 p1;
            Vector3 p2;

            // While we could operate directly on the rows of m,
            // it is conceptually easier to see what is going on by
            // keeping the three rotation vectors distinct.  This code
            // may run pretty slowly, however, especially if it were executed
            // per-vertex or something like that.
            int ri0 = (startRow + 1) % 3;
            // The other two rows are taken cyclically after startRow. For startRow 2 that is row
            // 0, then row 1.
            int ri1 = (startRow + 2) % 3;
            Vector3 r0;
            GetRowVector3(ref m, startRow, out r0);
            Vector3 r1;
            GetRowVector3(ref m, ri0, out r1);
            Vector3 r2;
            GetRowVector3(ref m, ri1, out r2);

            p0 = r0;

            Vector3 temp;
            ProjectionOntoVector(ref r1, ref p0, out temp);
            // p1 must be built before p2, since p2 removes its projection onto p1.
            // ProjectionOntoVector divides by the squared length, so p0 and p1 need not be
            // normalized yet. Example: row 2 = (0,0,2) and row 0 = (1,0,1) give p1 = (1,0,1) -
            // (0,0,1) = (1,0,0).
            p1 = r1 - temp;

            Vector3 temp2;
            Vector3 temp3;
            ProjectionOntoVector(ref r2, ref p0, out temp2);
            ProjectionOntoVector(ref r2, ref p1, out temp3);
            p2 = r2 - (temp2 + temp3);

            // normalize p0, p1, and p2
            p0.Normalize();
            // A row that depends linearly on the rows before it leaves a zero vector here, which
            // normalizes to no usable direction.
            p1.Normalize();
            p2.Normalize();

            // output the rotation matrix starting at startRow
            SetRowVector3(ref m, startRow, ref p0);
            SetRowVector3(ref m, ri0, ref p1);
            SetRowVector3(ref m, ri1, ref p2);
        }

        /// <summary>
        /// Creates a transform matrix that transforms a vector in a way that
        /// it lies directly along the the vector.  In a way, this creates a projection
        /// from the vector onto the specified vector "normal".
        /// </summary>
        /// <param name="normal">The transformed vector will lie along this vector, which is effectively
        /// no longer the normal in any normal sense</param>
        /// <param name="result">Matrix to be put rotation normal to normal</param>
        public static void CreateMatrixFromNormal(ref Vector3 normal, out Matrix result)
        {
            bool normalSpecialCase = false;

            Vector3 v = new Vector3(normal.Y, -normal.X, 0);
            // Exact comparison: only a normal with x and y both exactly zero takes the x-axis
            // fallback. Otherwise (normal.Y, -normal.X, 0) is perpendicular to the normal.
            if (v.X == 0 && v.Y == 0)
            {
                normalSpecialCase = true;
                v.X = 1;
            }
            Vector3 w;
            Vector3.Cross(ref v, ref normal, out w);
            Vector3 empty = Vector3.Zero;

            if (normalSpecialCase)
            {
                // The row order differs between the branches. With normal (0,0,1) the rows become
                // (1,0,0), (0,-1,0), (0,0,1).
                MatrixFromRowVectors(ref v, ref w, ref normal, ref empty, out result);
            }
            else
            {
                MatrixFromRowVectors(ref w, ref v, ref normal, ref empty, out result);
            }
            // Scales each of the three rows to unit length. The zero fourth row and the 1 in M44
            // are untouched.
            Normalize(ref result);
        }

        /// <summary>
        /// Creates a transformation matrix that will take objects in the *same* space as
        /// the plane (that is, normalized, if you like) and make them cast shadows in ("project into")
        /// the plane.  Requires the specification of the type of light you want to cast the shadow,
        /// since directional lights require a value of 0 in the lower right of the transformation matrix,
        /// and omnilights require a value of 1 in the lower right.
        /// </summary>
        /// <param name="plane">The plane onto which to project shadows</param>
        /// <param name="light">The position (empty for dirprjlight) of the light </param>
        /// <param name="lightType">Either DirectShadowLightType or OmniShadowLightType, indicating whether
        /// the "light" position is to be treated as a location vector or a direction vector</param>
        /// <param name="result">Matrix to be put shadow matrix</param>
        public static void CreateShadowMatrix(ref Plane plane, ref Vector3 light, float lightType, out Matrix result)
        {
            // d is the plane normal dotted with the light position or direction. lightType is the
            // light's w: 0 treats light as a direction, 1 as a point. The matrix is the plane
            // (Normal, D) as a column times (light, lightType) as a row, with d added on the
            // diagonal.
            float d = Dot(ref plane.Normal, ref light);
            float nx = plane.Normal.X;
            float ny = plane.Normal.Y;
            float nz = plane.Normal.Z;

            result = new Matrix
            (
                (nx * light.X + d), nx * light.Y, nx * light.Z, nx * lightType,
                ny * light.X, (ny * light.Y + d), ny * light.Z, ny * lightType,
                nz * light.X, nz * light.Y, (nz * light.Z + d), nz * lightType,
                plane.D * light.X, plane.D * light.Y, plane.D * light.Z, (plane.D * lightType + d)
            );
        }

        /// <summary>
        /// Produces a right handed camera transformation
        /// </summary>
        /// <param name="position">Location of camera</param>
        /// <param name="target">Target of camera</param>
        /// <param name="roll">Roll angle of camera in radians</param>
        /// <param name="result">The matrix to be put the camera matrix</param>
        public static void CreateZUpCameraMatrix(ref Vector3 position, ref Vector3 target, float roll, out Matrix result)
        {
            Vector3 backward;
            Vector3.Subtract(ref position, ref target, out backward);
            backward.Normalize();

            Vector3 right;
            Vector3 up;
            // C# does not allow a static readonly field to be passed by ref, so this call depends
            // on UnitZ staying a plain static field. Anything that assigns UnitZ changes this
            // test. Beyond 0.99 the view is within about 8 degrees of the z axis, where Z cross
            // backward gets too short to give a stable right vector.
            if (System.Math.Abs(Dot(ref backward, ref UnitZ)) > 0.99f) 
            {
                right = Vector3.UnitX;
                // right and up here are not unit length or mutually perpendicular. The
                // OrthonormalizeRotations call at the end repairs them.
                Vector3.Cross(ref backward, ref right, out up);
            }
            else
            {
                up = Vector3.UnitZ;
                Vector3.Cross(ref up, ref backward, out right);
            }
            
            Matrix rotation;
            Vector3 empty = Vector3.Zero;
            MatrixFromRowVectors(ref right, ref up, ref backward, ref empty, out rotation);
            Matrix looking;
            // CreateFromAxisAngle needs a unit axis, which backward is after the Normalize above.
            // If position equals target, backward is zero and no direction exists.
            Matrix.CreateFromAxisAngle(ref backward, roll, out looking);
            Matrix.Multiply(ref rotation, ref looking, out result);
            // The translation is set after the multiply because both factors have zero
            // translation. Setting it earlier would let the roll rotate the position.
            result.Translation = position;
            
            // Starting at row 2 keeps the backward row's direction exactly. Right and up are then
            // made perpendicular to it and unit length. Only rows 0 to 2 are rewritten, so the
            // translation set above survives.
            OrthonormalizeRotations(ref result, 2);
        }

        /// <summary>
        /// Computes a left-handed 3D perspective projection matrix
        /// </summary>
        /// <param name="fovY">Field y angle of view </param>
        /// <param name="aspect">w/h aspect ratio for the window</param>
        /// <param name="zn">Near depth clipping distance</param>
        /// <param name="zf">Far depth clipping distance</param>
        public static Matrix CreatePerspectiveFovLH(float fovY, float aspect, float zn, float zf)
        {
            // With row vectors, M34 = 1 and M44 = 0 make w equal to view z, with +z forward. The
            // matrix needs zf != zn, a non-zero aspect and 0 < fovY < pi.
            Matrix result = Matrix.Identity;

            // ty - [x, y, z, 0]
            //[ sx			]
            //[   0 sy		]
            //[   0   0 az	1]
            //[   0   0 bz	0]

            float y = 1.0f / (float)System.Math.Tan(fovY / 2.0f);
            // y is cot(fovY / 2). fovY = pi/2 gives y = 1, and an aspect of 2 then gives x = 0.5.
            float x = y / aspect;

            result.M11 = x;
            result.M22 = y;
            result.M33 = zf / (zf - zn);
            result.M34 = 1.0f;
            // Depth maps zn to 0 and zf to 1 after the divide. With zn = 1 and zf = 101, M33 =
            // 1.01 and M43 = -1.01. z = 1 gives 0 / 1, and z = 101 gives (102.01 - 1.01) / 101 =
            // 1.
            result.M43 = -zn * zf / (zf - zn);
            result.M44 = 0.0f;

            return result;
        }

        /// <summary>
        /// Left-handed perspective projection
        /// </summary>
        /// <param name="w">Width of view coordinate system</param>
        /// <param name="h">Height of view coordinate system</param>
        /// <param name="zn">Near depth clipping distance</param>
        /// <param name="zf">Far depth clipping distance</param>
        public static Matrix CreatePerspectiveLH(float w, float h, float zn, float zf)
        {
            Matrix result = Matrix.Identity;

            result.M11 = 2.0f * zn / w;
            result.M22 = 2.0f * zn / h;
            result.M33 = zf / (zf - zn);
            result.M34 = 1.0f;
            // Same value as -zn * zf / (zf - zn) in CreatePerspectiveFovLH, written with the
            // denominator reversed.
            result.M43 = zn * zf / (zn - zf);

            return result;
        }

        /// <summary>
        /// Left-handed orthographic projection
        /// </summary>
        /// <param name="w">Width of view coordinate system</param>
        /// <param name="h">Height of view coordinate system</param>
        /// <param name="zn">Near depth clipping distance</param>
        /// <param name="zf">Far depth clipping distance</param>
        public static Matrix CreateOrthoLH(float w, float h, float zn, float zf)
        {
            Matrix result = Matrix.Identity;

            result.M11 = 2.0f / w;
            result.M22 = 2.0f / h;
            // z in [zn, zf] maps to [0, 1]: zn gives zn/(zf - zn) + zn/(zn - zf) = 0. M44 stays 1
            // from Identity, so w is 1 and no divide happens.
            result.M33 = 1.0f / (zf - zn);
            result.M43 = zn / (zn - zf);

            return result;
        }

        /// <summary>
        /// Creates a matrix suitable for acting as a view transform
        /// </summary>
        /// <param name="eye">Location of camera</param>
        /// <param name="at">Location being looked at</param>
        /// <param name="up">The up of the camera</param>
        public static Matrix CreateLookAtLH(Vector3 eye, Vector3 at, Vector3 up)
        {
            // Left-handed: right = up x forward. Eye at the origin looking at (0,0,1) with up
            // (0,1,0) gives right (1,0,0) and up (0,1,0). An up parallel to at - eye makes right
            // zero.
            Vector3 right, upp;
            Vector3 f = at - eye;

            f.Normalize();
            right = Vector3.Cross(up, f);
            right.Normalize();
            upp = Vector3.Cross(f, right);
            upp.Normalize();

            // The rows are the camera axes and eye is the translation, so this matrix carries
            // camera-local points into world space.
            return new Matrix(
                right.X, right.Y, right.Z, 0,
                upp.X, upp.Y, upp.Z, 0,
                f.X, f.Y, f.Z, 0,
                eye.X, eye.Y, eye.Z, 1);
        }

        /// <summary>
        /// Left-handed orthographic projection
        /// </summary>
        /// <param name="l">left value of the view coordinate system</param>
        /// <param name="r">right value of the view coordinate system</param>
        /// <param name="b">bottom value of the view coordinate system</param>
        /// <param name="t">top value of the view coordinate system</param>
        /// <param name="zn">Near depth clipping distance</param>
        /// <param name="zf">Far depth clipping distance</param>
        public static Matrix CreateOrthoOffCenterLH(float l, float r, float b, float t, float zn, float zf)
        {
            Matrix result = Matrix.Identity;

            result.M11 = 2.0f / (r - l);
            result.M22 = 2.0f / (t - b);
            result.M33 = 1.0f / (zf - zn);
            // Maps l to -1 and r to +1. For l = 0 and r = 800: M11 = 0.0025 and M41 = -1, so x =
            // 800 gives 1. M42 does the same for b and t. Equal bounds divide by zero.
            result.M41 = (l + r) / (l - r);
            result.M42 = (t + b) / (b - t);
            result.M43 = zn / (zn - zf);

            return result;
        }

        /// <summary>
        /// Creates an outer product matrix for a given 3-component vector
        /// </summary>
        /// <param name="v">The vector from which to create the outer product</param>
        /// <returns>The outer product matrix of v </returns>
        public static Matrix OuterProduct(Vector3 v)
        {
            Matrix result;
            OuterProduct(ref v, out result);
            return result;
        }

        /// <summary>
        /// Creates an outer product matrix for a given 3-component vector
        /// </summary>
        /// <param name="v">The vector from which to create the outer product</param>
        /// <param name="result">The vector to be put the outer product matrix of v </param>
        public static void OuterProduct(ref Vector3 v, out Matrix result)
        {
            // v vT in the upper 3x3 block with M44 = 1. For a unit v, a row vector x times this
            // block gives (x dot v) v. v = (1,2,0) gives rows (1,2,0), (2,4,0), (0,0,0).
            float xy = v.X * v.Y;
            float xz = v.X * v.Z;
            float yz = v.Y * v.Z;

            result = new Matrix
            (
                v.X * v.X, xy, xz, 0,
                xy, v.Y * v.Y, yz, 0,
                xz, yz, v.Z * v.Z, 0,
                0, 0, 0, 1
            );
        }

        /// <summary>
        /// Creates a matrix that scales space primarily along a
        /// specified direction.  That is, if you specify
        /// a direction (0, 0, 1) and a scale factor of 5,
        /// everything will be stretched along the z axis.
        /// </summary>
        /// <param name="direction">The 3-component direction </param>
        /// <param name="scale">The scale parameter along the directions </param>
        /// <returns>Matrix that scales space primarily along the specified direction</returns>
        public static Matrix CreateDirectionScaleMatrix(Vector3 direction, float scale)
        {
            Matrix result;
            CreateDirectionScaleMatrix(ref direction, scale, out result);
            return result;
        }

        /// <summary>
        /// Creates a matrix that scales space primarily along a
        /// specified direction.  That is, if you specify
        /// a direction (0, 0, 1) and a scale factor of 5,
        /// everything will be stretched along the z axis.
        /// </summary>
        /// <param name="direction">The 3-component direction </param>
        /// <param name="scale">The scale parameter along the directions </param>
        /// <param name="result">Matrix to be put the matrix that scales space primarily along the specified direction</param>
        public static void CreateDirectionScaleMatrix(ref Vector3 direction, float scale, out Matrix result)
        {
            CreateDirectionScaleMatrix(ref direction, scale, scale, scale, out result);
        }

        /// <summary>
        /// Creates a matrix that scales space primarily along a
        /// specified direction.  That is, if you specify
        /// a direction (0, 0, 1) and a scale factor of 5,
        /// everything will be stretched along the z axis.
        /// </summary>
        /// <param name="direction">The 3-component direction </param>
        /// <param name="scaleX">The scale parameter along the x axis</param>
        /// <param name="scaleY">The scale parameter along the y axis</param>
        /// <param name="scaleZ">The scale parameter along the z axis</param>
        /// <returns>Matrix that scales space primarily along the specified direction</returns>
        public static Matrix CreateDirectionScaleMatrix(Vector3 direction, float scaleX, float scaleY, float scaleZ)
        {
            Matrix result;
            CreateDirectionScaleMatrix(ref direction, scaleX, scaleY, scaleZ, out result);
            return result;
        }

        /// <summary>
        /// Creates a matrix that scales space primarily along a
        /// specified direction.  That is, if you specify
        /// a direction (0, 0, 1) and a scale factor of 5,
        /// everything will be stretched along the z axis.
        /// </summary>
        /// <param name="direction">The 3-component direction </param>
        /// <param name="scaleX">The scale parameter along the x axis</param>
        /// <param name="scaleY">The scale parameter along the y axis</param>
        /// <param name="scaleZ">The scale parameter along the z axis</param>
        /// <param name="result">Matrix to be that scales space primarily along the specified direction</param>
        public static void CreateDirectionScaleMatrix(ref Vector3 direction, float scaleX, float scaleY, float scaleZ, out Matrix result)
        {
            float xy = direction.X * direction.Y;
            float xz = direction.X * direction.Z;
            float yz = direction.Y * direction.Z;

            // For a unit direction and equal scales this is I + (s - 1) d dT. It scales by s along
            // d and leaves perpendicular directions alone. With d = (0,0,1) and s = 5 only M33
            // changes, to 5. Column j uses the scale for axis j, so unequal scales give a
            // non-symmetric matrix.
            result = new Matrix
            (
                1.0f + (scaleX - 1.0f) * direction.X * direction.X, (scaleY - 1.0f) * xy, (scaleZ - 1.0f) * xz, 0,
                (scaleX - 1.0f) * xy, 1.0f + (scaleY - 1.0f) * direction.Y * direction.Y, (scaleZ - 1.0f) * yz, 0,
                (scaleX - 1.0f) * xz, (scaleY - 1.0f) * yz, 1.0f + (scaleZ - 1.0f) * direction.Z * direction.Z, 0,
                0, 0, 0, 1
            );
        }
        
        /// <summary>
        /// Creates a matrix that reflects objects about the specified plane.  This reflection matrix
        /// effectively invokes a scaling where the y component of the forward vector of the
        /// matrix is negated as sort of a reflected point reflection.
        /// </summary>
        /// <param name="plane">The plane about which to do the reflection</param>
        /// <returns>A matrix that reflects objects about the specified plane.</returns>
        public static Matrix CreateReflectionMatrix(Plane plane)
        {
            Matrix result;
            CreateReflectionMatrix(ref plane, out result);
            return result;
        }

        /// <summary>
        /// Creates a matrix that reflects objects about the specified plane.  This reflection matrix
        /// effectively invokes a scaling where the y component of the forward vector of the
        /// matrix is negated as sort of a reflected point reflection.
        /// </summary>
        /// <param name="plane">The plane about which to do the reflection</param>
        /// <param name="result">Matrix to be that reflects objects about the specified plane.</param>
        public static void CreateReflectionMatrix(ref Plane plane, out Matrix result)
        {
            // With a scale of -1 this is I - 2 n nT, a mirror through the plane parallel to this
            // one through the origin. It needs a unit normal.
            CreateDirectionScaleMatrix(ref plane.Normal, -1.0f, out result);
            // Set after the scale matrix, which leaves translation zero. The shift -2 D n moves
            // the mirror onto n.x + D = 0. For y = 3 (normal (0,1,0), D = -3) the shift is
            // (0,6,0), and (0,5,0) maps to (0,-5,0) + (0,6,0) = (0,1,0).
            result.Translation = plane.Normal * -2.0f * plane.D;
        }

        /// <summary>
        /// Sums all the elements in a matrix
        /// </summary>
        /// <param name="m">Matrix of which to get the sum of elements </param>
        /// <returns>The sum of all components of a matrix</returns>
        public static float Sum(ref Matrix m)
        {
            return m.M11 + m.M12 + m.M13 + m.M14 +
                m.M21 + m.M22 + m.M23 + m.M24 +
                m.M31 + m.M32 + m.M33 + m.M34 +
                m.M41 + m.M42 + m.M43 + m.M44;
        }

        /// <summary>
        /// Converts a quaternion q (representing a rotation), into an angle/axis rotation
        /// that will produce the same rotation
        /// </summary>
        /// <param name="q"> Quaternion from which to get the angle axis </param>
        /// <param name="axis"> Specifies the axis of the rotation. </param>
        /// <param name="angle"> Specifies the angle of rotation in radians </param>
        public static void ToAxisAngle(ref Quaternion q, out Vector3 axis, out float angle)
        {
            // Acos of W is half the rotation angle. W must lie in [-1, 1], as it does for a unit
            // quaternion, or the result is NaN.
            angle = (float)System.Math.Acos(q.W);
            // Taken before doubling because the vector part is scaled by sin of the half angle. W
            // = cos(pi/4) gives a half angle of pi/4 and an angle of pi/2. W = +-1 makes Sin zero
            // and the axis infinite or NaN.
            float inverseSin = 1.0f / Sin(angle);
            angle *= 2.0f;
            axis = new Vector3(q.X * inverseSin, q.Y * inverseSin, q.Z * inverseSin);
        }

        /// <summary>
        /// Gets the distance to a point from a plane
        /// </summary>
        /// <param name="plane">The plane</param>
        /// <param name="point">The vector to which we should find the distance</param>
        /// <returns> The distance to the point from the plane </returns>
        public static float DistanceToPoint(ref Plane plane, ref Vector3 point)
        {
            // Signed distance, positive on the side Normal points to and a true distance only for
            // a unit Normal. Normal (0,1,0), D = -3 and point (0,5,0) give 2.
            return plane.Normal.X * point.X + plane.Normal.Y * point.Y + plane.Normal.Z * point.Z + plane.D;
        }

        /// <summary>
        /// Normalizes the plane normal, i.e., Normal/Magnitude(vector)
        /// </summary>
        /// <param name="plane">Plane to normalize</param>
        public static void Normalize(ref Plane plane)
        {
            float f = 1.0f / Sqrt(plane.Normal.X * plane.Normal.X + plane.Normal.Y * plane.Normal.Y + plane.Normal.Z * plane.Normal.Z);

            plane.Normal.X *= f;
            plane.Normal.Y *= f;
            plane.Normal.Z *= f;
            plane.D *= f;
        }

        /// <summary>
        /// Negates each component of the Plane
        /// </summary>
        /// <param name="plane">The plane</param>
        public static void Negate(ref Plane plane)
        {
            // Describes the same set of points with the normal reversed, which flips the sign of
            // DistanceToPoint.
            plane.Normal.X = -plane.Normal.X;
            plane.Normal.Y = -plane.Normal.Y;
            plane.Normal.Z = -plane.Normal.Z;
            plane.D = -plane.D;
        }

        /// <summary>
        /// Transforms a plane, treated as a 4-component vector, by a matrix
        /// </summary>
        /// <param name="plane">The plane in x, y, z, w format </param>
        /// <param name="m">The transform matrix</param>
        /// <param name="result">Plane in x, y, z, w format to be put the transformed plane</param>
        public static void TransformPlaneAsVector4(ref Plane plane, ref Matrix m, out Plane result)
        {
            // The plane (a, b, c, D) is multiplied as a row vector by m. Planes are covectors: to
            // carry a plane along with points moved by a transform M, m here is
            // InverseTranspose(M). The result is not renormalized.
            result = new Plane(
                plane.Normal.X * m.M11 + plane.Normal.Y * m.M21 + plane.Normal.Z * m.M31 + plane.D * m.M41,
                plane.Normal.X * m.M12 + plane.Normal.Y * m.M22 + plane.Normal.Z * m.M32 + plane.D * m.M42,
                plane.Normal.X * m.M13 + plane.Normal.Y * m.M23 + plane.Normal.Z * m.M33 + plane.D * m.M43,
                plane.Normal.X * m.M14 + plane.Normal.Y * m.M24 + plane.Normal.Z * m.M34 + plane.D * m.M44
            );
        }

        /// <summary>
        /// Performs an element-wise subtraction p0 - p1
        /// </summary>
        /// <param name="p0">The plane in x, y, z, w format</param>
        /// <param name="p1">The plane in x, y, z, w format</param>
        /// <param name="result">Plane in x, y, z, w format to be put r = p0-p1</param>
        public static void Subtract(ref Plane p0, ref Plane p1, out Plane result)
        {
            result = new Plane(p0.Normal.X - p1.Normal.X, p0.Normal.Y - p1.Normal.Y, p0.Normal.Z - p1.Normal.Z, p0.D - p1.D);
        }

        /// <summary>
        /// Performs an element-wise addition p0+p1
        /// </summary>
        /// <param name="p0">The plane in x, y, z, w format</param>
        /// <param name="p1">The plane in x, y, z, w format</param>
        /// <param name="result">Plane in x, y, z, w format p0+p</param>
        public static void Add(ref Plane p0, ref Plane p1, out Plane result)
        {
            result = new Plane(p0.Normal.X + p1.Normal.X, p0.Normal.Y + p1.Normal.Y, p0.Normal.Z + p1.Normal.Z, p0.D + p1.D);
        }

        /// <summary>
        /// Creates a plane from the given 3-component points
        /// </summary>
        /// <param name="p0">The plane defining point </param>
        /// <param name="p1">The plane defining point</param>
        /// <param name="p2">The plane defining point</param>
        /// <param name="result">Plane to be put the created plane</param>
        public static void CreatePlane(ref Vector3 p0, ref Vector3 p1, ref Vector3 p2, out Plane result)
        {
            Vector3 normal;
            CreateNormal(ref p0, ref p1, ref p2, out normal);
            // D = -n dot p0 puts p0 on the plane n.x + D = 0. The winding sets the side, as in
            // CreateNormal. (0,2,0), (1,2,0), (1,2,1) give normal (0,-1,0) and D = 2, which is y =
            // 2.
            result = new Plane(normal, -Dot(ref normal, ref p0));
        }

        /// <summary>
        /// Finds the 3D intersection point of up to three specified planes.  If they the intersection does not exist,
        /// or if the planes are parallel, the method returns false.
        /// </summary>
        /// <param name="p0">One of the intersecting planes</param>
        /// <param name="p1">One of the intersecting planes</param>
        /// <param name="p2">One of the intersecting planes</param>
        /// <param name="point">The point to be put the the intersection point if it exists, and
        /// otherwise </param>
        /// <returns>True if the intersection point exists, and false otherwise</returns>
        public static bool IntersectThreePlanes(ref Plane p0, ref Plane p1, ref Plane p2, out Vector3 point)
        {
            Vector3 point0;
            Vector3.Cross(ref p1.Normal, ref p2.Normal, out point0);

            Vector3 point1;
            Vector3.Cross(ref p2.Normal, ref p0.Normal, out point1);

            Vector3 point2;
            Vector3.Cross(ref p0.Normal, ref p1.Normal, out point2);

            float f = Dot(ref p0.Normal, ref point0);
            if (AlmostZero(f) || float.IsInfinity(f))
            {
                // Zero is also returned on failure, so callers must test the return value.
                point = Vector3.Zero;
                return false;
            }

            float fInverse = 1.0f / f;
            point0 *= p0.D;
            point1 *= p1.D;
            point2 *= p2.D;
            point = (point0 + point1 + point2) * -fInverse;
            return true;
        }
        
        /// <summary>
        /// Computes the center point of a box, which is half-way between the min and max bounding coordinates.
        /// </summary>
        /// <param name="box"> The box from which to get the center point</param>
        /// <param name="center"> The vector to be put the center point of the box</param>
        public static void GetBoundingBoxCenter(ref BoundingBox box, out Vector3 center)
        {
            // The midpoint of Min and Max, component by component.
            Vector3.Add(ref box.Min, ref box.Max, out center);
            center.X /= 2.0f;
            center.Y /= 2.0f;
            center.Z /= 2.0f;
        }

        /// <summary>
        /// Computes the dimensions of a box.
        /// </summary>
        /// <param name="box"> The box from which to get the center point </param>
        /// <param name="size"> Vector to be put the size of the box</param>
        public static void GetBoundingBoxSize(ref BoundingBox box, out Vector3 size)
        {
            Vector3.Subtract(ref box.Max, ref box.Min, out size);
        }

        /// <summary>
        /// Transforms a bounding box by a matrix
        /// </summary>
        /// <param name="matrix">Matrix for transformation</param>
        /// <param name="box">Box to be transformed </param>
        /// <param name="result">Object to be put the transformed box</param>
        public static void TransformedBoundingBox(ref Matrix matrix, ref BoundingBox box, out BoundingBox result)
        {
            // A rotation can move any corner to an extreme, so all eight are transformed and the
            // box is refitted. The result stays axis-aligned and can be larger than the rotated
            // box. GetCorners returns a new array, so the in-place transform does not touch box.
            Vector3[] vec = box.GetCorners();
            TransformArray(vec, ref matrix);

            result = BoundingBox.CreateFromPoints(vec);
        }

        /// <summary>
        /// Gets the bounding box of a group of points
        /// </summary>
        /// <remarks>
        /// Should always pass two points.
        /// </remarks>
        /// <param name="points">The points from which to compute the bounding box</param>
        /// <param name="result">Object to be put the bounding box that encompasses the two vectors</param>
        public static void BoundingBoxFromPoints(IEnumerable<Vector3> points, out BoundingBox result)
        {
            // Empty input yields a default box with both corners at the origin instead of calling
            // CreateFromPoints. points is enumerated twice, once to probe and once to build, so it
            // must be re-enumerable.
            if (points.GetEnumerator().MoveNext())
                result = BoundingBox.CreateFromPoints(points);
            else
                result = new BoundingBox();
        }

        /// <summary>
        /// Gets the bounding box of a group of points
        /// </summary>
        /// <remarks>
        /// Should always pass two points.
        /// </remarks>
        /// <param name="points">The points from which to compute the bounding box</param>
        /// <param name="length"> The number of points in the array (should always be 2)</param>
        /// <param name="result">Object to be put the bounding box that encompasses the two vectors</param>
        public static void BoundingBoxFromPoints(Vector3[] points, int length, out BoundingBox result)
        {
            // points[0] is read even when length is 0, so the array needs at least one element.
            // length must not exceed points.Length. Any count works, and one point gives a
            // zero-size box at that point.
            result = new BoundingBox();
            result.Min = points[0];
            result.Max = points[0];

            for (int i = 1; i < length; i++)
            {
                result.Min.X = System.Math.Min(result.Min.X, points[i].X);
                result.Min.Y = System.Math.Min(result.Min.Y, points[i].Y);
                result.Min.Z = System.Math.Min(result.Min.Z, points[i].Z);

                result.Max.X = System.Math.Max(result.Max.X, points[i].X);
                result.Max.Y = System.Math.Max(result.Max.Y, points[i].Y);
                result.Max.Z = System.Math.Max(result.Max.Z, points[i].Z);
            }
        }
        
        /// <summary>
        /// Computes the encompassing bounding box of two intersecting boxes.
        /// </summary>
        /// <param name="boxes">Boxes for which to compute the merged bounding box</param>
        /// <param name="result">Object to be the merged bounding box</param>
        public static void MergedBoundingBoxes(IEnumerable<BoundingBox> boxes, out BoundingBox result)
        {
	        // The first box seeds the result rather than a default box, which would always pull
	        // the origin into the merge. An empty sequence gives a default box at the origin.
	        IEnumerator<BoundingBox> iter = boxes.GetEnumerator();
	        if (iter.MoveNext())
	        {
		        result = iter.Current;
		        for ( ; iter.MoveNext(); )
		        {
			        result = BoundingBox.CreateMerged(result, iter.Current);
		        }
	        }
	        else
	        {
		        result = new BoundingBox();
	        }
        }

        /// <summary>
        /// Computes the encompassing bounding box of two intersecting boxes.
        /// </summary>
        /// <param name="boxes">Array of bounding boxes to merge</param>
        /// <param name="length">The number of boxes to merge</param>
        /// <param name="result">Object to be the merged bounding box</param>
        public static void MergedBoundingBoxes(BoundingBox[] boxes, int length, out BoundingBox result)
        {
            // With length 0 the array is never read. length above boxes.Length throws.
            if (length > 0)
            {
                result = boxes[0];
                for (int i = 1; i < length; i++)
                {
                    result = BoundingBox.CreateMerged(result, boxes[i]);
                }
            }
            else
            {
                result = new BoundingBox();
            }
        }

        /// <summary>
        /// Adds a point to the bounding box, increasing its size if the point does not already lie inside
        /// the box.
        /// </summary>
        /// <param name="box">The box to be added</param>
        /// <param name="point">The point to be added</param>
        public static void MergeBoundingBoxPoint(ref BoundingBox box, ref Vector3 point)
        {
            // box is grown in place. Starting from new BoundingBox() always includes the origin.
            box.Min.X = System.Math.Min(box.Min.X, point.X);
            box.Min.Y = System.Math.Min(box.Min.Y, point.Y);
            box.Min.Z = System.Math.Min(box.Min.Z, point.Z);

            box.Max.X = System.Math.Max(box.Max.X, point.X);
            box.Max.Y = System.Math.Max(box.Max.Y, point.Y);
            box.Max.Z = System.Math.Max(box.Max.Z, point.Z);
        }

        /// <summary>
        /// Determines whether a ray intersects a bounding box.
        /// </summary>
        /// <param name="box">Bounding box</param>
        /// <param name="hitDistance">Distance from the origin to the intersection point</param>
        /// <param name="origin">The origin of the ray</param>
        /// <param name="direction">The direction of the ray</param>
        /// <returns>True if the ray intersects the box, otherwise</returns>
        public static bool IntersectRayWithBoundingBox(BoundingBox box, out float hitDistance, Vector3 origin, Vector3 direction)
        {
            // The six planes have normals pointing into the box, so DistanceToPoint is zero or
            // positive for points inside it. For the box (0,0,0)-(1,1,1), the first plane gives x
            // - 0 and the second gives -x + 1.
            Plane[] planes = new Plane[6];
            planes[0] = new Plane(1, 0, 0, -box.Min.X);
            planes[1] = new Plane(-1, 0, 0, box.Max.X);
            planes[2] = new Plane(0, 1, 0, -box.Min.Y);
            planes[3] = new Plane(0, -1, 0, box.Max.Y);
            planes[4] = new Plane(0, 0, 1, -box.Min.Z);
            planes[5] = new Plane(0, 0, -1, box.Max.Z);

            hitDistance = 0.0f;
            Vector3 hitLocation = origin;
            bool insideBox = false;

            for (int i = 0; i < 6 && !insideBox; i++)
            {
                float directionComponent = Dot(ref planes[i].Normal, ref direction);
                float originComponent = DistanceToPoint(ref planes[i], ref origin);

                // An origin on a face plane starts on the box only if it also lies within the box.
                if (AlmostZero(originComponent) && box.Contains(new BoundingSphere(origin, 0.0f)) != ContainmentType.Disjoint)
                {
                    hitDistance = 0.0f;
                    return true;
                }
                else if (AlmostZero(directionComponent))
                {
                    continue;
                }

                // Solves DistanceToPoint(origin + t * direction) = 0 for t. Direction need not be
                // unit length: hitDistance counts lengths of direction, not world units. For the
                // box (0,0,0)-(1,1,1), origin (-2, 0.5, 0.5) and direction (1,0,0) give 2 on the
                // x-min face; with direction (2,0,0) they give 1.
                hitDistance = -1.0f * originComponent / directionComponent;

                // A negative t means the face plane lies behind the origin along the ray.
                if (hitDistance < 0.0f)
                {
                    continue;
                }

                hitLocation = hitDistance * direction + origin;
                insideBox = true;

                // A hit on a face plane counts only if the hit point is also on the inner side of
                // the other five planes. The first face in array order that passes this test ends
                // the outer loop.
                for (int j = 0; j < 6 && insideBox; j++)
                {
                    if (j == i) { continue; }
                    float distance = DistanceToPoint(ref planes[j], ref hitLocation);
                    // The 0.00015 slack lets hits that land exactly on an edge or corner pass
                    // despite float rounding.
                    insideBox = distance + 0.00015f >= 0.0f;
                }
            }
            return insideBox;
        }

        /// <summary>
        /// This method determines whether, given a bounding box anchored at
        /// position with a scaling center, orientation, and scale
        /// determined by transform, moving along translation, a sphere defined by
        /// a center and and a radius ever intersects the same bounding box.  This method
        /// requires another method to determine whether or not such a sphere "pierces" a plane, since
        /// the method takes a signed distance.
        /// </summary>
        /// <param name="plane">The plane in question</param>
        /// <param name="sphereCenter">The center of the sphere</param>
        /// <param name="sphereRadius">The radius of the sphere</param>
        /// <param name="sweepDirection">A vector defining the direction along which the sphere travels </param>
        /// <param name="t0">The beginning of the sweep interval of times corresponding to points along translate where
        /// intersection occurs </param>
        /// <param name="t1">The end of the sweep interval of times corresponding to points along translate where
        /// intersection occurs </param>
        /// <returns>True if the sphere intersects the plane, else false</returns>
        public static bool SweptSpherePlaneIntersect(ref Plane plane, ref Vector3 sphereCenter, float sphereRadius, ref Vector3 sweepDirection, out float t0, out float t1)
        {
            // A positive distance means the center is on the side the normal points to. The
            // distance matches sphereRadius in units only when plane.Normal has unit length.
            float distance = DistanceToPoint(ref plane, ref sphereCenter);
            float normalDotVelocity = Dot(ref plane.Normal, ref sweepDirection);

            // would need 32 bits to store 100,000, so we take sufficiently large numbers to be
            // effectively infinity
            if (System.Math.Abs(normalDotVelocity) < 0.0001f)
            {
                // Moving parallel to the plane, the distance never changes. A center no more than
                // the radius in front, including any point behind the plane, touches for the whole
                // sweep.
                if (distance <= sphereRadius)
                {
                    t0 = 0.0f;
                    t1 = 1e32f;
                    return true;
                }
                else
                {
                    t0 = 0.0f;
                    t1 = 0.0f;
                    return false;
                }
            }
            else
            {
                // Along the sweep, the signed distance is distance + t * normalDotVelocity. These
                // are the two times it equals +radius and -radius, so t is measured in whole
                // sweepDirection lengths. Plane y = 0, center (0,5,0), radius 1 and sweep (0,-2,0)
                // give distance 5 and normalDotVelocity -2. That makes tempt0 = (1 - 5) / -2 = 2
                // and tempt1 = (-1 - 5) / -2 = 3, where the center is at y = 1 and y = -1.
                float tempt0 = (sphereRadius - distance) / normalDotVelocity;
                float tempt1 = (-sphereRadius - distance) / normalDotVelocity;
                // The two roots are ordered by value because a negative normalDotVelocity swaps
                // which one is earlier. Either may be negative, and this branch always returns
                // true, so callers clip [t0, t1] to the times they care about.
                t0 = System.Math.Min(tempt0, tempt1);
                t1 = System.Math.Max(tempt0, tempt1);
                return true;
            }
        }
        #endregion
    }
}
