/*
 * Holds a 2D affine transform as the six variable entries of a row-vector 3x3 matrix, and updates
 * it in place. Rotate, Translate and Multiply all go through Append, which post-multiplies, so a
 * point passes through the transforms of earlier calls first. Invert replaces the transform with
 * its inverse, and GetPoint maps a coordinate through the current matrix.
 */
using System;
using System.Drawing;

namespace syreMex._2DUtils
{
	/// <summary>
	/// 2次元のアフィン変換を同次座標の3x3行列で表すクラスです。
	/// 変換は呼び出した順に後ろへ追加されます(先に呼んだ変換が先に適用されます)。
	/// </summary>
	public class Matrix3D
	{
		// | m11 m12 0 |
		// | m21 m22 0 |
		// | dx  dy  1 |
		float m11 = 1, m12, m21, m22 = 1, dx, dy;
		
		/// <summary>
		/// この変換の後に変換を追加します。
		/// </summary>
		void Append(float a11, float a12, float a21, float a22, float adx, float ady)
		{
			float n11 = m11 * a11 + m12 * a21;
			float n12 = m11 * a12 + m12 * a22;
			float n21 = m21 * a11 + m22 * a21;
			float n22 = m21 * a12 + m22 * a22;
			// The old translation row is passed through the new linear part and then offset. ndx
			// goes in a temporary because the old dx is still needed to compute dy.
			float ndx = dx * a11 + dy * a21 + adx;
			dy = dx * a12 + dy * a22 + ady;
			dx = ndx;
			m11 = n11; m12 = n12; m21 = n21; m22 = n22;
		}
		
		/// <summary>
		/// 回転を追加します。
		/// </summary>
		/// <param name="angle">角度(度)</param>
		public void Rotate(float angle)
		{
			double rad = angle * Math.PI / 180;
			float cos = (float)Math.Cos(rad);
			float sin = (float)Math.Sin(rad);
			Append(cos, sin, -sin, cos, 0, 0);
		}
		
		/// <summary>
		/// 平行移動を追加します。
		/// </summary>
		public void Translate(float x, float y)
		{
			Append(1, 0, 0, 1, x, y);
		}
		
		/// <summary>
		/// 指定した行列の変換を追加します。
		/// </summary>
		public void Multiply(Matrix3D m)
		{
			Append(m.m11, m.m12, m.m21, m.m22, m.dx, m.dy);
		}
		
		/// <summary>
		/// 逆変換にします。
		/// </summary>
		public void Invert()
		{
			float det = m11 * m22 - m12 * m21;
			float n11 = m22 / det, n12 = -m12 / det, n21 = -m21 / det, n22 = m11 / det;
			// The inverse's translation is the old offset, negated and mapped through the inverted
			// 2x2 part.
			float ndx = -(dx * n11 + dy * n21);
			dy = -(dx * n12 + dy * n22);
			dx = ndx;
			m11 = n11; m12 = n12; m21 = n21; m22 = n22;
		}
		
		public Matrix3D Clone()
		{
			// MemberwiseClone copies all six float fields, which are value types, so the clone
			// changes independently of this matrix.
			return (Matrix3D)MemberwiseClone();
		}
		
		/// <summary>
		/// 座標を変換します。
		/// </summary>
		public PointF GetPoint(float x, float y)
		{
			return new PointF(x * m11 + y * m21 + dx, x * m12 + y * m22 + dy);
		}
	}
}
