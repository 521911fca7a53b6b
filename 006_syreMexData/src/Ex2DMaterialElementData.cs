/*
 * Holds six key-frame tracks for an Ex2D material element and converts it explicitly into the
 * matching class of every namespace from Version2 to Version10. Each operator creates an empty
 * target with its parameterless constructor and assigns the six arrays field by field. No key
 * frames are copied: the source and the result refer to the same array objects, so replacing an
 * element of one array is seen through the other. A null source throws NullReferenceException at
 * the first field read, since nothing checks for it.
 */
using System;

using syreMex.Plugin.Utils;


namespace syreMex.Data
{
	[Serializable()]
	public class Ex2DMaterialElementData
	{
		/// <summary>
		/// Any track may be null; every conversion passes a null array on as null.
		/// </summary>
		public KeyFrame[] Blend;
		public KeyFrame[] Point;
		public KeyFrame[] Size;
		public KeyFrame[] Radian;
		public KeyFrame[] Anchor;
		public KeyFrame[] Interpolation;
#region explicit
		/// <summary>
		/// Sets Blend, Point, Size, Radian, Anchor and Interpolation in that order; any other field
		/// the target class has keeps its default value.
		/// </summary>
		public static explicit operator Version2.Ex2DMaterialElementData(Ex2DMaterialElementData data)
		{
			Version2.Ex2DMaterialElementData temp = new Version2.Ex2DMaterialElementData();
			temp.Blend = data.Blend;
			temp.Point = data.Point;
			temp.Size = data.Size;
			temp.Radian = data.Radian;
			temp.Anchor = data.Anchor;
			temp.Interpolation = data.Interpolation;
			return temp;
		}
		/// <summary>
		/// Identical field assignment for Version3; the later operators repeat it for Version4
		/// through Version10, so a new track needs a matching line in each of them.
		/// </summary>
		public static explicit operator Version3.Ex2DMaterialElementData(Ex2DMaterialElementData data)
		{
			Version3.Ex2DMaterialElementData temp = new Version3.Ex2DMaterialElementData();
			temp.Blend = data.Blend;
			temp.Point = data.Point;
			temp.Size = data.Size;
			temp.Radian = data.Radian;
			temp.Anchor = data.Anchor;
			temp.Interpolation = data.Interpolation;
			return temp;
		}
		public static explicit operator Version4.Ex2DMaterialElementData(Ex2DMaterialElementData data)
		{
			Version4.Ex2DMaterialElementData temp = new Version4.Ex2DMaterialElementData();
			temp.Blend = data.Blend;
			temp.Point = data.Point;
			temp.Size = data.Size;
			temp.Radian = data.Radian;
			temp.Anchor = data.Anchor;
			temp.Interpolation = data.Interpolation;
			return temp;
		}
		public static explicit operator Version5.Ex2DMaterialElementData(Ex2DMaterialElementData data)
		{
			Version5.Ex2DMaterialElementData temp = new Version5.Ex2DMaterialElementData();
			temp.Blend = data.Blend;
			temp.Point = data.Point;
			temp.Size = data.Size;
			temp.Radian = data.Radian;
			temp.Anchor = data.Anchor;
			temp.Interpolation = data.Interpolation;
			return temp;
		}
		public static explicit operator Version6.Ex2DMaterialElementData(Ex2DMaterialElementData data)
		{
			Version6.Ex2DMaterialElementData temp = new Version6.Ex2DMaterialElementData();
			temp.Blend = data.Blend;
			temp.Point = data.Point;
			temp.Size = data.Size;
			temp.Radian = data.Radian;
			temp.Anchor = data.Anchor;
			temp.Interpolation = data.Interpolation;
			return temp;
		}
		public static explicit operator Version7.Ex2DMaterialElementData(Ex2DMaterialElementData data)
		{
			Version7.Ex2DMaterialElementData temp = new Version7.Ex2DMaterialElementData();
			temp.Blend = data.Blend;
			temp.Point = data.Point;
			temp.Size = data.Size;
			temp.Radian = data.Radian;
			temp.Anchor = data.Anchor;
			temp.Interpolation = data.Interpolation;
			return temp;
		}
		public static explicit operator Version8.Ex2DMaterialElementData(Ex2DMaterialElementData data)
		{
			Version8.Ex2DMaterialElementData temp = new Version8.Ex2DMaterialElementData();
			temp.Blend = data.Blend;
			temp.Point = data.Point;
			temp.Size = data.Size;
			temp.Radian = data.Radian;
			temp.Anchor = data.Anchor;
			temp.Interpolation = data.Interpolation;
			return temp;
		}
		public static explicit operator Version9.Ex2DMaterialElementData(Ex2DMaterialElementData data)
		{
			Version9.Ex2DMaterialElementData temp = new Version9.Ex2DMaterialElementData();
			temp.Blend = data.Blend;
			temp.Point = data.Point;
			temp.Size = data.Size;
			temp.Radian = data.Radian;
			temp.Anchor = data.Anchor;
			temp.Interpolation = data.Interpolation;
			return temp;
		}
		/// <summary>
		/// This last target still receives the arrays by reference rather than cloned arrays.
		/// </summary>
		public static explicit operator Version10.Ex2DMaterialElementData(Ex2DMaterialElementData data)
		{
			Version10.Ex2DMaterialElementData temp = new Version10.Ex2DMaterialElementData();
			temp.Blend = data.Blend;
			temp.Point = data.Point;
			temp.Size = data.Size;
			temp.Radian = data.Radian;
			temp.Anchor = data.Anchor;
			temp.Interpolation = data.Interpolation;
			return temp;
		}
#endregion
	}
}
