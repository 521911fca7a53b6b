/*
 * Defines the Version7 data model and converts it to the latest syreMex.Data classes through
 * explicit operators, resolving names it does not declare to Version6 classes. Conversion runs
 * top-down. ProjectData converts its compositions, inputs and directory, and each CompositionData
 * converts its timelines and setting. Each TimeLineData picks a material operator by runtime type,
 * converts its effects and special-data values, and copies its scalar fields. Nested objects go
 * through their own operators, while KeyFrame arrays, property dictionaries and plain values are
 * handed over by reference. Arrays and dictionaries read during conversion must be non-null, since
 * their Length or Keys are read directly.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

using syreMex.Plugin.Utils;

namespace syreMex.Data.Version7{
	using syreMex.Data.Version6;

	#region Material
	/// <summary>
	/// Names declared in this namespace take precedence over the imported Version6 names.
	/// MaterialData here is the Version6 base, while this class and the other materials below
	/// shadow their Version6 counterparts. Latest targets are therefore written in full as
	/// syreMex.Data.
	/// </summary>
	[Serializable] public class Ex2DCompositionMaterialData
		: MaterialData {
		public Ex2DMaterialElementData Ex2DData;

		public AudioMaterialElementData AudioData;

		/// <summary>
		/// Copies the Expression reference from the source, as the Version6 materials do.
		/// </summary>
		public Ex2DCompositionMaterialData(MaterialData data)
		{
			this.Parent = data.Parent;
			this.EnableExpression = data.EnableExpression;
			this.Expression = data.Expression;
		}

		///Convert from this data model to latest model.
		public static explicit operator syreMex.Data.Ex2DCompositionMaterialData(Ex2DCompositionMaterialData data)
		{
			// The inner cast to the Version6 base selects MaterialData's operator for the shared
			// fields before the nested elements are converted.
			syreMex.Data.Ex2DCompositionMaterialData result = new syreMex.Data.Ex2DCompositionMaterialData((syreMex.Data.MaterialData)(MaterialData)data);
			// Ex2DMaterialElementData is the Version6 class, since it is not redeclared here;
			// AudioMaterialElementData resolves to this namespace's own class below.
			result.Ex2DData = (syreMex.Data.Ex2DMaterialElementData)data.Ex2DData;
			result.AudioData = (syreMex.Data.AudioMaterialElementData)data.AudioData;
			return result;
		}
	}
	/// <summary>
	/// Same fields and conversion as the Version6 OpenGLMaterialData. TimeLineData's type test
	/// matches this class.
	/// </summary>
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
	/// <summary>
	/// OpenGLData and AudioData both resolve to this namespace's element classes.
	/// </summary>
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
			syreMex.Data.OpenGLCompositionMaterialData result = new syreMex.Data.OpenGLCompositionMaterialData((syreMex.Data.MaterialData)(MaterialData)data);
			// Both nested objects must be non-null, because their operators read fields directly.
			result.OpenGLData = (syreMex.Data.OpenGLMaterialElementData)data.OpenGLData;
			result.AudioData = (syreMex.Data.AudioMaterialElementData)data.AudioData;
			return result;
		}
	}
	/// <summary>
	/// Camera material that the TimeLineData conversion matches by this namespace's type.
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
	/// Used as the nested audio part of this namespace's composition materials.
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
	/// <summary>
	/// Does not derive from MaterialData. TimeLineData converts it only when it appears among the
	/// SpecialData values.
	/// </summary>
	[Serializable] public class TextMaterialData{
		public bool EnableExpression;

		public ExpressionData Expression;

		public Dictionary<string,KeyFrame[]> Property;

		public TextAnimatorData[] Animator;

		///Convert from this data model to latest model.
		public static explicit operator syreMex.Data.TextMaterialData(TextMaterialData data)
		{
			// Animators are converted first into an array of equal length, keeping their order.
			// Animator must therefore be non-null, and an empty array gives an empty result.
			syreMex.Data.TextAnimatorData[] animators = new syreMex.Data.TextAnimatorData[data.Animator.Length];
			for(int i = 0; i < animators.Length; i++){
				animators[i] = (syreMex.Data.TextAnimatorData)data.Animator[i];
			}

			// The Property dictionary is passed by reference. Expression goes through the Version6
			// ExpressionData operator, which needs it non-null and derives the latest model's
			// extra flag.
			syreMex.Data.TextMaterialData result = new syreMex.Data.TextMaterialData(data.EnableExpression,(syreMex.Data.ExpressionData)data.Expression,data.Property,animators);
			return result;
		}
	}

	/// <summary>
	/// One text animator with its own properties, expression and enable flag, converted field by
	/// field.
	/// </summary>
	[Serializable] public class TextAnimatorData{
		public string AnimatorName = "";

		public Dictionary<string,KeyFrame[]> Property;

		public bool Enable = true;

		public int Turn;

		public int AnimatorCode;

		public ExpressionData Expression;
		public bool EnableExpression;

		public int BaseMode;

		///Convert from this data model to latest model.
		public static explicit operator syreMex.Data.TextAnimatorData(TextAnimatorData data)
		{
			// Copies every field directly except Expression, which is converted; Property stays
			// shared with the source.
			syreMex.Data.TextAnimatorData result = new syreMex.Data.TextAnimatorData();
			result.AnimatorName = data.AnimatorName;
			result.AnimatorCode = data.AnimatorCode;
			result.BaseMode = data.BaseMode;
			result.Enable = data.Enable;
			result.EnableExpression = data.EnableExpression;
			result.Expression = (syreMex.Data.ExpressionData)data.Expression;
			result.Property = data.Property;
			result.Turn = data.Turn;
			return result;
		}
	}
	#endregion
	#region Timeline
	///Timeline data.
	[Serializable] public class TimeLineData{
		public string ParentFilename = "";
		public string ParentPluginName = "";
		public string Filename = "";
		public string PluginName = "";
		public string TimelineName = "";

		/// <summary>
		/// Values of any type. Only TextMaterialData values are converted, and the rest are carried
		/// over as the same objects.
		/// </summary>
		public Dictionary<string,object> SpecialData;

		public bool Enable = true;

		/// <summary>
		/// Typed as the Version6 base; the conversion dispatches on its runtime type.
		/// </summary>
		public MaterialData Material;

		public EffectData[] Effects;

		public FrameInterpolation Interpolation;

		public long InputCode;

		public int MediaPosition;
		public int StartPosition;
		public int EndPosition;

		public int Duration;

		public int Turn;
		public int TimelineCode;

		public bool Reverse;
		public bool Shy;
		public bool FixPoint;
		public bool SlipPoint;

		///Convert from this data model to latest model.
		public static explicit operator syreMex.Data.TimeLineData(TimeLineData data)
		{
			syreMex.Data.TimeLineData added = new syreMex.Data.TimeLineData();

			// A new dictionary receives each value, so the source's SpecialData is left unchanged.
			// Its keys come from one dictionary, so Add never meets a duplicate.
			Dictionary<string,object> specialdatas = new Dictionary<string, object>();
			foreach (var key in data.SpecialData.Keys) {
				specialdatas.Add(key,ConvertSpecialData(data.SpecialData[key]));
			}
			added.SpecialData = specialdatas;

			// GDIMaterialData, GDICompositionMaterialData and Ex2DMaterialData resolve to Version6
			// classes, while the remaining tested types resolve to this namespace's own. None of
			// these classes derives from another, so the test order does not change which one
			// matches. Anything unmatched is cast as AudioMaterialData, which throws
			// InvalidCastException for any other non-null type.
			if(data.Material is GDIMaterialData)
				added.Material = (syreMex.Data.GDIMaterialData)(GDIMaterialData)data.Material;
			else if(data.Material is GDICompositionMaterialData)
				added.Material = (syreMex.Data.GDICompositionMaterialData)(GDICompositionMaterialData)data.Material;
			else if(data.Material is Ex2DMaterialData)
				added.Material = (syreMex.Data.Ex2DMaterialData)(Ex2DMaterialData)data.Material;
			else if(data.Material is Ex2DCompositionMaterialData)
				added.Material = (syreMex.Data.Ex2DCompositionMaterialData)(Ex2DCompositionMaterialData)data.Material;
			else if(data.Material is OpenGLMaterialData)
				added.Material = (syreMex.Data.OpenGLMaterialData)(OpenGLMaterialData)data.Material;
			else if(data.Material is OpenGLCompositionMaterialData)
				added.Material = (syreMex.Data.OpenGLCompositionMaterialData)(OpenGLCompositionMaterialData)data.Material;
			else if(data.Material is OpenGLCameraMaterialData)
				added.Material = (syreMex.Data.OpenGLCameraMaterialData)(OpenGLCameraMaterialData)data.Material;
			else
				added.Material = (syreMex.Data.AudioMaterialData)(AudioMaterialData)data.Material;

			// Effects must be non-null. Each effect is converted by the Version6 EffectData
			// operator into the same index.
			syreMex.Data.EffectData[] effect = new syreMex.Data.EffectData[data.Effects.Length];
			for(int i = 0;i < effect.Length;i++){
				effect[i] = (syreMex.Data.EffectData)data.Effects[i];
			}
			added.Effects = effect;

			added.Interpolation = (syreMex.Data.FrameInterpolation)data.Interpolation;
			added.ParentFilename = data.ParentFilename;
			added.ParentPluginName = data.ParentPluginName;
			added.Filename = data.Filename;
			added.PluginName = data.PluginName;
			added.TimelineName = data.TimelineName;

			added.InputCode = data.InputCode;

			added.MediaPosition = data.MediaPosition;
			added.StartPosition = data.StartPosition;
			added.EndPosition = data.EndPosition;

			added.Duration = data.Duration;

			added.Turn = data.Turn;
			added.TimelineCode = data.TimelineCode;

			added.Enable = data.Enable;

			added.Reverse = data.Reverse;
			added.Shy = data.Shy;
			added.FixPoint = data.FixPoint;
			added.SlipPoint = data.SlipPoint;

			return added;
		}
		/// <summary>
		/// Returns a converted object for TextMaterialData. Any other value, including null, is
		/// returned as the same object.
		/// </summary>
		private static object ConvertSpecialData(object data){
			if(data is TextMaterialData)
				return (syreMex.Data.TextMaterialData)(TextMaterialData)data;
			return data;
		}
	}
	#endregion
	#region Project
	///Project Data.
	[Serializable] public class ProjectData{
		public string ProjectName = "";
		public string ProjectPath = "";

		public InputData[] Inputs;

		public CompositionData[] Compositions;

		public DirectoryData Directory;

		/// <summary>
		/// Handed to the latest model by reference, not converted.
		/// </summary>
		public KeyValuePair<long,int>[] TabTurn;

		public long ProjectCode;

		///Convert from this data model to latest model.
		public static explicit operator syreMex.Data.ProjectData(ProjectData data)
		{
			var added = new syreMex.Data.ProjectData();

			// Both arrays are sized from the source, so Compositions and Inputs must be non-null;
			// empty arrays give empty results.
			syreMex.Data.CompositionData[] comp = new syreMex.Data.CompositionData[data.Compositions.Length];
			syreMex.Data.InputData[] input = new syreMex.Data.InputData[data.Inputs.Length];
			for(int c = 0;c < comp.Length;c++){
				comp[c] = (syreMex.Data.CompositionData)data.Compositions[c];
			}
			for(int iinput = 0;iinput < input.Length;iinput++){
				input[iinput] = (syreMex.Data.InputData)data.Inputs[iinput];
			}

			added.Compositions = comp;
			added.Inputs = input;
			// Converted through the Version6 DirectoryData operator, which walks Children
			// recursively.
			added.Directory = (syreMex.Data.DirectoryData)data.Directory;

			added.TabTurn = data.TabTurn;
			added.ProjectName = data.ProjectName;
			added.ProjectPath = data.ProjectPath;
			added.ProjectCode = data.ProjectCode;

			return added;
		}
	}

	///Project composition data.
	[Serializable] public class CompositionData{
		public TimeLineData[] Timelines;

		public CompositionSetting Setting;

		///CurrentTimelineScale.
		public int TimelineScale = 1;

		public bool Shy = false;

		///Convert from this data model to latest model.
		public static explicit operator syreMex.Data.CompositionData(CompositionData data)
		{
			var added = new syreMex.Data.CompositionData();
			syreMex.Data.TimeLineData[] timelines = new syreMex.Data.TimeLineData[data.Timelines.Length];
			for(int i = 0;i < timelines.Length;i++){
				timelines[i] = (syreMex.Data.TimeLineData)data.Timelines[i];
			}
			added.Timelines = timelines;
			// CompositionSetting's operator also picks the renderer setting type.
			added.Setting = (syreMex.Data.CompositionSetting)data.Setting;
			added.TimelineScale = data.TimelineScale;
			added.Shy = data.Shy;
			return added;
		}
	}

	///Composition setting.
	[Serializable] public class CompositionSetting{
		public Size CompositionSize;
		public string CompositionName = "";

		public SelectedRenderer Renderer;

		public int Length;

		public long CompositionCode;

		public double FrameRate;

		public RendererSetting RendererSetting;

		/// <summary>
		/// CompositionSize is a Size struct, so it is copied by value. RendererSetting goes through
		/// its virtual Copy, which keeps the GDI or OpenGL subtype, and it must be non-null.
		/// </summary>
		public CompositionSetting Copy(){
			CompositionSetting retu = new CompositionSetting();
			retu.CompositionCode = this.CompositionCode;
			retu.CompositionName = this.CompositionName;
			retu.CompositionSize = this.CompositionSize;
			retu.FrameRate = this.FrameRate;
			retu.Renderer = this.Renderer;
			retu.RendererSetting = this.RendererSetting.Copy();
			retu.Length = this.Length;
			return retu;
		}

		///Convert from this data model to latest model.
		public static explicit operator syreMex.Data.CompositionSetting(CompositionSetting setting)
		{
			syreMex.Data.CompositionSetting compset = new syreMex.Data.CompositionSetting();
			compset.Renderer = (syreMex.Data.SelectedRenderer)setting.Renderer;
			compset.CompositionSize = setting.CompositionSize;
			compset.CompositionName = setting.CompositionName;
			compset.Length = setting.Length;
			compset.CompositionCode = setting.CompositionCode;
			compset.FrameRate = setting.FrameRate;
			// Both setting types resolve to Version6 classes. Anything that is not a
			// GDIRendererSetting is cast as OpenGLRendererSetting, so a plain base RendererSetting
			// throws InvalidCastException.
			if(setting.RendererSetting is GDIRendererSetting)
				compset.RendererSetting = (syreMex.Data.GDIRendererSetting)(GDIRendererSetting)setting.RendererSetting;
			else
				compset.RendererSetting = (syreMex.Data.OpenGLRendererSetting)(OpenGLRendererSetting)setting.RendererSetting;
			return compset;
		}
	}
	#endregion
}
