/*
 * Defines the Version6 serializable data for expressions, materials and renderer settings, and
 * gives each class an explicit operator that builds the same-named class in syreMex.Data. The
 * material subclasses share one pattern. A constructor copies Parent, EnableExpression and
 * Expression from an existing MaterialData. The conversion upcasts to the Version6 base and runs
 * its operator to get a latest base object, hands that to the latest subclass constructor, then
 * sets the subclass fields. Composition materials hold element objects whose own operators are
 * chained in. KeyFrame arrays are assigned rather than copied, so source and result share them.
 */
using System;
using syreMex.Plugin.Utils;

namespace syreMex.Data.Version6{
	///Data of expression.
	[Serializable] public class ExpressionData{
		///Processing by a single line.
		public string Main = "";

		///Processing by multiple lines.
		public string Method = "";

		///Uses Namespace.
		public string UsingNamespace = "";

		///Referenced external library.
		public string Reference = "";

		/// <summary>
		/// Stores each argument as given, so passing null replaces that field's empty-string
		/// default.
		/// </summary>
		public ExpressionData(string main,string method,string usingNamespace,string reference){
			this.Main = main;
			this.Method = method;
			this.UsingNamespace = usingNamespace;
			this.Reference = reference;
		}

		///Convert from this data model to latest model.
		public static explicit operator syreMex.Data.ExpressionData(ExpressionData data){
			// The latest model takes a fifth bool computed here: true when any of Method,
			// Reference or UsingNamespace is non-empty, with Main ignored. For example, Main "x"
			// with the other three empty gives false, while the same data with Method "y" gives
			// true. Null and empty count alike. data itself must be non-null, since its fields are
			// read directly.
			return new syreMex.Data.ExpressionData(data.Main,data.Method,data.UsingNamespace,data.Reference,!string.IsNullOrEmpty(data.Method) || !string.IsNullOrEmpty(data.Reference) || !string.IsNullOrEmpty(data.UsingNamespace));
		}
	}
	///Data of material.
	[Serializable] public class MaterialData{
		///Value to indicate the parent.
		public int Parent = -1;
		public bool EnableExpression;
		/// <summary>
		/// Subclass constructors copy this reference, so a derived material and its source share
		/// one ExpressionData. The conversion below reads its fields, so it must be non-null at
		/// that point.
		/// </summary>
		public ExpressionData Expression;

		///Convert from this data model to latest model.
		public static explicit operator syreMex.Data.MaterialData(MaterialData data){
			syreMex.Data.MaterialData retu = new syreMex.Data.MaterialData();
			retu.Parent = data.Parent;
			retu.EnableExpression = data.EnableExpression;
			// Uses ExpressionData's operator, so the latest expression gains the flag derived from
			// its three optional strings.
			retu.Expression = (syreMex.Data.ExpressionData)data.Expression;
			return retu;
		}
	}
	/// <summary>
	/// Base setting holding only the background color. Copy is virtual so that copying through a
	/// RendererSetting reference, as CompositionSetting.Copy does, keeps the GDI or OpenGL subtype.
	/// </summary>
	[Serializable] public class RendererSetting{
		public System.Drawing.Color BackColor;

		///RendererSetting
		public RendererSetting(System.Drawing.Color backColor){
			this.BackColor = backColor;
		}

		///Duplicate object.
		public virtual RendererSetting Copy(){
			return new RendererSetting(this.BackColor);
		}

		///Convert from this data model to latest model.
		public static explicit operator syreMex.Data.RendererSetting(RendererSetting setting)
		{
			// Builds a plain latest RendererSetting; the subclasses declare their own operators
			// for their own types.
			return new syreMex.Data.RendererSetting(setting.BackColor);
		}
	}

	///Settings for gdirenderer.
	[Serializable] public class GDIRendererSetting : RendererSetting{
		public GDIRendererSetting(System.Drawing.Color backColor)
			:base(backColor){
		}

		///Duplicate object.
		public override RendererSetting Copy()
		{
			// Overrides Copy to return a GDIRendererSetting; the base version would lose the
			// subtype.
			return new GDIRendererSetting(this.BackColor);
		}

		///Convert from this data model to latest model.
		public static explicit operator syreMex.Data.GDIRendererSetting(GDIRendererSetting setting)
		{
			// The latest constructor takes a second bool for which this model has no field, so the
			// conversion always supplies false.
			return new syreMex.Data.GDIRendererSetting(setting.BackColor,false);
		}
	}

	///Settings for openglrenderer.
	[Serializable] public class OpenGLRendererSetting : RendererSetting{
		///Compulsion size fit.
		public bool CompulsionSizeFit;
		///Scale of rendering.
		public double PolygonSize = 1;
		///Use Programmable Shader.
		public bool UseProgrammableShader;
		/// <summary>
		/// Parameters come in the order polygon size, size-fit flag, color, shader, which differs
		/// from the field order; the color goes to the base constructor.
		/// </summary>
		public OpenGLRendererSetting(double polygonSize,bool csf,System.Drawing.Color backColor,bool shader)
			:base(backColor){
			this.PolygonSize = polygonSize;
			this.CompulsionSizeFit = csf;
			this.UseProgrammableShader =  shader;
		}

		///Duplicate object.
		public override RendererSetting Copy()
		{
			// Passes the fields in constructor order and returns an OpenGLRendererSetting, keeping
			// the subtype.
			return new OpenGLRendererSetting(this.PolygonSize,this.CompulsionSizeFit,this.BackColor,this.UseProgrammableShader);
		}

		///Convert from this data model to latest model.
		public static explicit operator syreMex.Data.OpenGLRendererSetting(OpenGLRendererSetting setting)
		{
			// As with the GDI conversion, the latest constructor's extra trailing bool has no
			// source here and is set to false.
			return new syreMex.Data.OpenGLRendererSetting(setting.PolygonSize,setting.CompulsionSizeFit,setting.BackColor,setting.UseProgrammableShader,false);
		}
	}
	#region GDIMaterial
	/// <summary>
	/// Declares no parameterless constructor, so code creates it from an existing MaterialData and
	/// sets the four KeyFrame tracks afterwards.
	/// </summary>
	[Serializable] public class GDIMaterialData
		: MaterialData{
		public KeyFrame[] Point;
		public KeyFrame[] Size;
		public KeyFrame[] Radian;
		public KeyFrame[] Anchor;

		///GDIMaterialData.
		public GDIMaterialData(MaterialData data)
		{
			this.Parent = data.Parent;
			this.EnableExpression = data.EnableExpression;
			// Copies the reference, not the ExpressionData object.
			this.Expression = data.Expression;
		}

		///Convert from this data model to latest model.
		public static explicit operator syreMex.Data.GDIMaterialData(GDIMaterialData data)
		{
			// The inner cast only upcasts to the Version6 base, so that MaterialData's explicit
			// operator is the one chosen. That operator converts Parent, EnableExpression and
			// Expression, and its result seeds the latest GDIMaterialData constructor.
			syreMex.Data.GDIMaterialData retu = new syreMex.Data.GDIMaterialData((syreMex.Data.MaterialData)(MaterialData)data);
			// Each track array is shared with the source, not copied.
			retu.Point = data.Point;
			retu.Size = data.Size;
			retu.Radian = data.Radian;
			retu.Anchor = data.Anchor;
			return retu;
		}
	}
	/// <summary>
	/// The four GDI tracks without base material fields, used nested inside
	/// GDICompositionMaterialData.
	/// </summary>
	[Serializable] public class GDIMaterialElementData{
		public KeyFrame[] Point;
		public KeyFrame[] Size;
		public KeyFrame[] Radian;
		public KeyFrame[] Anchor;

		///Convert from this data model to latest model.
		public static explicit operator syreMex.Data.GDIMaterialElementData(GDIMaterialElementData data)
		{
			syreMex.Data.GDIMaterialElementData retu = new syreMex.Data.GDIMaterialElementData();
			retu.Anchor = data.Anchor;
			retu.Point = data.Point;
			retu.Size = data.Size;
			retu.Radian = data.Radian;
			return retu;
		}
	}
	/// <summary>
	/// Combines a GDI element and an audio element under one material with the shared base fields.
	/// </summary>
	[Serializable] public class GDICompositionMaterialData
		: MaterialData {
		public GDIMaterialElementData GDIData;

		public AudioMaterialElementData AudioData;

		///GDICompositionMaterialData.
		public GDICompositionMaterialData(MaterialData data)
		{
			this.Parent = data.Parent;
			this.EnableExpression = data.EnableExpression;
			this.Expression = data.Expression;
		}

		///Convert from this data model to latest model.
		public static explicit operator syreMex.Data.GDICompositionMaterialData(GDICompositionMaterialData data)
		{
			// Base fields are converted as in GDIMaterialData. The nested elements then go through
			// their own operators, which read their fields, so GDIData and AudioData must both be
			// non-null.
			syreMex.Data.GDICompositionMaterialData retu = new syreMex.Data.GDICompositionMaterialData((syreMex.Data.MaterialData)(MaterialData)data);
			retu.GDIData = (syreMex.Data.GDIMaterialElementData)data.GDIData;
			retu.AudioData = (syreMex.Data.AudioMaterialElementData)data.AudioData;
			return retu;
		}
	}
	#endregion
	#region Ex2DMaterial
	/// <summary>
	/// Same pattern as GDIMaterialData, with Blend and Interpolation tracks added for six in all.
	/// </summary>
	[Serializable] public class Ex2DMaterialData
		: MaterialData {
		public KeyFrame[] Blend;
		public KeyFrame[] Point;
		public KeyFrame[] Size;
		public KeyFrame[] Radian;
		public KeyFrame[] Anchor;
		public KeyFrame[] Interpolation;

		///Ex2D Material data.
		public Ex2DMaterialData(MaterialData data)
		{
			this.Parent = data.Parent;
			this.EnableExpression = data.EnableExpression;
			this.Expression = data.Expression;
		}

		///Convert from this data model to latest model.
		public static explicit operator syreMex.Data.Ex2DMaterialData(Ex2DMaterialData data)
		{
			// Runs the shared base conversion first, then assigns the six arrays by reference.
			syreMex.Data.Ex2DMaterialData retu = new syreMex.Data.Ex2DMaterialData((syreMex.Data.MaterialData)(MaterialData)data);
			retu.Blend = data.Blend;
			retu.Point = data.Point;
			retu.Size = data.Size;
			retu.Radian = data.Radian;
			retu.Anchor = data.Anchor;
			retu.Interpolation = data.Interpolation;
			return retu;
		}
	}
	///Element data for Ex2DComposition
	[Serializable] public class Ex2DMaterialElementData{
		public KeyFrame[] Blend;
		public KeyFrame[] Point;
		public KeyFrame[] Size;
		public KeyFrame[] Radian;
		public KeyFrame[] Anchor;
		public KeyFrame[] Interpolation;

		///Convert from this data model to latest model.
		public static explicit operator syreMex.Data.Ex2DMaterialElementData(Ex2DMaterialElementData data)
		{
			// Creates the latest element and shares the six arrays with it.
			syreMex.Data.Ex2DMaterialElementData retu = new syreMex.Data.Ex2DMaterialElementData();
			retu.Blend = data.Blend;
			retu.Point = data.Point;
			retu.Size = data.Size;
			retu.Radian = data.Radian;
			retu.Anchor = data.Anchor;
			retu.Interpolation = data.Interpolation;
			return retu;
		}
	}

	/// <summary>
	/// The Version7 namespace declares its own class of this name and shape, and its TimeLineData
	/// conversion tests against that class rather than this one.
	/// </summary>
	[Serializable] public class Ex2DCompositionMaterialData
		: MaterialData {
		public Ex2DMaterialElementData Ex2DData;

		public AudioMaterialElementData AudioData;

		public Ex2DCompositionMaterialData(MaterialData data)
		{
			this.Parent = data.Parent;
			this.EnableExpression = data.EnableExpression;
			this.Expression = data.Expression;
		}

		///Convert from this data model to latest model.
		public static explicit operator syreMex.Data.Ex2DCompositionMaterialData(Ex2DCompositionMaterialData data)
		{
			// Ex2DData and AudioData must be non-null, as their operators read fields directly.
			syreMex.Data.Ex2DCompositionMaterialData result = new syreMex.Data.Ex2DCompositionMaterialData((syreMex.Data.MaterialData)(MaterialData)data);
			result.Ex2DData = (syreMex.Data.Ex2DMaterialElementData)data.Ex2DData;
			result.AudioData = (syreMex.Data.AudioMaterialElementData)data.AudioData;
			return result;
		}
	}
	#endregion
	#region OpenGLMaterial
	[Serializable] public class OpenGLMaterialData
		: MaterialData {
		public KeyFrame[] Anchor;
		public KeyFrame[] Point;
		public KeyFrame[] Size;
		public KeyFrame[] Radian;

		public OpenGLMaterialData(MaterialData data)
		{
			this.Parent = data.Parent;
			this.EnableExpression = data.EnableExpression;
			this.Expression = data.Expression;
		}

		///Convert from this data model to latest model.
		public static explicit operator syreMex.Data.OpenGLMaterialData(OpenGLMaterialData data)
		{
			syreMex.Data.OpenGLMaterialData result = new syreMex.Data.OpenGLMaterialData((syreMex.Data.MaterialData)(MaterialData)data);
			result.Anchor = data.Anchor;
			result.Point = data.Point;
			result.Size = data.Size;
			result.Radian = data.Radian;
			return result;
		}

	}
	[Serializable] public class OpenGLMaterialElementData{
		public KeyFrame[] Anchor;
		public KeyFrame[] Point;
		public KeyFrame[] Size;
		public KeyFrame[] Radian;

		///Convert from this data model to latest model.
		public static explicit operator syreMex.Data.OpenGLMaterialElementData(OpenGLMaterialElementData data)
		{
			syreMex.Data.OpenGLMaterialElementData result = new syreMex.Data.OpenGLMaterialElementData();
			result.Anchor = data.Anchor;
			result.Point = data.Point;
			result.Size = data.Size;
			result.Radian = data.Radian;
			return result;
		}
	}
	[Serializable] public class OpenGLCompositionMaterialData
		: MaterialData {
		public OpenGLMaterialElementData OpenGLData;

		public AudioMaterialElementData AudioData;

		public OpenGLCompositionMaterialData(MaterialData data)
		{
			this.Parent = data.Parent;
			this.EnableExpression = data.EnableExpression;
			this.Expression = data.Expression;
		}

		///Convert from this data model to latest model.
		public static explicit operator syreMex.Data.OpenGLCompositionMaterialData(OpenGLCompositionMaterialData data)
		{
			// Nested elements are converted after the base fields, and both must be non-null.
			syreMex.Data.OpenGLCompositionMaterialData result = new syreMex.Data.OpenGLCompositionMaterialData((syreMex.Data.MaterialData)(MaterialData)data);
			result.OpenGLData = (syreMex.Data.OpenGLMaterialElementData)data.OpenGLData;
			result.AudioData = (syreMex.Data.AudioMaterialElementData)data.AudioData;
			return result;
		}
	}
	/// <summary>
	/// Camera material with Target and Option tracks beside Point, Radian and Size. The conversion
	/// shares all five arrays with the result.
	/// </summary>
	[Serializable] public class OpenGLCameraMaterialData
		: MaterialData {
		public KeyFrame[] Point;
		public KeyFrame[] Target;
		public KeyFrame[] Radian;
		public KeyFrame[] Option;
		public KeyFrame[] Size;

		public OpenGLCameraMaterialData(MaterialData data)
		{
			this.Parent = data.Parent;
			this.EnableExpression = data.EnableExpression;
			this.Expression = data.Expression;
		}

		///Convert from this data model to latest model.
		public static explicit operator syreMex.Data.OpenGLCameraMaterialData(OpenGLCameraMaterialData data)
		{
			syreMex.Data.OpenGLCameraMaterialData result = new syreMex.Data.OpenGLCameraMaterialData((syreMex.Data.MaterialData)(MaterialData)data);
			result.Point = data.Point;
			result.Target = data.Target;
			result.Radian = data.Radian;
			result.Option = data.Option;
			result.Size = data.Size;
			return result;
		}
	}
	#endregion
	#region AudioMaterial
	[Serializable] public class AudioMaterialData
		: MaterialData{
		public KeyFrame[] Right;
		public KeyFrame[] Left;

		public AudioMaterialData(MaterialData data)
		{
			this.Parent = data.Parent;
			this.EnableExpression = data.EnableExpression;
			this.Expression = data.Expression;
		}

		///Convert from this data model to latest model.
		public static explicit operator syreMex.Data.AudioMaterialData(AudioMaterialData data)
		{
			syreMex.Data.AudioMaterialData result = new syreMex.Data.AudioMaterialData((syreMex.Data.MaterialData)(MaterialData)data);
			result.Right = data.Right;
			result.Left = data.Left;
			return result;
		}
	}
	/// <summary>
	/// Audio tracks without base fields, nested in the composition materials.
	/// </summary>
	[Serializable] public class AudioMaterialElementData{
		public KeyFrame[] Right;
		public KeyFrame[] Left;

		///Convert from this data model to latest model.
		public static explicit operator syreMex.Data.AudioMaterialElementData(AudioMaterialElementData data)
		{
			syreMex.Data.AudioMaterialElementData result = new syreMex.Data.AudioMaterialElementData();
			result.Left = data.Left;
			result.Right = data.Right;
			return result;
		}
	}
	#endregion
}
