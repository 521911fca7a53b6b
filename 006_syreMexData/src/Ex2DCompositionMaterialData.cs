/*
 * Ex2D material data that adds an Ex2D key-frame set and audio data to the common MaterialData
 * fields, with explicit conversions into the same-named class of each namespace from Version2 to
 * Version10. Each conversion first builds the target from the base-type view of the instance, then
 * converts the two element objects through their own explicit operators and attaches them to the
 * result. The Ex2D element object is rebuilt during conversion, but the key-frame arrays inside it
 * stay shared with this instance.
 */
using System;

namespace syreMex.Data
{
	[Serializable()]
	public class Ex2DCompositionMaterialData : MaterialData
	{
		/// <summary>
		/// Must be non-null before any conversion, because Ex2DMaterialElementData's operators read
		/// its fields without a check.
		/// </summary>
		public Ex2DMaterialElementData Ex2DData;
		public AudioMaterialElementData AudioData;

		/// <summary>
		/// Copies only Parent, EnableExpression and Expression from data, so Ex2DData and AudioData
		/// start as null and have to be assigned afterwards; a null data throws on the first read.
		/// </summary>
		public Ex2DCompositionMaterialData(MaterialData data)
		{
			this.Parent = data.Parent;
			this.EnableExpression = data.EnableExpression;
			this.Expression = data.Expression;
		}

#region explicit
		/// <summary>
		/// Casting to MaterialData first makes the conversion declared for MaterialData to
		/// Version2.MaterialData the one that supplies the base fields; the element fields are then
		/// converted one by one onto the new object.
		/// </summary>
		public static explicit operator Version2.Ex2DCompositionMaterialData(Ex2DCompositionMaterialData data)
		{
			Version2.Ex2DCompositionMaterialData temp = new Version2.Ex2DCompositionMaterialData((Version2.MaterialData)(MaterialData)data);
			temp.Ex2DData = (Version2.Ex2DMaterialElementData)data.Ex2DData;
			temp.AudioData = (Version2.AudioMaterialElementData)data.AudioData;
			return temp;
		}

		/// <summary>
		/// Same steps as the Version2 conversion, targeting Version3; the operators below, up to
		/// Version10, differ only in the namespace of the types they build.
		/// </summary>
		public static explicit operator Version3.Ex2DCompositionMaterialData(Ex2DCompositionMaterialData data)
		{
			Version3.Ex2DCompositionMaterialData temp = new Version3.Ex2DCompositionMaterialData((Version3.MaterialData)(MaterialData)data);
			temp.Ex2DData = (Version3.Ex2DMaterialElementData)data.Ex2DData;
			temp.AudioData = (Version3.AudioMaterialElementData)data.AudioData;
			return temp;
		}
		public static explicit operator Version4.Ex2DCompositionMaterialData(Ex2DCompositionMaterialData data)
		{
			Version4.Ex2DCompositionMaterialData temp = new Version4.Ex2DCompositionMaterialData((Version4.MaterialData)(MaterialData)data);
			temp.Ex2DData = (Version4.Ex2DMaterialElementData)data.Ex2DData;
			temp.AudioData = (Version4.AudioMaterialElementData)data.AudioData;
			return temp;
		}
		public static explicit operator Version5.Ex2DCompositionMaterialData(Ex2DCompositionMaterialData data)
		{
			Version5.Ex2DCompositionMaterialData temp = new Version5.Ex2DCompositionMaterialData((Version5.MaterialData)(MaterialData)data);
			temp.Ex2DData = (Version5.Ex2DMaterialElementData)data.Ex2DData;
			temp.AudioData = (Version5.AudioMaterialElementData)data.AudioData;
			return temp;
		}
		public static explicit operator Version6.Ex2DCompositionMaterialData(Ex2DCompositionMaterialData data)
		{
			Version6.Ex2DCompositionMaterialData temp = new Version6.Ex2DCompositionMaterialData((Version6.MaterialData)(MaterialData)data);
			temp.Ex2DData = (Version6.Ex2DMaterialElementData)data.Ex2DData;
			temp.AudioData = (Version6.AudioMaterialElementData)data.AudioData;
			return temp;
		}
		public static explicit operator Version7.Ex2DCompositionMaterialData(Ex2DCompositionMaterialData data)
		{
			Version7.Ex2DCompositionMaterialData temp = new Version7.Ex2DCompositionMaterialData((Version7.MaterialData)(MaterialData)data);
			temp.Ex2DData = (Version7.Ex2DMaterialElementData)data.Ex2DData;
			temp.AudioData = (Version7.AudioMaterialElementData)data.AudioData;
			return temp;
		}
		public static explicit operator Version8.Ex2DCompositionMaterialData(Ex2DCompositionMaterialData data)
		{
			Version8.Ex2DCompositionMaterialData temp = new Version8.Ex2DCompositionMaterialData((Version8.MaterialData)(MaterialData)data);
			temp.Ex2DData = (Version8.Ex2DMaterialElementData)data.Ex2DData;
			temp.AudioData = (Version8.AudioMaterialElementData)data.AudioData;
			return temp;
		}
		public static explicit operator Version9.Ex2DCompositionMaterialData(Ex2DCompositionMaterialData data)
		{
			Version9.Ex2DCompositionMaterialData temp = new Version9.Ex2DCompositionMaterialData((Version9.MaterialData)(MaterialData)data);
			temp.Ex2DData = (Version9.Ex2DMaterialElementData)data.Ex2DData;
			temp.AudioData = (Version9.AudioMaterialElementData)data.AudioData;
			return temp;
		}
		public static explicit operator Version10.Ex2DCompositionMaterialData(Ex2DCompositionMaterialData data)
		{
			Version10.Ex2DCompositionMaterialData temp = new Version10.Ex2DCompositionMaterialData((Version10.MaterialData)(MaterialData)data);
			temp.Ex2DData = (Version10.Ex2DMaterialElementData)data.Ex2DData;
			temp.AudioData = (Version10.AudioMaterialElementData)data.AudioData;
			// Each call returns a new target, so assigning to its Ex2DData afterwards does not
			// change this instance's Ex2DData.
			return temp;
		}
#endregion
	}
}
