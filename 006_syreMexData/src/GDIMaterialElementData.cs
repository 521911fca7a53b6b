/*
 * Four key-frame tracks for a GDI material element, Point, Size, Radian and Anchor, with explicit
 * conversions into the same class of each namespace from Version2 to Version10. Every operator
 * builds an empty target and assigns the four arrays by reference, so the result and the source
 * share the same key-frame arrays and no KeyFrame is duplicated. Unlike the Ex2D element, there
 * are no Blend or Interpolation tracks here.
 */
using System;

using syreMex.Plugin.Utils;

namespace syreMex.Data
{
	[Serializable()]
	public class GDIMaterialElementData
	{
		/// <summary>
		/// Null is allowed here; the conversions copy it across unchanged.
		/// </summary>
		public KeyFrame[] Point;
		public KeyFrame[] Size;
		public KeyFrame[] Radian;
		public KeyFrame[] Anchor;
		/// <summary>
		/// Assigns Anchor first, then Point, Size and Radian; the order has no effect, since each
		/// step is a plain field copy. A null data throws NullReferenceException on the Anchor
		/// read.
		/// </summary>
		public static explicit operator Version2.GDIMaterialElementData(GDIMaterialElementData data)
		{
			Version2.GDIMaterialElementData temp = new Version2.GDIMaterialElementData();
			temp.Anchor = data.Anchor;
			temp.Point = data.Point;
			temp.Size = data.Size;
			temp.Radian = data.Radian;
			return temp;
		}
		/// <summary>
		/// Same body for Version3; the following operators repeat it up to Version10, so adding a
		/// track means adding a line to each of them.
		/// </summary>
		public static explicit operator Version3.GDIMaterialElementData(GDIMaterialElementData data)
		{
			Version3.GDIMaterialElementData temp = new Version3.GDIMaterialElementData();
			temp.Anchor = data.Anchor;
			temp.Point = data.Point;
			temp.Size = data.Size;
			temp.Radian = data.Radian;
			return temp;
		}
		public static explicit operator Version4.GDIMaterialElementData(GDIMaterialElementData data)
		{
			Version4.GDIMaterialElementData temp = new Version4.GDIMaterialElementData();
			temp.Anchor = data.Anchor;
			temp.Point = data.Point;
			temp.Size = data.Size;
			temp.Radian = data.Radian;
			return temp;
		}
		public static explicit operator Version5.GDIMaterialElementData(GDIMaterialElementData data)
		{
			Version5.GDIMaterialElementData temp = new Version5.GDIMaterialElementData();
			temp.Anchor = data.Anchor;
			temp.Point = data.Point;
			temp.Size = data.Size;
			temp.Radian = data.Radian;
			return temp;
		}
		public static explicit operator Version6.GDIMaterialElementData(GDIMaterialElementData data)
		{
			Version6.GDIMaterialElementData temp = new Version6.GDIMaterialElementData();
			temp.Anchor = data.Anchor;
			temp.Point = data.Point;
			temp.Size = data.Size;
			temp.Radian = data.Radian;
			return temp;
		}
		public static explicit operator Version7.GDIMaterialElementData(GDIMaterialElementData data)
		{
			Version7.GDIMaterialElementData temp = new Version7.GDIMaterialElementData();
			temp.Anchor = data.Anchor;
			temp.Point = data.Point;
			temp.Size = data.Size;
			temp.Radian = data.Radian;
			return temp;
		}
		public static explicit operator Version8.GDIMaterialElementData(GDIMaterialElementData data)
		{
			Version8.GDIMaterialElementData temp = new Version8.GDIMaterialElementData();
			temp.Anchor = data.Anchor;
			temp.Point = data.Point;
			temp.Size = data.Size;
			temp.Radian = data.Radian;
			return temp;
		}
		public static explicit operator Version9.GDIMaterialElementData(GDIMaterialElementData data)
		{
			Version9.GDIMaterialElementData temp = new Version9.GDIMaterialElementData();
			temp.Anchor = data.Anchor;
			temp.Point = data.Point;
			temp.Size = data.Size;
			temp.Radian = data.Radian;
			return temp;
		}
		public static explicit operator Version10.GDIMaterialElementData(GDIMaterialElementData data)
		{
			Version10.GDIMaterialElementData temp = new Version10.GDIMaterialElementData();
			temp.Anchor = data.Anchor;
			temp.Point = data.Point;
			temp.Size = data.Size;
			temp.Radian = data.Radian;
			return temp;
		}
	}
}
