/*
 * GDI material data that adds a GDI key-frame set and audio data to the common MaterialData
 * fields, with explicit conversions to GDICompositionMaterialData in each namespace from Version2
 * to Version10. Each conversion builds the target from the base-type view of the instance, then
 * converts GDIData and AudioData through their own explicit operators. The GDI element object is
 * rebuilt, but its key-frame arrays stay shared between the source and the target.
 */
using System;

namespace syreMex.Data
{
	[Serializable()]
	public class GDICompositionMaterialData : MaterialData
	{
		/// <summary>
		/// Must be non-null before conversion, since GDIMaterialElementData's operators read its
		/// fields directly.
		/// </summary>
		public GDIMaterialElementData GDIData;
		public AudioMaterialElementData AudioData;

		/// <summary>
		/// Takes over Parent, EnableExpression and Expression from data; GDIData and AudioData stay
		/// null until assigned, and a null data throws on the first read.
		/// </summary>
		public GDICompositionMaterialData(MaterialData data)
		{
			this.Parent = data.Parent;
			this.EnableExpression = data.EnableExpression;
			this.Expression = data.Expression;
		}

		/// <summary>
		/// Casting to MaterialData first lets the conversion declared for MaterialData to
		/// Version2.MaterialData supply the base fields before the element data is attached.
		/// </summary>
		public static explicit operator Version2.GDICompositionMaterialData(GDICompositionMaterialData data)
		{
			Version2.GDICompositionMaterialData temp = new Version2.GDICompositionMaterialData((Version2.MaterialData)(MaterialData)data);
			temp.GDIData = (Version2.GDIMaterialElementData)data.GDIData;
			temp.AudioData = (Version2.AudioMaterialElementData)data.AudioData;
			return temp;
		}

		/// <summary>
		/// Same three steps for Version3; the operators that follow repeat them for Version4 to
		/// Version10, changing only the target namespace.
		/// </summary>
		public static explicit operator Version3.GDICompositionMaterialData(GDICompositionMaterialData data)
		{
			Version3.GDICompositionMaterialData temp = new Version3.GDICompositionMaterialData((Version3.MaterialData)(MaterialData)data);
			temp.GDIData = (Version3.GDIMaterialElementData)data.GDIData;
			temp.AudioData = (Version3.AudioMaterialElementData)data.AudioData;
			return temp;
		}
		public static explicit operator Version4.GDICompositionMaterialData(GDICompositionMaterialData data)
		{
			Version4.GDICompositionMaterialData temp = new Version4.GDICompositionMaterialData((Version4.MaterialData)(MaterialData)data);
			temp.GDIData = (Version4.GDIMaterialElementData)data.GDIData;
			temp.AudioData = (Version4.AudioMaterialElementData)data.AudioData;
			return temp;
		}
		public static explicit operator Version5.GDICompositionMaterialData(GDICompositionMaterialData data)
		{
			Version5.GDICompositionMaterialData temp = new Version5.GDICompositionMaterialData((Version5.MaterialData)(MaterialData)data);
			temp.GDIData = (Version5.GDIMaterialElementData)data.GDIData;
			temp.AudioData = (Version5.AudioMaterialElementData)data.AudioData;
			return temp;
		}
		public static explicit operator Version6.GDICompositionMaterialData(GDICompositionMaterialData data)
		{
			Version6.GDICompositionMaterialData temp = new Version6.GDICompositionMaterialData((Version6.MaterialData)(MaterialData)data);
			temp.GDIData = (Version6.GDIMaterialElementData)data.GDIData;
			temp.AudioData = (Version6.AudioMaterialElementData)data.AudioData;
			return temp;
		}
		public static explicit operator Version7.GDICompositionMaterialData(GDICompositionMaterialData data)
		{
			Version7.GDICompositionMaterialData temp = new Version7.GDICompositionMaterialData((Version7.MaterialData)(MaterialData)data);
			temp.GDIData = (Version7.GDIMaterialElementData)data.GDIData;
			temp.AudioData = (Version7.AudioMaterialElementData)data.AudioData;
			return temp;
		}
		public static explicit operator Version8.GDICompositionMaterialData(GDICompositionMaterialData data)
		{
			Version8.GDICompositionMaterialData temp = new Version8.GDICompositionMaterialData((Version8.MaterialData)(MaterialData)data);
			temp.GDIData = (Version8.GDIMaterialElementData)data.GDIData;
			temp.AudioData = (Version8.AudioMaterialElementData)data.AudioData;
			return temp;
		}
		public static explicit operator Version9.GDICompositionMaterialData(GDICompositionMaterialData data)
		{
			Version9.GDICompositionMaterialData temp = new Version9.GDICompositionMaterialData((Version9.MaterialData)(MaterialData)data);
			temp.GDIData = (Version9.GDIMaterialElementData)data.GDIData;
			temp.AudioData = (Version9.AudioMaterialElementData)data.AudioData;
			return temp;
		}
		/// <summary>
		/// Each call returns a new target object, so assigning to its GDIData does not replace this
		/// instance's GDIData.
		/// </summary>
		public static explicit operator Version10.GDICompositionMaterialData(GDICompositionMaterialData data)
		{
			Version10.GDICompositionMaterialData temp = new Version10.GDICompositionMaterialData((Version10.MaterialData)(MaterialData)data);
			temp.GDIData = (Version10.GDIMaterialElementData)data.GDIData;
			temp.AudioData = (Version10.AudioMaterialElementData)data.AudioData;
			return temp;
		}
	}
}
