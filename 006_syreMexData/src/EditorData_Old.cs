/*
 * Holds the format-1 project classes that Load deserializes from version-1 files, and the
 * operators that lift them into the current classes. The cast on Version1.ProjectData walks the
 * whole graph. Each timeline converts its material by runtime type and its effects one by one, and
 * the inputs and project setting go through their own operators. The result is then wrapped in a
 * single composition built from the project setting. Fields that format 1 lacks are given empty
 * collections or left at their defaults.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using System.Drawing;
using syreMex.Plugin;
using syreMex.Plugin.Utils;

namespace syreMex.Data
{
	namespace Version1
	{
		/// <summary>
		/// Same members and values as the current enum, so the integer cast keeps the meaning.
		/// </summary>
		[Flags]
		[Serializable]
		public enum SelectedRenderer
		{
			GDI,
			OpenGL,
			Ex2D,
		}
		[Flags]
		[Serializable]
		public enum FrameInterpolation
		{
			None,
			Mix,
			Seamless
		}

		[Serializable]
		public class ProjectData
		{
			/// <summary>
			/// Stored as one flat list; the conversion places it in a single composition.
			/// </summary>
			public TimeLineData[] Timelines;
			public InputData[] Inputs;
			public ProjectSetting ProjectSetting;

			public static explicit operator global::syreMex.Data.ProjectData(ProjectData data)
			{
				global::syreMex.Data.ProjectData projectData = new global::syreMex.Data.ProjectData();

				// Timelines and Inputs must be non-null; both arrays keep their length and order.
				global::syreMex.Data.TimeLineData[] Timelines = new global::syreMex.Data.TimeLineData[data.Timelines.Length];
				global::syreMex.Data.InputData[] Inputs = new global::syreMex.Data.InputData[data.Inputs.Length];

				for (int i = 0; i < Timelines.Length; i++)
				{
					Timelines[i] = (global::syreMex.Data.TimeLineData)data.Timelines[i];
				}
				for (int i = 0; i < Inputs.Length; i++)
				{
					Inputs[i] = (global::syreMex.Data.InputData)data.Inputs[i];
				}

				projectData.Timelines = Timelines;
				projectData.Inputs = Inputs;
				// Goes through the format-1 setting operator, which also converts the renderer
				// settings.
				projectData.ProjectSetting = (global::syreMex.Data.ProjectSetting)data.ProjectSetting;

				// 形式1のプロジェクトは1つの合成動画として読み込みます。
				global::syreMex.Data.ProjectSetting setting = projectData.ProjectSetting;
				global::syreMex.Data.CompositionData composition = new global::syreMex.Data.CompositionData();
				// The composition takes the same Timelines array as projectData.Timelines, so both
				// refer to one array.
				composition.Timelines = Timelines;
				composition.Setting = new global::syreMex.Data.CompositionSetting();
				composition.Setting.Renderer = setting.Renderer;
				composition.Setting.CompositionSize = setting.ProjectSize;
				composition.Setting.CompositionName = setting.ProjectName;
				// Length is Time times FrameRate, rounded to a whole number with ties going to
				// even. Time 10 at 29.97 gives 299.7, so 300; Time 5 at 24.5 gives 122.5, which
				// rounds to 122.
				composition.Setting.Length = (int)Math.Round(setting.Time * setting.FrameRate, 0, MidpointRounding.ToEven);
				composition.Setting.CompositionCode = setting.ProjectCode;
				composition.Setting.FrameRate = setting.FrameRate;
				// The RendererSetting object is shared between the project setting and the
				// composition, not copied.
				composition.Setting.RendererSetting = setting.RendererSetting;
				projectData.Compositions = new global::syreMex.Data.CompositionData[] { composition };
				// The name, path and code are copied to the project root, where the format-10
				// conversion reads them. Directory and TabTurn stay null.
				projectData.ProjectName = setting.ProjectName;
				projectData.ProjectPath = setting.ProjectPath;
				projectData.ProjectCode = setting.ProjectCode;

				return projectData;
			}
		}
		[Serializable]
		public class TimeLineData
		{
			public string Filename = "";
			public string PluginName = "";
			public string TimelineName = "";
			public MaterialData Material;
			public EffectData[] Effects;

			public bool Enable = true;
			public FrameInterpolation Interpolation;
			public int MediaPosition;

			public int StartPosition;
			public int EndPosition;
			public int Duration;
			public int Turn;

			public int TimelineCode;
			public bool Reverse;

			public static explicit operator global::syreMex.Data.TimeLineData(TimeLineData data)
			{
				global::syreMex.Data.TimeLineData timeLineData = new global::syreMex.Data.TimeLineData();
				// An empty SpecialData lets conversions that enumerate it, such as those to format
				// 6 and later, run on timelines read from format 1.
				timeLineData.SpecialData = new Dictionary<string, object>();

				// Same runtime-type dispatch as the forward conversion: anything unmatched is cast
				// to AudioMaterialData.
				if (data.Material is GDIMaterialData)
					timeLineData.Material = (global::syreMex.Data.GDIMaterialData)(GDIMaterialData)data.Material;
				else if (data.Material is Ex2DMaterialData)
					timeLineData.Material = (global::syreMex.Data.Ex2DMaterialData)(Ex2DMaterialData)data.Material;
				else if (data.Material is OpenGLMaterialData)
					timeLineData.Material = (global::syreMex.Data.OpenGLMaterialData)(OpenGLMaterialData)data.Material;
				else if (data.Material is OpenGLCameraMaterialData)
					timeLineData.Material = (global::syreMex.Data.OpenGLCameraMaterialData)(OpenGLCameraMaterialData)data.Material;
				else
					timeLineData.Material = (global::syreMex.Data.AudioMaterialData)(AudioMaterialData)data.Material;

				global::syreMex.Data.EffectData[] effects = new global::syreMex.Data.EffectData[data.Effects.Length];

				for (int i = 0; i < effects.Length; i++)
				{
					effects[i] = (global::syreMex.Data.EffectData)data.Effects[i];
				}

				timeLineData.Effects = effects;
				// Parent names, InputCode, Shy, FixPoint and SlipPoint keep the defaults of the
				// new object.
				timeLineData.Interpolation = (global::syreMex.Data.FrameInterpolation)data.Interpolation;
				timeLineData.Filename = data.Filename;
				timeLineData.PluginName = data.PluginName;
				timeLineData.TimelineName = data.TimelineName;
				timeLineData.MediaPosition = data.MediaPosition;
				timeLineData.StartPosition = data.StartPosition;
				timeLineData.EndPosition = data.EndPosition;
				timeLineData.Duration = data.Duration;
				timeLineData.Turn = data.Turn;
				timeLineData.TimelineCode = data.TimelineCode;
				timeLineData.Enable = data.Enable;
				timeLineData.Reverse = data.Reverse;

				return timeLineData;
			}
		}
		[Serializable]
		public class EffectData
		{
			public Dictionary<string, KeyFrame[]> Propertys;
			public string EffectName = "";
			public bool Enable = true;
			public int Turn;

			public int EffectCode;
			public ExpressionData Expression;
			public bool EnableExpression;

			public static explicit operator global::syreMex.Data.EffectData(EffectData data)
			{
				global::syreMex.Data.EffectData effectData = new global::syreMex.Data.EffectData();
				effectData.EffectName = data.EffectName;
				effectData.Enable = data.Enable;
				// Propertys becomes Property by reference, so the loaded format-1 object and the
				// result share one dictionary.
				effectData.Property = data.Propertys;
				effectData.Turn = data.Turn;
				effectData.EffectCode = data.EffectCode;
				effectData.Expression = (global::syreMex.Data.ExpressionData)data.Expression;
				effectData.EnableExpression = data.EnableExpression;

				return effectData;
			}
		}
		[Serializable]
		public class InputData
		{
			public string Filename = "";
			public string PluginName = "";

			public static explicit operator global::syreMex.Data.InputData(InputData data)
			{
				global::syreMex.Data.InputData inputData = new global::syreMex.Data.InputData();
				inputData.Filename = data.Filename;
				inputData.PluginName = data.PluginName;
				// Format 1 stores no children, so an empty list is created, which the format-10
				// conversion can then enumerate.
				inputData.ChildrenData = new List<global::syreMex.Data.InputChildData>();

				return inputData;
			}
		}
		[Serializable]
		public class ExpressionData
		{
			public string Main = "";
			public string Method = "";
			public string UsingNamespace = "";
			public string Reference = "";

			public ExpressionData(string main, string method, string usingNamespace, string reference)
			{
				Main = main;
				Method = method;
				UsingNamespace = usingNamespace;
				Reference = reference;
			}

			public static explicit operator global::syreMex.Data.ExpressionData(ExpressionData data)
			{
				// Uses the four-argument constructor, so EnableAdvanced comes out false.
				return new global::syreMex.Data.ExpressionData(data.Main, data.Method, data.UsingNamespace, data.Reference);
			}
		}

		[Serializable]
		public class MaterialData
		{
			public int Parent = -1;
			public bool EnableExpression;
			public ExpressionData Expression;

			public static explicit operator global::syreMex.Data.MaterialData(MaterialData data)
			{
				global::syreMex.Data.MaterialData materialData = new global::syreMex.Data.MaterialData();
				materialData.Parent = data.Parent;
				materialData.EnableExpression = data.EnableExpression;
				materialData.Expression = (global::syreMex.Data.ExpressionData)data.Expression;
				return materialData;
			}
		}
		[Serializable]
		public class RendererSetting
		{
			public Color BackColor = new Color();

			public RendererSetting(Color backColor)
			{
				BackColor = backColor;
			}
			public static explicit operator global::syreMex.Data.RendererSetting(RendererSetting setting)
			{
				// Used only when a setting is neither GDI nor OpenGL typed; the project-setting
				// operator itself tests for those two.
				return new global::syreMex.Data.RendererSetting(setting.BackColor);
			}
		}
		[Serializable]
		public class GDIRendererSetting : RendererSetting
		{
			public GDIRendererSetting(Color backColor) : base(backColor) { }
			public static explicit operator global::syreMex.Data.GDIRendererSetting(GDIRendererSetting setting)
			{
				// VibrationSuppression starts false in the result.
				return new global::syreMex.Data.GDIRendererSetting(setting.BackColor);
			}
		}
		[Serializable]
		public class OpenGLRendererSetting : RendererSetting
		{
			public double PolygonSize = 1.0;

			public OpenGLRendererSetting(double polygonSize, Color backColor) : base(backColor)
			{
				PolygonSize = polygonSize;
			}
			public static explicit operator global::syreMex.Data.OpenGLRendererSetting(OpenGLRendererSetting setting)
			{
				// CompulsionSizeFit, UseProgrammableShader and AntiAlias start false in the
				// result.
				return new global::syreMex.Data.OpenGLRendererSetting(setting.PolygonSize, setting.BackColor);
			}
		}

		[Serializable]
		public class GDIMaterialData : MaterialData
		{
			public KeyFrame[] Point;
			public KeyFrame[] Size;
			public KeyFrame[] Radian;
			public KeyFrame[] Anchor;

			public GDIMaterialData(MaterialData data)
			{
				this.Parent = data.Parent;
				this.EnableExpression = data.EnableExpression;
				this.Expression = data.Expression;
			}

			public static explicit operator global::syreMex.Data.GDIMaterialData(GDIMaterialData data)
			{
				// The upcast picks MaterialData's operator for the base fields; the tracks are
				// then shared by reference.
				global::syreMex.Data.GDIMaterialData materialData = new global::syreMex.Data.GDIMaterialData((global::syreMex.Data.MaterialData)(MaterialData)data);
				materialData.Point = data.Point;
				materialData.Size = data.Size;
				materialData.Radian = data.Radian;
				materialData.Anchor = data.Anchor;
				return materialData;
			}
		}
		[Serializable]
		public class Ex2DMaterialData : MaterialData
		{
			public KeyFrame[] Blend;
			public KeyFrame[] Point;
			public KeyFrame[] Size;
			public KeyFrame[] Radian;
			public KeyFrame[] Anchor;
			public KeyFrame[] Interpolation;

			public Ex2DMaterialData(MaterialData data)
			{
				this.Parent = data.Parent;
				this.EnableExpression = data.EnableExpression;
				this.Expression = data.Expression;
			}

			public static explicit operator global::syreMex.Data.Ex2DMaterialData(Ex2DMaterialData data)
			{
				global::syreMex.Data.Ex2DMaterialData materialData = new global::syreMex.Data.Ex2DMaterialData((global::syreMex.Data.MaterialData)(MaterialData)data);
				materialData.Blend = data.Blend;
				materialData.Point = data.Point;
				materialData.Size = data.Size;
				materialData.Radian = data.Radian;
				materialData.Anchor = data.Anchor;
				materialData.Interpolation = data.Interpolation;
				return materialData;
			}
		}
		[Serializable]
		public class OpenGLMaterialData : MaterialData
		{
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

			public static explicit operator global::syreMex.Data.OpenGLMaterialData(OpenGLMaterialData data)
			{
				global::syreMex.Data.OpenGLMaterialData materialData = new global::syreMex.Data.OpenGLMaterialData((global::syreMex.Data.MaterialData)(MaterialData)data);
				materialData.Anchor = data.Anchor;
				materialData.Point = data.Point;
				materialData.Size = data.Size;
				materialData.Radian = data.Radian;
				return materialData;
			}
		}
		[Serializable]
		public class OpenGLCameraMaterialData : MaterialData
		{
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

			public static explicit operator global::syreMex.Data.OpenGLCameraMaterialData(OpenGLCameraMaterialData data)
			{
				global::syreMex.Data.OpenGLCameraMaterialData materialData = new global::syreMex.Data.OpenGLCameraMaterialData((global::syreMex.Data.MaterialData)(MaterialData)data);
				materialData.Point = data.Point;
				materialData.Target = data.Target;
				materialData.Radian = data.Radian;
				materialData.Option = data.Option;
				materialData.Size = data.Size;
				return materialData;
			}
		}
		[Serializable]
		public class AudioMaterialData : MaterialData
		{
			public KeyFrame[] Right;
			public KeyFrame[] Left;

			public AudioMaterialData(MaterialData data)
			{
				this.Parent = data.Parent;
				this.EnableExpression = data.EnableExpression;
				this.Expression = data.Expression;
			}

			public static explicit operator global::syreMex.Data.AudioMaterialData(AudioMaterialData data)
			{
				global::syreMex.Data.AudioMaterialData materialData = new global::syreMex.Data.AudioMaterialData((global::syreMex.Data.MaterialData)(MaterialData)data);
				materialData.Right = data.Right;
				materialData.Left = data.Left;
				return materialData;
			}
		}

		[Serializable]
		public class ProjectSetting
		{
			public SelectedRenderer Renderer;
			public Size ProjectSize = new Size();
			public string ProjectName = "";
			public string ProjectPath = "";

			public int Time;
			public long ProjectCode;
			public double FrameRate;

			public RendererSetting RendererSetting;

			public static explicit operator global::syreMex.Data.ProjectSetting(ProjectSetting setting)
			{
				global::syreMex.Data.ProjectSetting projectSetting = new global::syreMex.Data.ProjectSetting();
				projectSetting.Renderer = (global::syreMex.Data.SelectedRenderer)setting.Renderer;
				projectSetting.ProjectSize = setting.ProjectSize;
				projectSetting.ProjectName = setting.ProjectName;
				projectSetting.ProjectPath = setting.ProjectPath;
				projectSetting.Time = setting.Time;
				projectSetting.ProjectCode = setting.ProjectCode;
				projectSetting.FrameRate = setting.FrameRate;

				// Non-GDI settings are treated as OpenGL, as in the forward conversion, so any
				// other type throws InvalidCastException.
				if (setting.RendererSetting is GDIRendererSetting)
					projectSetting.RendererSetting = (global::syreMex.Data.GDIRendererSetting)(GDIRendererSetting)setting.RendererSetting;
				else
					projectSetting.RendererSetting = (global::syreMex.Data.OpenGLRendererSetting)(OpenGLRendererSetting)setting.RendererSetting;

				return projectSetting;
			}

		}
	}
}
