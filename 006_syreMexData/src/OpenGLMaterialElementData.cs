/*
 * Keeps the Anchor, Point, Size and Radian key-frame tracks of an OpenGL material element and
 * converts them explicitly to the same class in each namespace from Version2 to Version10. Each
 * operator creates an empty target and copies the four array references, so both objects point at
 * the same arrays and no KeyFrame is cloned. A null source throws NullReferenceException when its
 * first field is read.
 */
using System;

using syreMex.Plugin.Utils;

namespace syreMex.Data
{
	[Serializable()]
	public class OpenGLMaterialElementData
    {
		/// <summary>
		/// Any track may be null; the conversions pass null through unchanged.
		/// </summary>
		public KeyFrame[] Anchor;
        public KeyFrame[] Point;
        public KeyFrame[] Size;
        public KeyFrame[] Radian;

		/// <summary>
		/// Same field order as the GDI element's operators: Anchor, Point, Size, Radian, each a
		/// direct reference copy.
		/// </summary>
		public static explicit operator Version2.OpenGLMaterialElementData(OpenGLMaterialElementData data)
		{
			Version2.OpenGLMaterialElementData temp = new Version2.OpenGLMaterialElementData();
			temp.Anchor = data.Anchor;
			temp.Point = data.Point;
			temp.Size = data.Size;
			temp.Radian = data.Radian;
			return temp;
		}
		/// <summary>
		/// Repeats the Version2 body for Version3; the operators down to Version10 are identical
		/// apart from the target type, so a new track needs a line in every one of them.
		/// </summary>
		public static explicit operator Version3.OpenGLMaterialElementData(OpenGLMaterialElementData data)
		{
			Version3.OpenGLMaterialElementData temp = new Version3.OpenGLMaterialElementData();
			temp.Anchor = data.Anchor;
			temp.Point = data.Point;
			temp.Size = data.Size;
			temp.Radian = data.Radian;
			return temp;
		}
		public static explicit operator Version4.OpenGLMaterialElementData(OpenGLMaterialElementData data)
		{
			Version4.OpenGLMaterialElementData temp = new Version4.OpenGLMaterialElementData();
			temp.Anchor = data.Anchor;
			temp.Point = data.Point;
			temp.Size = data.Size;
			temp.Radian = data.Radian;
			return temp;
		}
		public static explicit operator Version5.OpenGLMaterialElementData(OpenGLMaterialElementData data)
		{
			Version5.OpenGLMaterialElementData temp = new Version5.OpenGLMaterialElementData();
			temp.Anchor = data.Anchor;
			temp.Point = data.Point;
			temp.Size = data.Size;
			temp.Radian = data.Radian;
			return temp;
		}
		public static explicit operator Version6.OpenGLMaterialElementData(OpenGLMaterialElementData data)
		{
			Version6.OpenGLMaterialElementData temp = new Version6.OpenGLMaterialElementData();
			temp.Anchor = data.Anchor;
			temp.Point = data.Point;
			temp.Size = data.Size;
			temp.Radian = data.Radian;
			return temp;
		}
		public static explicit operator Version7.OpenGLMaterialElementData(OpenGLMaterialElementData data)
		{
			Version7.OpenGLMaterialElementData temp = new Version7.OpenGLMaterialElementData();
			temp.Anchor = data.Anchor;
			temp.Point = data.Point;
			temp.Size = data.Size;
			temp.Radian = data.Radian;
			return temp;
		}
		public static explicit operator Version8.OpenGLMaterialElementData(OpenGLMaterialElementData data)
		{
			Version8.OpenGLMaterialElementData temp = new Version8.OpenGLMaterialElementData();
			temp.Anchor = data.Anchor;
			temp.Point = data.Point;
			temp.Size = data.Size;
			temp.Radian = data.Radian;
			return temp;
		}
		public static explicit operator Version9.OpenGLMaterialElementData(OpenGLMaterialElementData data)
		{
			Version9.OpenGLMaterialElementData temp = new Version9.OpenGLMaterialElementData();
			temp.Anchor = data.Anchor;
			temp.Point = data.Point;
			temp.Size = data.Size;
			temp.Radian = data.Radian;
			return temp;
		}
		/// <summary>
		/// Last conversion; the returned object shares all four arrays with data.
		/// </summary>
		public static explicit operator Version10.OpenGLMaterialElementData(OpenGLMaterialElementData data)
		{
			Version10.OpenGLMaterialElementData temp = new Version10.OpenGLMaterialElementData();
			temp.Anchor = data.Anchor;
			temp.Point = data.Point;
			temp.Size = data.Size;
			temp.Radian = data.Radian;
			return temp;
		}
    }
}
