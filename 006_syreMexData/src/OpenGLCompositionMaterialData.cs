/*
 * OpenGL material data that adds an OpenGL key-frame set and audio data to the common MaterialData
 * fields, and converts explicitly to OpenGLCompositionMaterialData in each namespace from Version2
 * to Version10. Each operator builds the target from the base-type part of this instance, converts
 * OpenGLData and AudioData through their own operators, and returns the new object. Only the
 * OpenGL element object is rebuilt; the key-frame arrays it holds are shared, so a later change to
 * one array element is seen by both copies.
 */
using System;

namespace syreMex.Data
{
	[Serializable()]
	public class OpenGLCompositionMaterialData : MaterialData
    {
		/// <summary>
		/// Must be set before converting, because OpenGLMaterialElementData's operators read its
		/// fields and throw on null.
		/// </summary>
		public OpenGLMaterialElementData OpenGLData;
		public AudioMaterialElementData AudioData;

		/// <summary>
		/// Copies the three base fields Parent, EnableExpression and Expression from data;
		/// OpenGLData and AudioData keep their null defaults until the caller sets them.
		/// </summary>
		public OpenGLCompositionMaterialData(MaterialData data)
		{
			this.Parent = data.Parent;
			this.EnableExpression = data.EnableExpression;
			this.Expression = data.Expression;
		}

		/// <summary>
		/// The double cast views data as MaterialData, so that the MaterialData conversion into
		/// Version2.MaterialData builds the base part; the element fields are converted and
		/// attached after it.
		/// </summary>
		public static explicit operator Version2.OpenGLCompositionMaterialData(OpenGLCompositionMaterialData data)
		{
			Version2.OpenGLCompositionMaterialData temp = new Version2.OpenGLCompositionMaterialData((Version2.MaterialData)(MaterialData)data);
			temp.OpenGLData = (Version2.OpenGLMaterialElementData)data.OpenGLData;
			temp.AudioData = (Version2.AudioMaterialElementData)data.AudioData;
			return temp;
		}

		/// <summary>
		/// Version3 variant of the same steps; Version4 to Version10 below repeat it with only the
		/// namespace changed.
		/// </summary>
		public static explicit operator Version3.OpenGLCompositionMaterialData(OpenGLCompositionMaterialData data)
		{
			Version3.OpenGLCompositionMaterialData temp = new Version3.OpenGLCompositionMaterialData((Version3.MaterialData)(MaterialData)data);
			temp.OpenGLData = (Version3.OpenGLMaterialElementData)data.OpenGLData;
			temp.AudioData = (Version3.AudioMaterialElementData)data.AudioData;
			return temp;
		}
		public static explicit operator Version4.OpenGLCompositionMaterialData(OpenGLCompositionMaterialData data)
		{
			Version4.OpenGLCompositionMaterialData temp = new Version4.OpenGLCompositionMaterialData((Version4.MaterialData)(MaterialData)data);
			temp.OpenGLData = (Version4.OpenGLMaterialElementData)data.OpenGLData;
			temp.AudioData = (Version4.AudioMaterialElementData)data.AudioData;
			return temp;
		}
		public static explicit operator Version5.OpenGLCompositionMaterialData(OpenGLCompositionMaterialData data)
		{
			Version5.OpenGLCompositionMaterialData temp = new Version5.OpenGLCompositionMaterialData((Version5.MaterialData)(MaterialData)data);
			temp.OpenGLData = (Version5.OpenGLMaterialElementData)data.OpenGLData;
			temp.AudioData = (Version5.AudioMaterialElementData)data.AudioData;
			return temp;
		}
		public static explicit operator Version6.OpenGLCompositionMaterialData(OpenGLCompositionMaterialData data)
		{
			Version6.OpenGLCompositionMaterialData temp = new Version6.OpenGLCompositionMaterialData((Version6.MaterialData)(MaterialData)data);
			temp.OpenGLData = (Version6.OpenGLMaterialElementData)data.OpenGLData;
			temp.AudioData = (Version6.AudioMaterialElementData)data.AudioData;
			return temp;
		}
		public static explicit operator Version7.OpenGLCompositionMaterialData(OpenGLCompositionMaterialData data)
		{
			Version7.OpenGLCompositionMaterialData temp = new Version7.OpenGLCompositionMaterialData((Version7.MaterialData)(MaterialData)data);
			temp.OpenGLData = (Version7.OpenGLMaterialElementData)data.OpenGLData;
			temp.AudioData = (Version7.AudioMaterialElementData)data.AudioData;
			return temp;
		}
		public static explicit operator Version8.OpenGLCompositionMaterialData(OpenGLCompositionMaterialData data)
		{
			Version8.OpenGLCompositionMaterialData temp = new Version8.OpenGLCompositionMaterialData((Version8.MaterialData)(MaterialData)data);
			temp.OpenGLData = (Version8.OpenGLMaterialElementData)data.OpenGLData;
			temp.AudioData = (Version8.AudioMaterialElementData)data.AudioData;
			return temp;
		}
		public static explicit operator Version9.OpenGLCompositionMaterialData(OpenGLCompositionMaterialData data)
		{
			Version9.OpenGLCompositionMaterialData temp = new Version9.OpenGLCompositionMaterialData((Version9.MaterialData)(MaterialData)data);
			temp.OpenGLData = (Version9.OpenGLMaterialElementData)data.OpenGLData;
			temp.AudioData = (Version9.AudioMaterialElementData)data.AudioData;
			return temp;
		}
		/// <summary>
		/// Newest target; inside the converted element data it still receives the arrays by
		/// reference.
		/// </summary>
		public static explicit operator Version10.OpenGLCompositionMaterialData(OpenGLCompositionMaterialData data)
		{
			Version10.OpenGLCompositionMaterialData temp = new Version10.OpenGLCompositionMaterialData((Version10.MaterialData)(MaterialData)data);
			temp.OpenGLData = (Version10.OpenGLMaterialElementData)data.OpenGLData;
			temp.AudioData = (Version10.AudioMaterialElementData)data.AudioData;
			return temp;
		}
    }
}
