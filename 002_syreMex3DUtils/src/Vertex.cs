/*
 * Defines two value types. Vertex is a mutable point with in-place Add and Subtract.
 * VertexRotation holds three total angles in degrees, which are fixed once it is constructed.
 */
using System;

namespace syreMex._3DUtils
{
    /// <summary>
    /// 3次元の点 (またはベクトル)。色 (R,G,B のパーセント) としても使われます。
    /// </summary>
    [Serializable]
    public struct Vertex
    {
        public double X;
        public double Y;
        public double Z;

        public Vertex(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// v を加えます (このインスタンスを変更します)
        /// </summary>
        public void Add(Vertex v)
        {
            // Because Vertex is a struct, calling Add on a copy, such as one returned by a
            // property, changes only that copy.
            X += v.X;
            Y += v.Y;
            Z += v.Z;
        }

        /// <summary>
        /// v を引きます (このインスタンスを変更します)
        /// </summary>
        public void Subtract(Vertex v)
        {
            X -= v.X;
            Y -= v.Y;
            Z -= v.Z;
        }
    }

    /// <summary>
    /// X軸・Y軸・Z軸まわりの回転角 (度)。回転数を含んだ合計の角度です。
    /// </summary>
    [Serializable]
    public struct VertexRotation
    {
        /// <summary>
        /// The fields are private and have getters only, so the only way to get a different
        /// rotation is to build a new one.
        /// </summary>
        double x, y, z;

        public VertexRotation(double xAngle, double yAngle, double zAngle)
        {
            x = xAngle;
            y = yAngle;
            z = zAngle;
        }

        public double XAngle
        {
            get { return x; }
        }

        public double YAngle
        {
            get { return y; }
        }

        public double ZAngle
        {
            get { return z; }
        }
    }
}
