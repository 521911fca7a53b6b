using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using syreMex.Plugin;
using syreMex.Plugin.Utils;

namespace syreMex.Data
{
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
	public class EffectData
	{
		public Dictionary<string, KeyFrame[]> Propertys;
		public string EffectName = "";
		public bool Enable = true;
		public int Turn;

		public int EffectCode;
		public ExpressionData Expression;
		public bool EnableExpression;

		public static explicit operator Version1.EffectData(EffectData data) 
		{
			var effectData = new Version1.EffectData();
			effectData.EffectName = data.EffectName;
			effectData.Enable = data.Enable;
			effectData.Propertys = data.Propertys;
			effectData.Turn = data.Turn;
			effectData.EffectCode = data.EffectCode;
			effectData.Expression = (Version1.ExpressionData)data.Expression;
			effectData.EnableExpression = data.EnableExpression;

			return effectData;
		}
	}
	[Serializable]
	public class InputData
	{
		public string Filename = "";
		public string PluginName = "";

		public static explicit operator Version1.InputData(InputData data)
		{

			var inputData = new Version1.InputData();
			inputData.Filename = data.Filename;
			inputData.PluginName = data.PluginName;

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

		public ExpressionData(string main, string method, string usename, string reference)
		{
			Main = main;
			Method = method;
			UsingNamespace = usename;
			Reference = reference;
		}

		public static explicit operator Version1.ExpressionData(ExpressionData data)
		{
			return new Version1.ExpressionData(data.Main, data.Method, data.UsingNamespace, data.Reference);
		}
	}
	[Serializable]
	public class MaterialData
	{
		public int Parent = -1;
		public bool EnableExpression;
		public ExpressionData Expression;

		public static explicit operator Version1.MaterialData(MaterialData data) {
			var materialData = new Version1.MaterialData();
			materialData.Parent = data.Parent;
			materialData.EnableExpression = data.EnableExpression;
			materialData.Expression = (Version1.ExpressionData)data.Expression;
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
	}
	[Serializable]
	public class GDIRendererSetting : RendererSetting
	{
		public GDIRendererSetting(Color backColor) : base(backColor) { }
		public static explicit operator Version1.GDIRendererSetting(GDIRendererSetting setting) {
			return new Version1.GDIRendererSetting(setting.BackColor);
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

		public static explicit operator Version1.OpenGLRendererSetting(OpenGLRendererSetting setting) {
			return new Version1.OpenGLRendererSetting(setting.PolygonSize, setting.BackColor);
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

		public static explicit operator Version1.GDIMaterialData(GDIMaterialData data) {
			var materialData = new Version1.GDIMaterialData((Version1.MaterialData)(MaterialData)data);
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

		public static explicit operator Version1.Ex2DMaterialData(Ex2DMaterialData data) {
			var materialData = new Version1.Ex2DMaterialData((Version1.MaterialData)(MaterialData)data);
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

		public static explicit operator Version1.OpenGLMaterialData(OpenGLMaterialData data) {
			var materialData = new Version1.OpenGLMaterialData((Version1.MaterialData)(MaterialData)data);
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

		public static explicit operator Version1.OpenGLCameraMaterialData(OpenGLCameraMaterialData data) {
			var materialData = new Version1.OpenGLCameraMaterialData((Version1.MaterialData)(MaterialData)data);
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

		public static explicit operator Version1.AudioMaterialData(AudioMaterialData data) {
			var materialData = new Version1.AudioMaterialData((Version1.MaterialData)(MaterialData)data);
			materialData.Right = data.Right;
			materialData.Left = data.Left;
			return materialData;
		}
	}
	[Serializable]
	public class TimeLineData
	{
		public MaterialData Material;
		public EffectData[] Effects;

		public string Filename = "";
		public string PluginName = "";
		public string TimelineName = "";
		public bool Enable = true;
		public FrameInterpolation Interpolation;
		public int MediaPosition;

		public int StartPosition;
		public int EndPosition;
		public int Duration;
		public int Turn;

		public int TimelineCode;
		public bool Reverse;

		public static explicit operator Version1.TimeLineData(TimeLineData data) {
			var timeLineData = new Version1.TimeLineData();

			if (data.Material is GDIMaterialData)
				timeLineData.Material = (Version1.GDIMaterialData)(GDIMaterialData)data.Material;
			else if (data.Material is Ex2DMaterialData)
				timeLineData.Material = (Version1.Ex2DMaterialData)(Ex2DMaterialData)data.Material;
			else if (data.Material is OpenGLMaterialData)
				timeLineData.Material = (Version1.OpenGLMaterialData)(OpenGLMaterialData)data.Material;
			else if (data.Material is OpenGLCameraMaterialData)
				timeLineData.Material = (Version1.OpenGLCameraMaterialData)(OpenGLCameraMaterialData)data.Material;
			else
				timeLineData.Material = (Version1.AudioMaterialData)(AudioMaterialData)data.Material;

			Version1.EffectData[] effects = new Version1.EffectData[data.Effects.Length];

			for (int i = 0; i < effects.Length; i++)
			{
				effects[i] = (Version1.EffectData)data.Effects[i];
			}

			timeLineData.Effects = effects;
			timeLineData.Interpolation = (Version1.FrameInterpolation)data.Interpolation;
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

		public static explicit operator Version1.ProjectSetting(ProjectSetting setting){
			var projectSetting = new Version1.ProjectSetting();
			projectSetting.Renderer = (Version1.SelectedRenderer)setting.Renderer;
			projectSetting.ProjectSize = setting.ProjectSize;
			projectSetting.ProjectName = setting.ProjectName;
			projectSetting.ProjectPath = setting.ProjectPath;
			projectSetting.Time = setting.Time;
			projectSetting.ProjectCode = setting.ProjectCode;
			projectSetting.FrameRate = setting.FrameRate;

			if (setting.RendererSetting is GDIRendererSetting)
				projectSetting.RendererSetting = (Version1.GDIRendererSetting)(GDIRendererSetting)setting.RendererSetting;
			else
				projectSetting.RendererSetting = (Version1.OpenGLRendererSetting)(OpenGLRendererSetting)setting.RendererSetting;

			return projectSetting;
		}
	}
	[Serializable]
	public class ProjectData
	{
		public TimeLineData[] Timelines;
		public InputData[] Inputs;
		public ProjectSetting ProjectSetting;

		public static explicit operator Version1.ProjectData(ProjectData data)
		{
			var projectData = new global::syreMex.Data.Version1.ProjectData();

			var Timelines = new Version1.TimeLineData[data.Timelines.Length];
			var Inputs = new Version1.InputData[data.Inputs.Length];

			for (int i = 0; i < Timelines.Length; i++)
			{
				Timelines[i] = (Version1.TimeLineData)data.Timelines[i];
			}
			for (int i = 0; i < Inputs.Length; i++)
			{
				Inputs[i] = (Version1.InputData)data.Inputs[i];
			}

			projectData.Timelines = Timelines;
			projectData.Inputs = Inputs;
			projectData.ProjectSetting = (Version1.ProjectSetting)data.ProjectSetting;

			return projectData;
		}
	}

	[Serializable]
	public class DataBox
	{
		public byte[] Data;
		public int Version;
	}

	public static class DataController
	{
		public static readonly int newVersion = 1;

		public static void Save(string path, ProjectData data)
		{
			Save(path, newVersion, data);
		}

		public static void Save(string path, int version, ProjectData data)
		{
			MemoryStream str = new MemoryStream();
			BinaryFormatter formatter = new BinaryFormatter();
			formatter.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;

			switch (version)
			{
				case 1:
					formatter.Serialize(str, (Version1.ProjectData)data);
					break;
			}

			var box = new DataBox();
			box.Data = str.ToArray();
			box.Version = version;

			try
			{
				using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.ReadWrite))
				{
					formatter.Serialize(fs, box);
				}
			}
			catch (System.Exception e)
			{
				MessageBox.Show("保存に失敗しました。\r\n" + e.Message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
		}

		public static ProjectData Load(string path)
		{
			BinaryFormatter formatter = new BinaryFormatter();
			formatter.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;

			try
			{
				DataBox box = new DataBox();

				using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
				{
					box = (DataBox)formatter.Deserialize(fs);
				}
				using (MemoryStream str = new MemoryStream(box.Data))
				{

					switch (box.Version)
					{
						case 1:
							return (ProjectData)(Version1.ProjectData)formatter.Deserialize(str);
						default:
							return null;
					}
				}

			}
			catch (System.Exception)
			{
				return null;
			}
		}
	}
}
