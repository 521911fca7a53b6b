/*
 * Defines the editor's in-memory project model and writes it to, or reads it from, numbered file
 * formats. A ProjectData holds inputs, compositions and timelines. Each TimeLineData owns one
 * MaterialData subclass, an array of EffectData and a SpecialData dictionary. Explicit operators
 * turn the current classes into their counterparts in the VersionN namespaces, walking down the
 * object graph so that one cast on ProjectData converts everything below it. DataController.Save
 * converts the project, serializes it to bytes, wraps the bytes in a DataBox stamped with the
 * format number and serializes that box to the file. Load reads the box, picks the class by that
 * number and casts the result back to ProjectData.
 */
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
	/// <summary>
	/// Conversions between formats cast this enum by its integer value (GDI 0, OpenGL 1, Ex2D 2),
	/// so reordering the members would change what existing saved files mean.
	/// </summary>
	[Flags]
	[Serializable]
	public enum SelectedRenderer
	{
		GDI,
		OpenGL,
		Ex2D,
	}
	/// <summary>
	/// Each timeline conversion casts this into the target format's FrameInterpolation by integer
	/// value: None 0, Mix 1, Seamless 2.
	/// </summary>
	[Flags]
	[Serializable]
	public enum FrameInterpolation
	{
		None,
		Mix,
		Seamless
	}

	/// <summary>
	/// One effect on a timeline: its keyframe dictionary, enabled state, Turn, code and an optional
	/// expression. Every operator copies each field into the same-shaped class of the target
	/// format. Property goes across as Propertys and is assigned, not copied, so the two objects
	/// share one dictionary and its keyframe arrays.
	/// </summary>
	[Serializable]
	public class EffectData
	{
		/// <summary>
		/// Keyed by property name; each value is that property's keyframe array.
		/// </summary>
		public Dictionary<string, KeyFrame[]> Property;
		public string EffectName = "";
		public bool Enable = true;
		public int Turn;

		public int EffectCode;
		public ExpressionData Expression;
		public bool EnableExpression;

		/// <summary>
		/// Format 1 keeps every field of an effect. The expression goes through ExpressionData's
		/// own operator, which drops EnableAdvanced because format 1 has no such field.
		/// </summary>
		public static explicit operator Version1.EffectData(EffectData data) 
		{
			var effectData = new Version1.EffectData();
			effectData.EffectName = data.EffectName;
			effectData.Enable = data.Enable;
			effectData.Propertys = data.Property;
			effectData.Turn = data.Turn;
			effectData.EffectCode = data.EffectCode;
			// The expression is converted into a new object rather than shared. A null Expression
			// throws here, because the ExpressionData operator reads its fields directly.
			effectData.Expression = (Version1.ExpressionData)data.Expression;
			effectData.EnableExpression = data.EnableExpression;

			return effectData;
		}

		/// <summary>
		/// Formats 2 to 9 mirror format 1 field for field. Only ExpressionData's operator decides
		/// how much of the expression survives.
		/// </summary>
		public static explicit operator Version2.EffectData(EffectData data)
		{
			var effectData = new Version2.EffectData();
			effectData.EffectName = data.EffectName;
			effectData.Enable = data.Enable;
			effectData.Propertys = data.Property;
			effectData.Turn = data.Turn;
			effectData.EffectCode = data.EffectCode;
			effectData.Expression = (Version2.ExpressionData)data.Expression;
			effectData.EnableExpression = data.EnableExpression;
			return effectData;
		}

		public static explicit operator Version3.EffectData(EffectData data)
		{
			var effectData = new Version3.EffectData();
			effectData.EffectName = data.EffectName;
			effectData.Enable = data.Enable;
			effectData.Propertys = data.Property;
			effectData.Turn = data.Turn;
			effectData.EffectCode = data.EffectCode;
			effectData.Expression = (Version3.ExpressionData)data.Expression;
			effectData.EnableExpression = data.EnableExpression;
			return effectData;
		}

		public static explicit operator Version4.EffectData(EffectData data)
		{
			var effectData = new Version4.EffectData();
			effectData.EffectName = data.EffectName;
			effectData.Enable = data.Enable;
			effectData.Propertys = data.Property;
			effectData.Turn = data.Turn;
			effectData.EffectCode = data.EffectCode;
			effectData.Expression = (Version4.ExpressionData)data.Expression;
			effectData.EnableExpression = data.EnableExpression;
			return effectData;
		}

		public static explicit operator Version5.EffectData(EffectData data)
		{
			var effectData = new Version5.EffectData();
			effectData.EffectName = data.EffectName;
			effectData.Enable = data.Enable;
			effectData.Propertys = data.Property;
			effectData.Turn = data.Turn;
			effectData.EffectCode = data.EffectCode;
			effectData.Expression = (Version5.ExpressionData)data.Expression;
			effectData.EnableExpression = data.EnableExpression;
			return effectData;
		}

		public static explicit operator Version6.EffectData(EffectData data)
		{
			var effectData = new Version6.EffectData();
			effectData.EffectName = data.EffectName;
			effectData.Enable = data.Enable;
			effectData.Propertys = data.Property;
			effectData.Turn = data.Turn;
			effectData.EffectCode = data.EffectCode;
			effectData.Expression = (Version6.ExpressionData)data.Expression;
			effectData.EnableExpression = data.EnableExpression;
			return effectData;
		}

		public static explicit operator Version7.EffectData(EffectData data)
		{
			var effectData = new Version7.EffectData();
			effectData.EffectName = data.EffectName;
			effectData.Enable = data.Enable;
			effectData.Propertys = data.Property;
			effectData.Turn = data.Turn;
			effectData.EffectCode = data.EffectCode;
			effectData.Expression = (Version7.ExpressionData)data.Expression;
			effectData.EnableExpression = data.EnableExpression;
			return effectData;
		}

		public static explicit operator Version8.EffectData(EffectData data)
		{
			var effectData = new Version8.EffectData();
			effectData.EffectName = data.EffectName;
			effectData.Enable = data.Enable;
			effectData.Propertys = data.Property;
			effectData.Turn = data.Turn;
			effectData.EffectCode = data.EffectCode;
			effectData.Expression = (Version8.ExpressionData)data.Expression;
			effectData.EnableExpression = data.EnableExpression;
			return effectData;
		}

		public static explicit operator Version9.EffectData(EffectData data)
		{
			var effectData = new Version9.EffectData();
			effectData.EffectName = data.EffectName;
			effectData.Enable = data.Enable;
			effectData.Propertys = data.Property;
			effectData.Turn = data.Turn;
			effectData.EffectCode = data.EffectCode;
			effectData.Expression = (Version9.ExpressionData)data.Expression;
			effectData.EnableExpression = data.EnableExpression;
			return effectData;
		}

		/// <summary>
		/// Format 10 is the only target whose expression also keeps EnableAdvanced.
		/// </summary>
		public static explicit operator Version10.EffectData(EffectData data)
		{
			var effectData = new Version10.EffectData();
			effectData.EffectName = data.EffectName;
			effectData.Enable = data.Enable;
			effectData.Propertys = data.Property;
			effectData.Turn = data.Turn;
			effectData.EffectCode = data.EffectCode;
			effectData.Expression = (Version10.ExpressionData)data.Expression;
			effectData.EnableExpression = data.EnableExpression;
			return effectData;
		}
	}
	/// <summary>
	/// A source registered in the project, named by file and plugin, with a list of child records.
	/// Conversions exist only to format 1 and format 10, the two formats DataController.Save can
	/// write.
	/// </summary>
	[Serializable]
	public class InputData
	{
		public string Filename = "";
		public string PluginName = "";
		public List<InputChildData> ChildrenData;

		/// <summary>
		/// Format 1 has no children, so ChildrenData is not carried across. The format-1 operator
		/// back to this class rebuilds it as an empty list.
		/// </summary>
		public static explicit operator Version1.InputData(InputData data)
		{

			var inputData = new Version1.InputData();
			inputData.Filename = data.Filename;
			inputData.PluginName = data.PluginName;

			return inputData;
		}

		public static explicit operator Version10.InputData(InputData data)
		{
			var inputData = new Version10.InputData();
			inputData.Filename = data.Filename;
			inputData.PluginName = data.PluginName;
			// A fresh list is built, so the format-10 object does not share its list with this
			// one. Each child is converted by InputChildData's own operator.
			inputData.ChildrenData = new List<Version10.InputChildData>();
			// The loop enumerates ChildrenData directly, so the field has to be set. Inputs
			// converted up from format 1 always arrive with an empty list, which this loop leaves
			// empty.
			foreach (var child in data.ChildrenData)
			{
				inputData.ChildrenData.Add((Version10.InputChildData)child);
			}
			return inputData;
		}
	}
	/// <summary>
	/// Four strings and a flag that the operators copy into each format's ExpressionData. Formats 1
	/// to 9 receive only the four strings, through their four-argument constructor. Format 10 also
	/// receives EnableAdvanced.
	/// </summary>
	[Serializable]
	public class ExpressionData
	{
		public string Main = "";
		public string Method = "";
		public string UsingNamespace = "";
		public string Reference = "";
		public bool EnableAdvanced;

		/// <summary>
		/// Chains to the four-argument constructor first, then sets the flag. The four-argument
		/// form leaves EnableAdvanced false.
		/// </summary>
		public ExpressionData(string main, string method, string usingNamespace, string reference, bool enableAdvanced)
			: this(main, method, usingNamespace, reference)
		{
			EnableAdvanced = enableAdvanced;
		}

		/// <summary>
		/// These are the only constructors, so any code that builds an ExpressionData must pass all
		/// four strings. The "" field initializers are overwritten, so a null argument stays null.
		/// </summary>
		public ExpressionData(string main, string method, string usingNamespace, string reference)
		{
			Main = main;
			Method = method;
			UsingNamespace = usingNamespace;
			Reference = reference;
		}

		/// <summary>
		/// Formats 1 to 9 have no EnableAdvanced, so it is lost here. The format-1 operator back to
		/// this class, for instance, rebuilds the object with the flag false.
		/// </summary>
		public static explicit operator Version1.ExpressionData(ExpressionData data)
		{
			return new Version1.ExpressionData(data.Main, data.Method, data.UsingNamespace, data.Reference);
		}

		public static explicit operator Version2.ExpressionData(ExpressionData data)
		{
			return new Version2.ExpressionData(data.Main, data.Method, data.UsingNamespace, data.Reference);
		}

		public static explicit operator Version3.ExpressionData(ExpressionData data)
		{
			return new Version3.ExpressionData(data.Main, data.Method, data.UsingNamespace, data.Reference);
		}

		public static explicit operator Version4.ExpressionData(ExpressionData data)
		{
			return new Version4.ExpressionData(data.Main, data.Method, data.UsingNamespace, data.Reference);
		}

		public static explicit operator Version5.ExpressionData(ExpressionData data)
		{
			return new Version5.ExpressionData(data.Main, data.Method, data.UsingNamespace, data.Reference);
		}

		public static explicit operator Version6.ExpressionData(ExpressionData data)
		{
			return new Version6.ExpressionData(data.Main, data.Method, data.UsingNamespace, data.Reference);
		}

		public static explicit operator Version7.ExpressionData(ExpressionData data)
		{
			return new Version7.ExpressionData(data.Main, data.Method, data.UsingNamespace, data.Reference);
		}

		public static explicit operator Version8.ExpressionData(ExpressionData data)
		{
			return new Version8.ExpressionData(data.Main, data.Method, data.UsingNamespace, data.Reference);
		}

		public static explicit operator Version9.ExpressionData(ExpressionData data)
		{
			return new Version9.ExpressionData(data.Main, data.Method, data.UsingNamespace, data.Reference);
		}

		/// <summary>
		/// The only conversion that passes EnableAdvanced across.
		/// </summary>
		public static explicit operator Version10.ExpressionData(ExpressionData data)
		{
			return new Version10.ExpressionData(data.Main, data.Method, data.UsingNamespace, data.Reference, data.EnableAdvanced);
		}
	}
	/// <summary>
	/// Common base for timeline materials: Parent, EnableExpression and an optional Expression.
	/// Parent starts at -1, and every conversion copies it unchanged. Subclasses add keyframe
	/// tracks and copy these three base fields in their constructors.
	/// </summary>
	[Serializable]
	public class MaterialData
	{
		public int Parent = -1;
		public bool EnableExpression;
		public ExpressionData Expression;

		/// <summary>
		/// Converts only the base fields. The subclass operators below reach this operator through
		/// a (MaterialData) upcast to build their base part.
		/// </summary>
		public static explicit operator Version1.MaterialData(MaterialData data) {
			var materialData = new Version1.MaterialData();
			materialData.Parent = data.Parent;
			materialData.EnableExpression = data.EnableExpression;
			materialData.Expression = (Version1.ExpressionData)data.Expression;
			return materialData;
		}

		public static explicit operator Version2.MaterialData(MaterialData data)
		{
			var materialData = new Version2.MaterialData();
			materialData.Parent = data.Parent;
			materialData.EnableExpression = data.EnableExpression;
			materialData.Expression = (Version2.ExpressionData)data.Expression;
			return materialData;
		}

		public static explicit operator Version3.MaterialData(MaterialData data)
		{
			var materialData = new Version3.MaterialData();
			materialData.Parent = data.Parent;
			materialData.EnableExpression = data.EnableExpression;
			materialData.Expression = (Version3.ExpressionData)data.Expression;
			return materialData;
		}

		public static explicit operator Version4.MaterialData(MaterialData data)
		{
			var materialData = new Version4.MaterialData();
			materialData.Parent = data.Parent;
			materialData.EnableExpression = data.EnableExpression;
			materialData.Expression = (Version4.ExpressionData)data.Expression;
			return materialData;
		}

		public static explicit operator Version5.MaterialData(MaterialData data)
		{
			var materialData = new Version5.MaterialData();
			materialData.Parent = data.Parent;
			materialData.EnableExpression = data.EnableExpression;
			materialData.Expression = (Version5.ExpressionData)data.Expression;
			return materialData;
		}

		public static explicit operator Version6.MaterialData(MaterialData data)
		{
			var materialData = new Version6.MaterialData();
			materialData.Parent = data.Parent;
			materialData.EnableExpression = data.EnableExpression;
			materialData.Expression = (Version6.ExpressionData)data.Expression;
			return materialData;
		}

		public static explicit operator Version7.MaterialData(MaterialData data)
		{
			var materialData = new Version7.MaterialData();
			materialData.Parent = data.Parent;
			materialData.EnableExpression = data.EnableExpression;
			materialData.Expression = (Version7.ExpressionData)data.Expression;
			return materialData;
		}

		public static explicit operator Version8.MaterialData(MaterialData data)
		{
			var materialData = new Version8.MaterialData();
			materialData.Parent = data.Parent;
			materialData.EnableExpression = data.EnableExpression;
			materialData.Expression = (Version8.ExpressionData)data.Expression;
			return materialData;
		}

		public static explicit operator Version9.MaterialData(MaterialData data)
		{
			var materialData = new Version9.MaterialData();
			materialData.Parent = data.Parent;
			materialData.EnableExpression = data.EnableExpression;
			materialData.Expression = (Version9.ExpressionData)data.Expression;
			return materialData;
		}

		public static explicit operator Version10.MaterialData(MaterialData data)
		{
			var materialData = new Version10.MaterialData();
			materialData.Parent = data.Parent;
			materialData.EnableExpression = data.EnableExpression;
			materialData.Expression = (Version10.ExpressionData)data.Expression;
			return materialData;
		}
	}
	/// <summary>
	/// Renderer options shared by every back end; only BackColor lives here. Copy is virtual, so a
	/// caller holding the base type gets a new object of the same subclass with the same values.
	/// </summary>
	[Serializable]
	public class RendererSetting
	{
		/// <summary>
		/// Color is a struct, so assignments and Copy duplicate the value instead of sharing it.
		/// </summary>
		public Color BackColor = new Color();

		public RendererSetting(Color backColor)
		{
			BackColor = backColor;
		}

		/// <summary>
		/// Base copy. Each subclass overrides it so that its extra fields survive copying.
		/// </summary>
		public virtual RendererSetting Copy()
		{
			return new RendererSetting(BackColor);
		}
	}
	/// <summary>
	/// GDI options: the background color plus VibrationSuppression. Formats 1 to 7 receive only the
	/// color; formats 8 to 10 also receive VibrationSuppression.
	/// </summary>
	[Serializable]
	public class GDIRendererSetting : RendererSetting
	{
		public bool VibrationSuppression;

		/// <summary>
		/// The one-argument form leaves VibrationSuppression false.
		/// </summary>
		public GDIRendererSetting(Color backColor) : base(backColor) { }
		public GDIRendererSetting(Color backColor, bool vibrationSuppression) : base(backColor)
		{
			VibrationSuppression = vibrationSuppression;
		}

		/// <summary>
		/// Returns a GDIRendererSetting typed as the base, so the subclass and its flag survive
		/// copying.
		/// </summary>
		public override RendererSetting Copy()
		{
			return new GDIRendererSetting(BackColor, VibrationSuppression);
		}

		/// <summary>
		/// Formats 1 to 7 get only BackColor; VibrationSuppression is dropped.
		/// </summary>
		public static explicit operator Version1.GDIRendererSetting(GDIRendererSetting setting) {
			return new Version1.GDIRendererSetting(setting.BackColor);
		}

		public static explicit operator Version2.GDIRendererSetting(GDIRendererSetting setting)
		{
			return new Version2.GDIRendererSetting(setting.BackColor);
		}

		public static explicit operator Version3.GDIRendererSetting(GDIRendererSetting setting)
		{
			return new Version3.GDIRendererSetting(setting.BackColor);
		}

		public static explicit operator Version4.GDIRendererSetting(GDIRendererSetting setting)
		{
			return new Version4.GDIRendererSetting(setting.BackColor);
		}

		public static explicit operator Version5.GDIRendererSetting(GDIRendererSetting setting)
		{
			return new Version5.GDIRendererSetting(setting.BackColor);
		}

		public static explicit operator Version6.GDIRendererSetting(GDIRendererSetting setting)
		{
			return new Version6.GDIRendererSetting(setting.BackColor);
		}

		public static explicit operator Version7.GDIRendererSetting(GDIRendererSetting setting)
		{
			return new Version7.GDIRendererSetting(setting.BackColor);
		}

		public static explicit operator Version8.GDIRendererSetting(GDIRendererSetting setting)
		{
			// From format 8 on, VibrationSuppression is carried across.
			return new Version8.GDIRendererSetting(setting.BackColor, setting.VibrationSuppression);
		}

		public static explicit operator Version9.GDIRendererSetting(GDIRendererSetting setting)
		{
			return new Version9.GDIRendererSetting(setting.BackColor, setting.VibrationSuppression);
		}

		public static explicit operator Version10.GDIRendererSetting(GDIRendererSetting setting)
		{
			return new Version10.GDIRendererSetting(setting.BackColor, setting.VibrationSuppression);
		}
	}

	/// <summary>
	/// OpenGL options. Newer formats keep more fields: 1 to 4 take PolygonSize and BackColor, 5
	/// adds CompulsionSizeFit, 6 to 8 add UseProgrammableShader, and 9 and 10 add AntiAlias.
	/// </summary>
	[Serializable]
	public class OpenGLRendererSetting : RendererSetting
	{
		/// <summary>
		/// The 1.0 default is always replaced, because both constructors assign PolygonSize.
		/// </summary>
		public double PolygonSize = 1.0;
		public bool CompulsionSizeFit;
		public bool UseProgrammableShader;
		public bool AntiAlias;

		public OpenGLRendererSetting(double polygonSize, Color backColor) : base(backColor)
		{ 
			PolygonSize = polygonSize;
		}

		/// <summary>
		/// Chains to the two-argument constructor for size and color, then sets the three flags.
		/// Note that backColor is the third parameter here, not the second.
		/// </summary>
		public OpenGLRendererSetting(double polygonSize, bool csf, Color backColor, bool shader, bool anti) : this(polygonSize, backColor)
		{
			CompulsionSizeFit = csf;
			UseProgrammableShader = shader;
			AntiAlias = anti;
		}

		public override RendererSetting Copy()
		{
			// Passes all five values in constructor order, so the copy keeps every flag.
			return new OpenGLRendererSetting(PolygonSize, CompulsionSizeFit, BackColor, UseProgrammableShader, AntiAlias);
		}

		/// <summary>
		/// Formats 1 to 4 take only size and color; the three flags are dropped.
		/// </summary>
		public static explicit operator Version1.OpenGLRendererSetting(OpenGLRendererSetting setting) {
			return new Version1.OpenGLRendererSetting(setting.PolygonSize, setting.BackColor);
		}

		public static explicit operator Version2.OpenGLRendererSetting(OpenGLRendererSetting setting)
		{
			return new Version2.OpenGLRendererSetting(setting.PolygonSize, setting.BackColor);
		}

		public static explicit operator Version3.OpenGLRendererSetting(OpenGLRendererSetting setting)
		{
			return new Version3.OpenGLRendererSetting(setting.PolygonSize, setting.BackColor);
		}

		public static explicit operator Version4.OpenGLRendererSetting(OpenGLRendererSetting setting)
		{
			return new Version4.OpenGLRendererSetting(setting.PolygonSize, setting.BackColor);
		}

		/// <summary>
		/// Format 5 adds CompulsionSizeFit.
		/// </summary>
		public static explicit operator Version5.OpenGLRendererSetting(OpenGLRendererSetting setting)
		{
			return new Version5.OpenGLRendererSetting(setting.PolygonSize, setting.CompulsionSizeFit, setting.BackColor);
		}

		/// <summary>
		/// Formats 6 to 8 add UseProgrammableShader but not AntiAlias.
		/// </summary>
		public static explicit operator Version6.OpenGLRendererSetting(OpenGLRendererSetting setting)
		{
			return new Version6.OpenGLRendererSetting(setting.PolygonSize, setting.CompulsionSizeFit, setting.BackColor, setting.UseProgrammableShader);
		}

		public static explicit operator Version7.OpenGLRendererSetting(OpenGLRendererSetting setting)
		{
			return new Version7.OpenGLRendererSetting(setting.PolygonSize, setting.CompulsionSizeFit, setting.BackColor, setting.UseProgrammableShader);
		}

		public static explicit operator Version8.OpenGLRendererSetting(OpenGLRendererSetting setting)
		{
			return new Version8.OpenGLRendererSetting(setting.PolygonSize, setting.CompulsionSizeFit, setting.BackColor, setting.UseProgrammableShader);
		}

		/// <summary>
		/// Formats 9 and 10 keep all five values.
		/// </summary>
		public static explicit operator Version9.OpenGLRendererSetting(OpenGLRendererSetting setting)
		{
			return new Version9.OpenGLRendererSetting(setting.PolygonSize, setting.CompulsionSizeFit, setting.BackColor, setting.UseProgrammableShader, setting.AntiAlias);
		}

		public static explicit operator Version10.OpenGLRendererSetting(OpenGLRendererSetting setting)
		{
			return new Version10.OpenGLRendererSetting(setting.PolygonSize, setting.CompulsionSizeFit, setting.BackColor, setting.UseProgrammableShader, setting.AntiAlias);
		}
	}

	/// <summary>
	/// Material with four keyframe tracks for the GDI renderer. Each conversion builds the target's
	/// base part through MaterialData's operator, then assigns the track arrays by reference.
	/// </summary>
	[Serializable]
	public class GDIMaterialData : MaterialData
	{
		public KeyFrame[] Point;
		public KeyFrame[] Size;
		public KeyFrame[] Radian;
		public KeyFrame[] Anchor;

		/// <summary>
		/// Takes the base values from an existing MaterialData. The Expression object is shared,
		/// not copied, and the track arrays start null.
		/// </summary>
		public GDIMaterialData(MaterialData data)
		{
			this.Parent = data.Parent;
			this.EnableExpression = data.EnableExpression;
			this.Expression = data.Expression;
		}

		public static explicit operator Version1.GDIMaterialData(GDIMaterialData data) {
			// The upcast to MaterialData selects the base-class operator, which converts Parent,
			// EnableExpression and Expression. Its result feeds the target format's
			// GDIMaterialData constructor.
			var materialData = new Version1.GDIMaterialData((Version1.MaterialData)(MaterialData)data);
			// The keyframe arrays are assigned, not copied, so the source and the converted object
			// share them.
			materialData.Point = data.Point;
			materialData.Size = data.Size;
			materialData.Radian = data.Radian;
			materialData.Anchor = data.Anchor;
			return materialData;
		}

		public static explicit operator Version2.GDIMaterialData(GDIMaterialData data)
		{
			var materialData = new Version2.GDIMaterialData((Version2.MaterialData)(MaterialData)data);
			materialData.Point = data.Point;
			materialData.Size = data.Size;
			materialData.Radian = data.Radian;
			materialData.Anchor = data.Anchor;
			return materialData;
		}

		public static explicit operator Version3.GDIMaterialData(GDIMaterialData data)
		{
			var materialData = new Version3.GDIMaterialData((Version3.MaterialData)(MaterialData)data);
			materialData.Point = data.Point;
			materialData.Size = data.Size;
			materialData.Radian = data.Radian;
			materialData.Anchor = data.Anchor;
			return materialData;
		}

		public static explicit operator Version4.GDIMaterialData(GDIMaterialData data)
		{
			var materialData = new Version4.GDIMaterialData((Version4.MaterialData)(MaterialData)data);
			materialData.Point = data.Point;
			materialData.Size = data.Size;
			materialData.Radian = data.Radian;
			materialData.Anchor = data.Anchor;
			return materialData;
		}

		public static explicit operator Version5.GDIMaterialData(GDIMaterialData data)
		{
			var materialData = new Version5.GDIMaterialData((Version5.MaterialData)(MaterialData)data);
			materialData.Point = data.Point;
			materialData.Size = data.Size;
			materialData.Radian = data.Radian;
			materialData.Anchor = data.Anchor;
			return materialData;
		}

		public static explicit operator Version6.GDIMaterialData(GDIMaterialData data)
		{
			var materialData = new Version6.GDIMaterialData((Version6.MaterialData)(MaterialData)data);
			materialData.Point = data.Point;
			materialData.Size = data.Size;
			materialData.Radian = data.Radian;
			materialData.Anchor = data.Anchor;
			return materialData;
		}

		public static explicit operator Version7.GDIMaterialData(GDIMaterialData data)
		{
			var materialData = new Version7.GDIMaterialData((Version7.MaterialData)(MaterialData)data);
			materialData.Point = data.Point;
			materialData.Size = data.Size;
			materialData.Radian = data.Radian;
			materialData.Anchor = data.Anchor;
			return materialData;
		}

		public static explicit operator Version8.GDIMaterialData(GDIMaterialData data)
		{
			var materialData = new Version8.GDIMaterialData((Version8.MaterialData)(MaterialData)data);
			materialData.Point = data.Point;
			materialData.Size = data.Size;
			materialData.Radian = data.Radian;
			materialData.Anchor = data.Anchor;
			return materialData;
		}

		public static explicit operator Version9.GDIMaterialData(GDIMaterialData data)
		{
			var materialData = new Version9.GDIMaterialData((Version9.MaterialData)(MaterialData)data);
			materialData.Point = data.Point;
			materialData.Size = data.Size;
			materialData.Radian = data.Radian;
			materialData.Anchor = data.Anchor;
			return materialData;
		}

		public static explicit operator Version10.GDIMaterialData(GDIMaterialData data)
		{
			var materialData = new Version10.GDIMaterialData((Version10.MaterialData)(MaterialData)data);
			materialData.Point = data.Point;
			materialData.Size = data.Size;
			materialData.Radian = data.Radian;
			materialData.Anchor = data.Anchor;
			return materialData;
		}
	}
	/// <summary>
	/// Material for the Ex2D renderer with six keyframe tracks, including Blend and Interpolation.
	/// It is built and converted exactly like GDIMaterialData.
	/// </summary>
	[Serializable]
	public class Ex2DMaterialData : MaterialData
	{
		public KeyFrame[] Blend;
		public KeyFrame[] Point;
		public KeyFrame[] Size;
		public KeyFrame[] Radian;
		public KeyFrame[] Anchor;
		public KeyFrame[] Interpolation;

		/// <summary>
		/// Copies the base fields and shares the Expression object; all six tracks start null.
		/// </summary>
		public Ex2DMaterialData(MaterialData data)
		{
			this.Parent = data.Parent;
			this.EnableExpression = data.EnableExpression;
			this.Expression = data.Expression;
		}

		public static explicit operator Version1.Ex2DMaterialData(Ex2DMaterialData data) {
			// The base part comes from MaterialData's operator through the upcast. The six track
			// arrays are then shared by reference.
			var materialData = new Version1.Ex2DMaterialData((Version1.MaterialData)(MaterialData)data);
			materialData.Blend = data.Blend;
			materialData.Point = data.Point;
			materialData.Size = data.Size;
			materialData.Radian = data.Radian;
			materialData.Anchor = data.Anchor;
			materialData.Interpolation = data.Interpolation;
			return materialData;
		}

		public static explicit operator Version2.Ex2DMaterialData(Ex2DMaterialData data)
		{
			var materialData = new Version2.Ex2DMaterialData((Version2.MaterialData)(MaterialData)data);
			materialData.Blend = data.Blend;
			materialData.Point = data.Point;
			materialData.Size = data.Size;
			materialData.Radian = data.Radian;
			materialData.Anchor = data.Anchor;
			materialData.Interpolation = data.Interpolation;
			return materialData;
		}

		public static explicit operator Version3.Ex2DMaterialData(Ex2DMaterialData data)
		{
			var materialData = new Version3.Ex2DMaterialData((Version3.MaterialData)(MaterialData)data);
			materialData.Blend = data.Blend;
			materialData.Point = data.Point;
			materialData.Size = data.Size;
			materialData.Radian = data.Radian;
			materialData.Anchor = data.Anchor;
			materialData.Interpolation = data.Interpolation;
			return materialData;
		}

		public static explicit operator Version4.Ex2DMaterialData(Ex2DMaterialData data)
		{
			var materialData = new Version4.Ex2DMaterialData((Version4.MaterialData)(MaterialData)data);
			materialData.Blend = data.Blend;
			materialData.Point = data.Point;
			materialData.Size = data.Size;
			materialData.Radian = data.Radian;
			materialData.Anchor = data.Anchor;
			materialData.Interpolation = data.Interpolation;
			return materialData;
		}

		public static explicit operator Version5.Ex2DMaterialData(Ex2DMaterialData data)
		{
			var materialData = new Version5.Ex2DMaterialData((Version5.MaterialData)(MaterialData)data);
			materialData.Blend = data.Blend;
			materialData.Point = data.Point;
			materialData.Size = data.Size;
			materialData.Radian = data.Radian;
			materialData.Anchor = data.Anchor;
			materialData.Interpolation = data.Interpolation;
			return materialData;
		}

		public static explicit operator Version6.Ex2DMaterialData(Ex2DMaterialData data)
		{
			var materialData = new Version6.Ex2DMaterialData((Version6.MaterialData)(MaterialData)data);
			materialData.Blend = data.Blend;
			materialData.Point = data.Point;
			materialData.Size = data.Size;
			materialData.Radian = data.Radian;
			materialData.Anchor = data.Anchor;
			materialData.Interpolation = data.Interpolation;
			return materialData;
		}

		public static explicit operator Version7.Ex2DMaterialData(Ex2DMaterialData data)
		{
			var materialData = new Version7.Ex2DMaterialData((Version7.MaterialData)(MaterialData)data);
			materialData.Blend = data.Blend;
			materialData.Point = data.Point;
			materialData.Size = data.Size;
			materialData.Radian = data.Radian;
			materialData.Anchor = data.Anchor;
			materialData.Interpolation = data.Interpolation;
			return materialData;
		}

		public static explicit operator Version8.Ex2DMaterialData(Ex2DMaterialData data)
		{
			var materialData = new Version8.Ex2DMaterialData((Version8.MaterialData)(MaterialData)data);
			materialData.Blend = data.Blend;
			materialData.Point = data.Point;
			materialData.Size = data.Size;
			materialData.Radian = data.Radian;
			materialData.Anchor = data.Anchor;
			materialData.Interpolation = data.Interpolation;
			return materialData;
		}

		public static explicit operator Version9.Ex2DMaterialData(Ex2DMaterialData data)
		{
			var materialData = new Version9.Ex2DMaterialData((Version9.MaterialData)(MaterialData)data);
			materialData.Blend = data.Blend;
			materialData.Point = data.Point;
			materialData.Size = data.Size;
			materialData.Radian = data.Radian;
			materialData.Anchor = data.Anchor;
			materialData.Interpolation = data.Interpolation;
			return materialData;
		}

		public static explicit operator Version10.Ex2DMaterialData(Ex2DMaterialData data)
		{
			var materialData = new Version10.Ex2DMaterialData((Version10.MaterialData)(MaterialData)data);
			materialData.Blend = data.Blend;
			materialData.Point = data.Point;
			materialData.Size = data.Size;
			materialData.Radian = data.Radian;
			materialData.Anchor = data.Anchor;
			materialData.Interpolation = data.Interpolation;
			return materialData;
		}
	}
	/// <summary>
	/// Material for the OpenGL renderer with Anchor, Point, Size and Radian tracks. Conversions
	/// handle it the same way as the GDI material.
	/// </summary>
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
			// The base is converted through the upcast; the four tracks are assigned by reference.
			var materialData = new Version1.OpenGLMaterialData((Version1.MaterialData)(MaterialData)data);
			materialData.Anchor = data.Anchor;
			materialData.Point = data.Point;
			materialData.Size = data.Size;
			materialData.Radian = data.Radian;
			return materialData;
		}

		public static explicit operator Version2.OpenGLMaterialData(OpenGLMaterialData data)
		{
			var materialData = new Version2.OpenGLMaterialData((Version2.MaterialData)(MaterialData)data);
			materialData.Anchor = data.Anchor;
			materialData.Point = data.Point;
			materialData.Size = data.Size;
			materialData.Radian = data.Radian;
			return materialData;
		}

		public static explicit operator Version3.OpenGLMaterialData(OpenGLMaterialData data)
		{
			var materialData = new Version3.OpenGLMaterialData((Version3.MaterialData)(MaterialData)data);
			materialData.Anchor = data.Anchor;
			materialData.Point = data.Point;
			materialData.Size = data.Size;
			materialData.Radian = data.Radian;
			return materialData;
		}

		public static explicit operator Version4.OpenGLMaterialData(OpenGLMaterialData data)
		{
			var materialData = new Version4.OpenGLMaterialData((Version4.MaterialData)(MaterialData)data);
			materialData.Anchor = data.Anchor;
			materialData.Point = data.Point;
			materialData.Size = data.Size;
			materialData.Radian = data.Radian;
			return materialData;
		}

		public static explicit operator Version5.OpenGLMaterialData(OpenGLMaterialData data)
		{
			var materialData = new Version5.OpenGLMaterialData((Version5.MaterialData)(MaterialData)data);
			materialData.Anchor = data.Anchor;
			materialData.Point = data.Point;
			materialData.Size = data.Size;
			materialData.Radian = data.Radian;
			return materialData;
		}

		public static explicit operator Version6.OpenGLMaterialData(OpenGLMaterialData data)
		{
			var materialData = new Version6.OpenGLMaterialData((Version6.MaterialData)(MaterialData)data);
			materialData.Anchor = data.Anchor;
			materialData.Point = data.Point;
			materialData.Size = data.Size;
			materialData.Radian = data.Radian;
			return materialData;
		}

		public static explicit operator Version7.OpenGLMaterialData(OpenGLMaterialData data)
		{
			var materialData = new Version7.OpenGLMaterialData((Version7.MaterialData)(MaterialData)data);
			materialData.Anchor = data.Anchor;
			materialData.Point = data.Point;
			materialData.Size = data.Size;
			materialData.Radian = data.Radian;
			return materialData;
		}

		public static explicit operator Version8.OpenGLMaterialData(OpenGLMaterialData data)
		{
			var materialData = new Version8.OpenGLMaterialData((Version8.MaterialData)(MaterialData)data);
			materialData.Anchor = data.Anchor;
			materialData.Point = data.Point;
			materialData.Size = data.Size;
			materialData.Radian = data.Radian;
			return materialData;
		}

		public static explicit operator Version9.OpenGLMaterialData(OpenGLMaterialData data)
		{
			var materialData = new Version9.OpenGLMaterialData((Version9.MaterialData)(MaterialData)data);
			materialData.Anchor = data.Anchor;
			materialData.Point = data.Point;
			materialData.Size = data.Size;
			materialData.Radian = data.Radian;
			return materialData;
		}

		public static explicit operator Version10.OpenGLMaterialData(OpenGLMaterialData data)
		{
			var materialData = new Version10.OpenGLMaterialData((Version10.MaterialData)(MaterialData)data);
			materialData.Anchor = data.Anchor;
			materialData.Point = data.Point;
			materialData.Size = data.Size;
			materialData.Radian = data.Radian;
			return materialData;
		}
	}
	/// <summary>
	/// OpenGL camera material with Point, Target, Radian, Option and Size tracks. Conversions
	/// handle it like the other materials.
	/// </summary>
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
			// The base is converted through the upcast; all five tracks are shared with the
			// source.
			var materialData = new Version1.OpenGLCameraMaterialData((Version1.MaterialData)(MaterialData)data);
			materialData.Point = data.Point;
			materialData.Target = data.Target;
			materialData.Radian = data.Radian;
			materialData.Option = data.Option;
			materialData.Size = data.Size;
			return materialData;
		}

		public static explicit operator Version2.OpenGLCameraMaterialData(OpenGLCameraMaterialData data)
		{
			var materialData = new Version2.OpenGLCameraMaterialData((Version2.MaterialData)(MaterialData)data);
			materialData.Point = data.Point;
			materialData.Target = data.Target;
			materialData.Radian = data.Radian;
			materialData.Option = data.Option;
			materialData.Size = data.Size;
			return materialData;
		}

		public static explicit operator Version3.OpenGLCameraMaterialData(OpenGLCameraMaterialData data)
		{
			var materialData = new Version3.OpenGLCameraMaterialData((Version3.MaterialData)(MaterialData)data);
			materialData.Point = data.Point;
			materialData.Target = data.Target;
			materialData.Radian = data.Radian;
			materialData.Option = data.Option;
			materialData.Size = data.Size;
			return materialData;
		}

		public static explicit operator Version4.OpenGLCameraMaterialData(OpenGLCameraMaterialData data)
		{
			var materialData = new Version4.OpenGLCameraMaterialData((Version4.MaterialData)(MaterialData)data);
			materialData.Point = data.Point;
			materialData.Target = data.Target;
			materialData.Radian = data.Radian;
			materialData.Option = data.Option;
			materialData.Size = data.Size;
			return materialData;
		}

		public static explicit operator Version5.OpenGLCameraMaterialData(OpenGLCameraMaterialData data)
		{
			var materialData = new Version5.OpenGLCameraMaterialData((Version5.MaterialData)(MaterialData)data);
			materialData.Point = data.Point;
			materialData.Target = data.Target;
			materialData.Radian = data.Radian;
			materialData.Option = data.Option;
			materialData.Size = data.Size;
			return materialData;
		}

		public static explicit operator Version6.OpenGLCameraMaterialData(OpenGLCameraMaterialData data)
		{
			var materialData = new Version6.OpenGLCameraMaterialData((Version6.MaterialData)(MaterialData)data);
			materialData.Point = data.Point;
			materialData.Target = data.Target;
			materialData.Radian = data.Radian;
			materialData.Option = data.Option;
			materialData.Size = data.Size;
			return materialData;
		}

		public static explicit operator Version7.OpenGLCameraMaterialData(OpenGLCameraMaterialData data)
		{
			var materialData = new Version7.OpenGLCameraMaterialData((Version7.MaterialData)(MaterialData)data);
			materialData.Point = data.Point;
			materialData.Target = data.Target;
			materialData.Radian = data.Radian;
			materialData.Option = data.Option;
			materialData.Size = data.Size;
			return materialData;
		}

		public static explicit operator Version8.OpenGLCameraMaterialData(OpenGLCameraMaterialData data)
		{
			var materialData = new Version8.OpenGLCameraMaterialData((Version8.MaterialData)(MaterialData)data);
			materialData.Point = data.Point;
			materialData.Target = data.Target;
			materialData.Radian = data.Radian;
			materialData.Option = data.Option;
			materialData.Size = data.Size;
			return materialData;
		}

		public static explicit operator Version9.OpenGLCameraMaterialData(OpenGLCameraMaterialData data)
		{
			var materialData = new Version9.OpenGLCameraMaterialData((Version9.MaterialData)(MaterialData)data);
			materialData.Point = data.Point;
			materialData.Target = data.Target;
			materialData.Radian = data.Radian;
			materialData.Option = data.Option;
			materialData.Size = data.Size;
			return materialData;
		}

		public static explicit operator Version10.OpenGLCameraMaterialData(OpenGLCameraMaterialData data)
		{
			var materialData = new Version10.OpenGLCameraMaterialData((Version10.MaterialData)(MaterialData)data);
			materialData.Point = data.Point;
			materialData.Target = data.Target;
			materialData.Radian = data.Radian;
			materialData.Option = data.Option;
			materialData.Size = data.Size;
			return materialData;
		}
	}
	/// <summary>
	/// Audio material with Right and Left keyframe tracks. It is also the type every timeline
	/// conversion falls back to when no other material test matches.
	/// </summary>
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
			// The base is converted through the upcast; both channel tracks are shared by
			// reference.
			var materialData = new Version1.AudioMaterialData((Version1.MaterialData)(MaterialData)data);
			materialData.Right = data.Right;
			materialData.Left = data.Left;
			return materialData;
		}

		public static explicit operator Version2.AudioMaterialData(AudioMaterialData data)
		{
			var materialData = new Version2.AudioMaterialData((Version2.MaterialData)(MaterialData)data);
			materialData.Right = data.Right;
			materialData.Left = data.Left;
			return materialData;
		}

		public static explicit operator Version3.AudioMaterialData(AudioMaterialData data)
		{
			var materialData = new Version3.AudioMaterialData((Version3.MaterialData)(MaterialData)data);
			materialData.Right = data.Right;
			materialData.Left = data.Left;
			return materialData;
		}

		public static explicit operator Version4.AudioMaterialData(AudioMaterialData data)
		{
			var materialData = new Version4.AudioMaterialData((Version4.MaterialData)(MaterialData)data);
			materialData.Right = data.Right;
			materialData.Left = data.Left;
			return materialData;
		}

		public static explicit operator Version5.AudioMaterialData(AudioMaterialData data)
		{
			var materialData = new Version5.AudioMaterialData((Version5.MaterialData)(MaterialData)data);
			materialData.Right = data.Right;
			materialData.Left = data.Left;
			return materialData;
		}

		public static explicit operator Version6.AudioMaterialData(AudioMaterialData data)
		{
			var materialData = new Version6.AudioMaterialData((Version6.MaterialData)(MaterialData)data);
			materialData.Right = data.Right;
			materialData.Left = data.Left;
			return materialData;
		}

		public static explicit operator Version7.AudioMaterialData(AudioMaterialData data)
		{
			var materialData = new Version7.AudioMaterialData((Version7.MaterialData)(MaterialData)data);
			materialData.Right = data.Right;
			materialData.Left = data.Left;
			return materialData;
		}

		public static explicit operator Version8.AudioMaterialData(AudioMaterialData data)
		{
			var materialData = new Version8.AudioMaterialData((Version8.MaterialData)(MaterialData)data);
			materialData.Right = data.Right;
			materialData.Left = data.Left;
			return materialData;
		}

		public static explicit operator Version9.AudioMaterialData(AudioMaterialData data)
		{
			var materialData = new Version9.AudioMaterialData((Version9.MaterialData)(MaterialData)data);
			materialData.Right = data.Right;
			materialData.Left = data.Left;
			return materialData;
		}

		public static explicit operator Version10.AudioMaterialData(AudioMaterialData data)
		{
			var materialData = new Version10.AudioMaterialData((Version10.MaterialData)(MaterialData)data);
			materialData.Right = data.Right;
			materialData.Left = data.Left;
			return materialData;
		}
	}
	/// <summary>
	/// One clip on a timeline: its material, its effect stack, extra objects in SpecialData, and
	/// placement integers and flags. Each conversion builds the target format's TimeLineData,
	/// converts the material by its runtime type, converts each effect and copies the scalar fields
	/// that format has.
	/// </summary>
	[Serializable]
	public class TimeLineData
	{
		public MaterialData Material;
		public EffectData[] Effects;
		/// <summary>
		/// Values are plain objects. Conversions to format 6 and later rebuild this dictionary,
		/// converting TextMaterialData values (and, for format 10, ShadowCopyMaterialData). Every
		/// other value passes through as the same object.
		/// </summary>
		public Dictionary<string, object> SpecialData;

		public string ParentFilename = "";
		public string ParentPluginName = "";
		public string Filename = "";
		public string PluginName = "";
		public string TimelineName = "";
		public bool Enable = true;
		public FrameInterpolation Interpolation;
		public int MediaPosition;
		public long InputCode;

		public int StartPosition;
		public int EndPosition;
		public int Duration;
		public int Turn;

		public int TimelineCode;
		public bool Reverse;
		public bool Shy;
		public bool FixPoint;
		public bool SlipPoint;

		public static explicit operator Version1.TimeLineData(TimeLineData data) {
			var timeLineData = new Version1.TimeLineData();

			// Picks the material operator by runtime type; format 1 has no composition-material
			// branches. Whatever is left is cast to AudioMaterialData, which throws
			// InvalidCastException for any other type. A null Material throws once the audio
			// operator reads its fields.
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

			// Effects must be non-null. The new array has the same length and order, and each
			// element goes through EffectData's operator; an empty array gives an empty array.
			Version1.EffectData[] effects = new Version1.EffectData[data.Effects.Length];

			for (int i = 0; i < effects.Length; i++)
			{
				effects[i] = (Version1.EffectData)data.Effects[i];
			}

			timeLineData.Effects = effects;
			// A numeric enum cast, so Mix (1) stays 1 in the target's enum.
			timeLineData.Interpolation = (Version1.FrameInterpolation)data.Interpolation;
			// Format 1 has no parent names, InputCode, Shy, FixPoint, SlipPoint or SpecialData, so
			// those values are not written.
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

		public static explicit operator Version2.TimeLineData(TimeLineData data)
		{
			var timeLineData = new Version2.TimeLineData();

			// From format 2 on, the three composition material kinds get their own branches. Each
			// is tested right after the plain material of the same renderer.
			if (data.Material is GDIMaterialData)
				timeLineData.Material = (Version2.GDIMaterialData)(GDIMaterialData)data.Material;
			else if (data.Material is GDICompositionMaterialData)
				timeLineData.Material = (Version2.GDICompositionMaterialData)(GDICompositionMaterialData)data.Material;
			else if (data.Material is Ex2DMaterialData)
				timeLineData.Material = (Version2.Ex2DMaterialData)(Ex2DMaterialData)data.Material;
			else if (data.Material is Ex2DCompositionMaterialData)
				timeLineData.Material = (Version2.Ex2DCompositionMaterialData)(Ex2DCompositionMaterialData)data.Material;
			else if (data.Material is OpenGLMaterialData)
				timeLineData.Material = (Version2.OpenGLMaterialData)(OpenGLMaterialData)data.Material;
			else if (data.Material is OpenGLCompositionMaterialData)
				timeLineData.Material = (Version2.OpenGLCompositionMaterialData)(OpenGLCompositionMaterialData)data.Material;
			else if (data.Material is OpenGLCameraMaterialData)
				timeLineData.Material = (Version2.OpenGLCameraMaterialData)(OpenGLCameraMaterialData)data.Material;
			else
				timeLineData.Material = (Version2.AudioMaterialData)(AudioMaterialData)data.Material;

			Version2.EffectData[] effects = new Version2.EffectData[data.Effects.Length];
			for (int i = 0; i < effects.Length; i++)
			{
				effects[i] = (Version2.EffectData)data.Effects[i];
			}

			timeLineData.Effects = effects;
			timeLineData.Interpolation = (Version2.FrameInterpolation)data.Interpolation;
			// Format 2 adds the parent names, InputCode and Shy to what format 1 keeps.
			timeLineData.ParentFilename = data.ParentFilename;
			timeLineData.ParentPluginName = data.ParentPluginName;
			timeLineData.Filename = data.Filename;
			timeLineData.PluginName = data.PluginName;
			timeLineData.TimelineName = data.TimelineName;
			timeLineData.InputCode = data.InputCode;
			timeLineData.MediaPosition = data.MediaPosition;
			timeLineData.StartPosition = data.StartPosition;
			timeLineData.EndPosition = data.EndPosition;
			timeLineData.Duration = data.Duration;
			timeLineData.Turn = data.Turn;
			timeLineData.TimelineCode = data.TimelineCode;
			timeLineData.Enable = data.Enable;
			timeLineData.Reverse = data.Reverse;
			timeLineData.Shy = data.Shy;

			return timeLineData;
		}

		public static explicit operator Version3.TimeLineData(TimeLineData data)
		{
			var timeLineData = new Version3.TimeLineData();

			if (data.Material is GDIMaterialData)
				timeLineData.Material = (Version3.GDIMaterialData)(GDIMaterialData)data.Material;
			else if (data.Material is GDICompositionMaterialData)
				timeLineData.Material = (Version3.GDICompositionMaterialData)(GDICompositionMaterialData)data.Material;
			else if (data.Material is Ex2DMaterialData)
				timeLineData.Material = (Version3.Ex2DMaterialData)(Ex2DMaterialData)data.Material;
			else if (data.Material is Ex2DCompositionMaterialData)
				timeLineData.Material = (Version3.Ex2DCompositionMaterialData)(Ex2DCompositionMaterialData)data.Material;
			else if (data.Material is OpenGLMaterialData)
				timeLineData.Material = (Version3.OpenGLMaterialData)(OpenGLMaterialData)data.Material;
			else if (data.Material is OpenGLCompositionMaterialData)
				timeLineData.Material = (Version3.OpenGLCompositionMaterialData)(OpenGLCompositionMaterialData)data.Material;
			else if (data.Material is OpenGLCameraMaterialData)
				timeLineData.Material = (Version3.OpenGLCameraMaterialData)(OpenGLCameraMaterialData)data.Material;
			else
				timeLineData.Material = (Version3.AudioMaterialData)(AudioMaterialData)data.Material;

			Version3.EffectData[] effects = new Version3.EffectData[data.Effects.Length];
			for (int i = 0; i < effects.Length; i++)
			{
				effects[i] = (Version3.EffectData)data.Effects[i];
			}

			timeLineData.Effects = effects;
			timeLineData.Interpolation = (Version3.FrameInterpolation)data.Interpolation;
			timeLineData.ParentFilename = data.ParentFilename;
			timeLineData.ParentPluginName = data.ParentPluginName;
			timeLineData.Filename = data.Filename;
			timeLineData.PluginName = data.PluginName;
			timeLineData.TimelineName = data.TimelineName;
			timeLineData.InputCode = data.InputCode;
			timeLineData.MediaPosition = data.MediaPosition;
			timeLineData.StartPosition = data.StartPosition;
			timeLineData.EndPosition = data.EndPosition;
			timeLineData.Duration = data.Duration;
			timeLineData.Turn = data.Turn;
			timeLineData.TimelineCode = data.TimelineCode;
			timeLineData.Enable = data.Enable;
			timeLineData.Reverse = data.Reverse;
			timeLineData.Shy = data.Shy;
			// Formats 3 to 5 also keep FixPoint and SlipPoint; otherwise they match format 2.
			timeLineData.FixPoint = data.FixPoint;
			timeLineData.SlipPoint = data.SlipPoint;

			return timeLineData;
		}

		public static explicit operator Version4.TimeLineData(TimeLineData data)
		{
			var timeLineData = new Version4.TimeLineData();

			if (data.Material is GDIMaterialData)
				timeLineData.Material = (Version4.GDIMaterialData)(GDIMaterialData)data.Material;
			else if (data.Material is GDICompositionMaterialData)
				timeLineData.Material = (Version4.GDICompositionMaterialData)(GDICompositionMaterialData)data.Material;
			else if (data.Material is Ex2DMaterialData)
				timeLineData.Material = (Version4.Ex2DMaterialData)(Ex2DMaterialData)data.Material;
			else if (data.Material is Ex2DCompositionMaterialData)
				timeLineData.Material = (Version4.Ex2DCompositionMaterialData)(Ex2DCompositionMaterialData)data.Material;
			else if (data.Material is OpenGLMaterialData)
				timeLineData.Material = (Version4.OpenGLMaterialData)(OpenGLMaterialData)data.Material;
			else if (data.Material is OpenGLCompositionMaterialData)
				timeLineData.Material = (Version4.OpenGLCompositionMaterialData)(OpenGLCompositionMaterialData)data.Material;
			else if (data.Material is OpenGLCameraMaterialData)
				timeLineData.Material = (Version4.OpenGLCameraMaterialData)(OpenGLCameraMaterialData)data.Material;
			else
				timeLineData.Material = (Version4.AudioMaterialData)(AudioMaterialData)data.Material;

			Version4.EffectData[] effects = new Version4.EffectData[data.Effects.Length];
			for (int i = 0; i < effects.Length; i++)
			{
				effects[i] = (Version4.EffectData)data.Effects[i];
			}

			timeLineData.Effects = effects;
			timeLineData.Interpolation = (Version4.FrameInterpolation)data.Interpolation;
			timeLineData.ParentFilename = data.ParentFilename;
			timeLineData.ParentPluginName = data.ParentPluginName;
			timeLineData.Filename = data.Filename;
			timeLineData.PluginName = data.PluginName;
			timeLineData.TimelineName = data.TimelineName;
			timeLineData.InputCode = data.InputCode;
			timeLineData.MediaPosition = data.MediaPosition;
			timeLineData.StartPosition = data.StartPosition;
			timeLineData.EndPosition = data.EndPosition;
			timeLineData.Duration = data.Duration;
			timeLineData.Turn = data.Turn;
			timeLineData.TimelineCode = data.TimelineCode;
			timeLineData.Enable = data.Enable;
			timeLineData.Reverse = data.Reverse;
			timeLineData.Shy = data.Shy;
			timeLineData.FixPoint = data.FixPoint;
			timeLineData.SlipPoint = data.SlipPoint;

			return timeLineData;
		}

		public static explicit operator Version5.TimeLineData(TimeLineData data)
		{
			var timeLineData = new Version5.TimeLineData();

			if (data.Material is GDIMaterialData)
				timeLineData.Material = (Version5.GDIMaterialData)(GDIMaterialData)data.Material;
			else if (data.Material is GDICompositionMaterialData)
				timeLineData.Material = (Version5.GDICompositionMaterialData)(GDICompositionMaterialData)data.Material;
			else if (data.Material is Ex2DMaterialData)
				timeLineData.Material = (Version5.Ex2DMaterialData)(Ex2DMaterialData)data.Material;
			else if (data.Material is Ex2DCompositionMaterialData)
				timeLineData.Material = (Version5.Ex2DCompositionMaterialData)(Ex2DCompositionMaterialData)data.Material;
			else if (data.Material is OpenGLMaterialData)
				timeLineData.Material = (Version5.OpenGLMaterialData)(OpenGLMaterialData)data.Material;
			else if (data.Material is OpenGLCompositionMaterialData)
				timeLineData.Material = (Version5.OpenGLCompositionMaterialData)(OpenGLCompositionMaterialData)data.Material;
			else if (data.Material is OpenGLCameraMaterialData)
				timeLineData.Material = (Version5.OpenGLCameraMaterialData)(OpenGLCameraMaterialData)data.Material;
			else
				timeLineData.Material = (Version5.AudioMaterialData)(AudioMaterialData)data.Material;

			Version5.EffectData[] effects = new Version5.EffectData[data.Effects.Length];
			for (int i = 0; i < effects.Length; i++)
			{
				effects[i] = (Version5.EffectData)data.Effects[i];
			}

			timeLineData.Effects = effects;
			timeLineData.Interpolation = (Version5.FrameInterpolation)data.Interpolation;
			timeLineData.ParentFilename = data.ParentFilename;
			timeLineData.ParentPluginName = data.ParentPluginName;
			timeLineData.Filename = data.Filename;
			timeLineData.PluginName = data.PluginName;
			timeLineData.TimelineName = data.TimelineName;
			timeLineData.InputCode = data.InputCode;
			timeLineData.MediaPosition = data.MediaPosition;
			timeLineData.StartPosition = data.StartPosition;
			timeLineData.EndPosition = data.EndPosition;
			timeLineData.Duration = data.Duration;
			timeLineData.Turn = data.Turn;
			timeLineData.TimelineCode = data.TimelineCode;
			timeLineData.Enable = data.Enable;
			timeLineData.Reverse = data.Reverse;
			timeLineData.Shy = data.Shy;
			timeLineData.FixPoint = data.FixPoint;
			timeLineData.SlipPoint = data.SlipPoint;

			return timeLineData;
		}

		public static explicit operator Version6.TimeLineData(TimeLineData data)
		{
			var timeLineData = new Version6.TimeLineData();

			// Format 6 is the first with SpecialData, which is rebuilt into a fresh dictionary.
			// The source dictionary must be non-null; timelines converted from format 1 carry an
			// empty one.
			timeLineData.SpecialData = new Dictionary<string, object>();
			foreach (var special in data.SpecialData)
			{
				// A TextMaterialData is converted into the target's class. Any other value is
				// added as the same object, so source and result share it.
				if (special.Value is TextMaterialData)
					timeLineData.SpecialData.Add(special.Key, (Version6.TextMaterialData)(TextMaterialData)special.Value);
				else
					timeLineData.SpecialData.Add(special.Key, special.Value);
			}

			// Same material dispatch as formats 2 to 5.
			if (data.Material is GDIMaterialData)
				timeLineData.Material = (Version6.GDIMaterialData)(GDIMaterialData)data.Material;
			else if (data.Material is GDICompositionMaterialData)
				timeLineData.Material = (Version6.GDICompositionMaterialData)(GDICompositionMaterialData)data.Material;
			else if (data.Material is Ex2DMaterialData)
				timeLineData.Material = (Version6.Ex2DMaterialData)(Ex2DMaterialData)data.Material;
			else if (data.Material is Ex2DCompositionMaterialData)
				timeLineData.Material = (Version6.Ex2DCompositionMaterialData)(Ex2DCompositionMaterialData)data.Material;
			else if (data.Material is OpenGLMaterialData)
				timeLineData.Material = (Version6.OpenGLMaterialData)(OpenGLMaterialData)data.Material;
			else if (data.Material is OpenGLCompositionMaterialData)
				timeLineData.Material = (Version6.OpenGLCompositionMaterialData)(OpenGLCompositionMaterialData)data.Material;
			else if (data.Material is OpenGLCameraMaterialData)
				timeLineData.Material = (Version6.OpenGLCameraMaterialData)(OpenGLCameraMaterialData)data.Material;
			else
				timeLineData.Material = (Version6.AudioMaterialData)(AudioMaterialData)data.Material;

			Version6.EffectData[] effects = new Version6.EffectData[data.Effects.Length];
			for (int i = 0; i < effects.Length; i++)
			{
				effects[i] = (Version6.EffectData)data.Effects[i];
			}

			timeLineData.Effects = effects;
			timeLineData.Interpolation = (Version6.FrameInterpolation)data.Interpolation;
			timeLineData.ParentFilename = data.ParentFilename;
			timeLineData.ParentPluginName = data.ParentPluginName;
			timeLineData.Filename = data.Filename;
			timeLineData.PluginName = data.PluginName;
			timeLineData.TimelineName = data.TimelineName;
			timeLineData.InputCode = data.InputCode;
			timeLineData.MediaPosition = data.MediaPosition;
			timeLineData.StartPosition = data.StartPosition;
			timeLineData.EndPosition = data.EndPosition;
			timeLineData.Duration = data.Duration;
			timeLineData.Turn = data.Turn;
			timeLineData.TimelineCode = data.TimelineCode;
			timeLineData.Enable = data.Enable;
			timeLineData.Reverse = data.Reverse;
			timeLineData.Shy = data.Shy;
			timeLineData.FixPoint = data.FixPoint;
			timeLineData.SlipPoint = data.SlipPoint;

			return timeLineData;
		}

		public static explicit operator Version7.TimeLineData(TimeLineData data)
		{
			var timeLineData = new Version7.TimeLineData();

			timeLineData.SpecialData = new Dictionary<string, object>();
			// Same SpecialData rebuild as format 6; keys are unique because they come from a
			// dictionary, so Add cannot collide.
			foreach (var special in data.SpecialData)
			{
				if (special.Value is TextMaterialData)
					timeLineData.SpecialData.Add(special.Key, (Version7.TextMaterialData)(TextMaterialData)special.Value);
				else
					timeLineData.SpecialData.Add(special.Key, special.Value);
			}

			if (data.Material is GDIMaterialData)
				timeLineData.Material = (Version7.GDIMaterialData)(GDIMaterialData)data.Material;
			else if (data.Material is GDICompositionMaterialData)
				timeLineData.Material = (Version7.GDICompositionMaterialData)(GDICompositionMaterialData)data.Material;
			else if (data.Material is Ex2DMaterialData)
				timeLineData.Material = (Version7.Ex2DMaterialData)(Ex2DMaterialData)data.Material;
			else if (data.Material is Ex2DCompositionMaterialData)
				timeLineData.Material = (Version7.Ex2DCompositionMaterialData)(Ex2DCompositionMaterialData)data.Material;
			else if (data.Material is OpenGLMaterialData)
				timeLineData.Material = (Version7.OpenGLMaterialData)(OpenGLMaterialData)data.Material;
			else if (data.Material is OpenGLCompositionMaterialData)
				timeLineData.Material = (Version7.OpenGLCompositionMaterialData)(OpenGLCompositionMaterialData)data.Material;
			else if (data.Material is OpenGLCameraMaterialData)
				timeLineData.Material = (Version7.OpenGLCameraMaterialData)(OpenGLCameraMaterialData)data.Material;
			else
				timeLineData.Material = (Version7.AudioMaterialData)(AudioMaterialData)data.Material;

			Version7.EffectData[] effects = new Version7.EffectData[data.Effects.Length];
			for (int i = 0; i < effects.Length; i++)
			{
				effects[i] = (Version7.EffectData)data.Effects[i];
			}

			timeLineData.Effects = effects;
			timeLineData.Interpolation = (Version7.FrameInterpolation)data.Interpolation;
			timeLineData.ParentFilename = data.ParentFilename;
			timeLineData.ParentPluginName = data.ParentPluginName;
			timeLineData.Filename = data.Filename;
			timeLineData.PluginName = data.PluginName;
			timeLineData.TimelineName = data.TimelineName;
			timeLineData.InputCode = data.InputCode;
			timeLineData.MediaPosition = data.MediaPosition;
			timeLineData.StartPosition = data.StartPosition;
			timeLineData.EndPosition = data.EndPosition;
			timeLineData.Duration = data.Duration;
			timeLineData.Turn = data.Turn;
			timeLineData.TimelineCode = data.TimelineCode;
			timeLineData.Enable = data.Enable;
			timeLineData.Reverse = data.Reverse;
			timeLineData.Shy = data.Shy;
			timeLineData.FixPoint = data.FixPoint;
			timeLineData.SlipPoint = data.SlipPoint;

			return timeLineData;
		}

		public static explicit operator Version8.TimeLineData(TimeLineData data)
		{
			var timeLineData = new Version8.TimeLineData();

			timeLineData.SpecialData = new Dictionary<string, object>();
			foreach (var special in data.SpecialData)
			{
				// Only TextMaterialData values are converted for format 8.
				if (special.Value is TextMaterialData)
					timeLineData.SpecialData.Add(special.Key, (Version8.TextMaterialData)(TextMaterialData)special.Value);
				else
					timeLineData.SpecialData.Add(special.Key, special.Value);
			}

			if (data.Material is GDIMaterialData)
				timeLineData.Material = (Version8.GDIMaterialData)(GDIMaterialData)data.Material;
			else if (data.Material is GDICompositionMaterialData)
				timeLineData.Material = (Version8.GDICompositionMaterialData)(GDICompositionMaterialData)data.Material;
			else if (data.Material is Ex2DMaterialData)
				timeLineData.Material = (Version8.Ex2DMaterialData)(Ex2DMaterialData)data.Material;
			else if (data.Material is Ex2DCompositionMaterialData)
				timeLineData.Material = (Version8.Ex2DCompositionMaterialData)(Ex2DCompositionMaterialData)data.Material;
			else if (data.Material is OpenGLMaterialData)
				timeLineData.Material = (Version8.OpenGLMaterialData)(OpenGLMaterialData)data.Material;
			else if (data.Material is OpenGLCompositionMaterialData)
				timeLineData.Material = (Version8.OpenGLCompositionMaterialData)(OpenGLCompositionMaterialData)data.Material;
			else if (data.Material is OpenGLCameraMaterialData)
				timeLineData.Material = (Version8.OpenGLCameraMaterialData)(OpenGLCameraMaterialData)data.Material;
			else
				timeLineData.Material = (Version8.AudioMaterialData)(AudioMaterialData)data.Material;

			Version8.EffectData[] effects = new Version8.EffectData[data.Effects.Length];
			for (int i = 0; i < effects.Length; i++)
			{
				effects[i] = (Version8.EffectData)data.Effects[i];
			}

			timeLineData.Effects = effects;
			timeLineData.Interpolation = (Version8.FrameInterpolation)data.Interpolation;
			timeLineData.ParentFilename = data.ParentFilename;
			timeLineData.ParentPluginName = data.ParentPluginName;
			timeLineData.Filename = data.Filename;
			timeLineData.PluginName = data.PluginName;
			timeLineData.TimelineName = data.TimelineName;
			timeLineData.InputCode = data.InputCode;
			timeLineData.MediaPosition = data.MediaPosition;
			timeLineData.StartPosition = data.StartPosition;
			timeLineData.EndPosition = data.EndPosition;
			timeLineData.Duration = data.Duration;
			timeLineData.Turn = data.Turn;
			timeLineData.TimelineCode = data.TimelineCode;
			timeLineData.Enable = data.Enable;
			timeLineData.Reverse = data.Reverse;
			timeLineData.Shy = data.Shy;
			timeLineData.FixPoint = data.FixPoint;
			timeLineData.SlipPoint = data.SlipPoint;

			return timeLineData;
		}

		public static explicit operator Version9.TimeLineData(TimeLineData data)
		{
			var timeLineData = new Version9.TimeLineData();

			timeLineData.SpecialData = new Dictionary<string, object>();
			foreach (var special in data.SpecialData)
			{
				// Format 9 converts SpecialData the same way as formats 6 to 8.
				if (special.Value is TextMaterialData)
					timeLineData.SpecialData.Add(special.Key, (Version9.TextMaterialData)(TextMaterialData)special.Value);
				else
					timeLineData.SpecialData.Add(special.Key, special.Value);
			}

			if (data.Material is GDIMaterialData)
				timeLineData.Material = (Version9.GDIMaterialData)(GDIMaterialData)data.Material;
			else if (data.Material is GDICompositionMaterialData)
				timeLineData.Material = (Version9.GDICompositionMaterialData)(GDICompositionMaterialData)data.Material;
			else if (data.Material is Ex2DMaterialData)
				timeLineData.Material = (Version9.Ex2DMaterialData)(Ex2DMaterialData)data.Material;
			else if (data.Material is Ex2DCompositionMaterialData)
				timeLineData.Material = (Version9.Ex2DCompositionMaterialData)(Ex2DCompositionMaterialData)data.Material;
			else if (data.Material is OpenGLMaterialData)
				timeLineData.Material = (Version9.OpenGLMaterialData)(OpenGLMaterialData)data.Material;
			else if (data.Material is OpenGLCompositionMaterialData)
				timeLineData.Material = (Version9.OpenGLCompositionMaterialData)(OpenGLCompositionMaterialData)data.Material;
			else if (data.Material is OpenGLCameraMaterialData)
				timeLineData.Material = (Version9.OpenGLCameraMaterialData)(OpenGLCameraMaterialData)data.Material;
			else
				timeLineData.Material = (Version9.AudioMaterialData)(AudioMaterialData)data.Material;

			Version9.EffectData[] effects = new Version9.EffectData[data.Effects.Length];
			for (int i = 0; i < effects.Length; i++)
			{
				effects[i] = (Version9.EffectData)data.Effects[i];
			}

			timeLineData.Effects = effects;
			timeLineData.Interpolation = (Version9.FrameInterpolation)data.Interpolation;
			timeLineData.ParentFilename = data.ParentFilename;
			timeLineData.ParentPluginName = data.ParentPluginName;
			timeLineData.Filename = data.Filename;
			timeLineData.PluginName = data.PluginName;
			timeLineData.TimelineName = data.TimelineName;
			timeLineData.InputCode = data.InputCode;
			timeLineData.MediaPosition = data.MediaPosition;
			timeLineData.StartPosition = data.StartPosition;
			timeLineData.EndPosition = data.EndPosition;
			timeLineData.Duration = data.Duration;
			timeLineData.Turn = data.Turn;
			timeLineData.TimelineCode = data.TimelineCode;
			timeLineData.Enable = data.Enable;
			timeLineData.Reverse = data.Reverse;
			timeLineData.Shy = data.Shy;
			timeLineData.FixPoint = data.FixPoint;
			timeLineData.SlipPoint = data.SlipPoint;

			return timeLineData;
		}

		public static explicit operator Version10.TimeLineData(TimeLineData data)
		{
			var timeLineData = new Version10.TimeLineData();

			timeLineData.SpecialData = new Dictionary<string, object>();
			foreach (var special in data.SpecialData)
			{
				// Format 10 also converts ShadowCopyMaterialData values; any other value still
				// passes through unchanged.
				if (special.Value is TextMaterialData)
					timeLineData.SpecialData.Add(special.Key, (Version10.TextMaterialData)(TextMaterialData)special.Value);
				else if (special.Value is ShadowCopyMaterialData)
					timeLineData.SpecialData.Add(special.Key, (Version10.ShadowCopyMaterialData)(ShadowCopyMaterialData)special.Value);
				else
					timeLineData.SpecialData.Add(special.Key, special.Value);
			}

			if (data.Material is GDIMaterialData)
				timeLineData.Material = (Version10.GDIMaterialData)(GDIMaterialData)data.Material;
			else if (data.Material is GDICompositionMaterialData)
				timeLineData.Material = (Version10.GDICompositionMaterialData)(GDICompositionMaterialData)data.Material;
			else if (data.Material is Ex2DMaterialData)
				timeLineData.Material = (Version10.Ex2DMaterialData)(Ex2DMaterialData)data.Material;
			else if (data.Material is Ex2DCompositionMaterialData)
				timeLineData.Material = (Version10.Ex2DCompositionMaterialData)(Ex2DCompositionMaterialData)data.Material;
			else if (data.Material is OpenGLMaterialData)
				timeLineData.Material = (Version10.OpenGLMaterialData)(OpenGLMaterialData)data.Material;
			else if (data.Material is OpenGLCompositionMaterialData)
				timeLineData.Material = (Version10.OpenGLCompositionMaterialData)(OpenGLCompositionMaterialData)data.Material;
			else if (data.Material is OpenGLCameraMaterialData)
				timeLineData.Material = (Version10.OpenGLCameraMaterialData)(OpenGLCameraMaterialData)data.Material;
			else
				timeLineData.Material = (Version10.AudioMaterialData)(AudioMaterialData)data.Material;

			Version10.EffectData[] effects = new Version10.EffectData[data.Effects.Length];
			for (int i = 0; i < effects.Length; i++)
			{
				effects[i] = (Version10.EffectData)data.Effects[i];
			}

			timeLineData.Effects = effects;
			timeLineData.Interpolation = (Version10.FrameInterpolation)data.Interpolation;
			timeLineData.ParentFilename = data.ParentFilename;
			timeLineData.ParentPluginName = data.ParentPluginName;
			timeLineData.Filename = data.Filename;
			timeLineData.PluginName = data.PluginName;
			timeLineData.TimelineName = data.TimelineName;
			timeLineData.InputCode = data.InputCode;
			timeLineData.MediaPosition = data.MediaPosition;
			timeLineData.StartPosition = data.StartPosition;
			timeLineData.EndPosition = data.EndPosition;
			timeLineData.Duration = data.Duration;
			timeLineData.Turn = data.Turn;
			timeLineData.TimelineCode = data.TimelineCode;
			timeLineData.Enable = data.Enable;
			timeLineData.Reverse = data.Reverse;
			timeLineData.Shy = data.Shy;
			timeLineData.FixPoint = data.FixPoint;
			timeLineData.SlipPoint = data.SlipPoint;

			return timeLineData;
		}
	}
	/// <summary>
	/// Project-wide settings used by format 1: renderer, size, name, path, Time, code, frame rate
	/// and renderer options. Only a format-1 operator exists here. The format-10 conversion of
	/// ProjectData does not write this object.
	/// </summary>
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
			// A numeric enum cast, so GDI, OpenGL and Ex2D keep 0, 1 and 2.
			projectSetting.Renderer = (Version1.SelectedRenderer)setting.Renderer;
			// Size is a struct, so it is copied by value.
			projectSetting.ProjectSize = setting.ProjectSize;
			projectSetting.ProjectName = setting.ProjectName;
			projectSetting.ProjectPath = setting.ProjectPath;
			projectSetting.Time = setting.Time;
			projectSetting.ProjectCode = setting.ProjectCode;
			projectSetting.FrameRate = setting.FrameRate;

			// Only GDI is tested; every other setting is treated as OpenGL. A plain
			// RendererSetting therefore throws InvalidCastException, and a null setting throws
			// once the OpenGL operator reads it.
			if (setting.RendererSetting is GDIRendererSetting)
				projectSetting.RendererSetting = (Version1.GDIRendererSetting)(GDIRendererSetting)setting.RendererSetting;
			else
				projectSetting.RendererSetting = (Version1.OpenGLRendererSetting)(OpenGLRendererSetting)setting.RendererSetting;

			return projectSetting;
		}
	}
	/// <summary>
	/// Root of a saved project, carrying the fields of both writable layouts. The format-1
	/// conversion reads Timelines, Inputs and ProjectSetting. The format-10 conversion reads
	/// Compositions, Inputs, Directory, TabTurn and the project name, path and code.
	/// </summary>
	[Serializable]
	public class ProjectData
	{
		/// <summary>
		/// Read only by the format-1 conversion.
		/// </summary>
		public TimeLineData[] Timelines;
		public InputData[] Inputs;
		public ProjectSetting ProjectSetting;

		/// <summary>
		/// Read only by the format-10 conversion.
		/// </summary>
		public CompositionData[] Compositions;
		public DirectoryData Directory;
		public KeyValuePair<long, int>[] TabTurn;
		public string ProjectName = "";
		public string ProjectPath = "";
		public long ProjectCode;

		public static explicit operator Version1.ProjectData(ProjectData data)
		{
			var projectData = new global::syreMex.Data.Version1.ProjectData();

			// Timelines, Inputs and ProjectSetting must be non-null, because their lengths and
			// fields are read without a check.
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
			// ProjectSetting goes through its own format-1 operator, which also converts the
			// renderer settings.
			projectData.ProjectSetting = (Version1.ProjectSetting)data.ProjectSetting;

			return projectData;
		}

		public static explicit operator Version10.ProjectData(ProjectData data)
		{
			var projectData = new Version10.ProjectData();

			// Format 10 stores compositions instead of a flat timeline list, and Timelines and
			// ProjectSetting are not written. Compositions and Inputs must be non-null.
			var Compositions = new Version10.CompositionData[data.Compositions.Length];
			var Inputs = new Version10.InputData[data.Inputs.Length];

			for (int i = 0; i < Compositions.Length; i++)
			{
				Compositions[i] = (Version10.CompositionData)data.Compositions[i];
			}
			for (int i = 0; i < Inputs.Length; i++)
			{
				Inputs[i] = (Version10.InputData)data.Inputs[i];
			}

			projectData.Compositions = Compositions;
			projectData.Inputs = Inputs;
			// Directory goes through DirectoryData's operator. TabTurn is assigned, so both
			// objects share the same array.
			projectData.Directory = (Version10.DirectoryData)data.Directory;
			projectData.TabTurn = data.TabTurn;
			projectData.ProjectName = data.ProjectName;
			projectData.ProjectPath = data.ProjectPath;
			projectData.ProjectCode = data.ProjectCode;

			return projectData;
		}
	}

	/// <summary>
	/// Outer envelope of a project file. Data holds the format-specific project as BinaryFormatter
	/// bytes, and Version names that format, so Load can choose the class before reading Data.
	/// </summary>
	[Serializable]
	public class DataBox
	{
		public byte[] Data;
		public int Version;
	}

	/// <summary>
	/// Saves and loads project files in the two-layer DataBox form. File and read errors are
	/// reported in a message box instead of being thrown to the caller.
	/// </summary>
	public static class DataController
	{
		/// <summary>
		/// Format number used by the one-argument Save; Load accepts 1 through 10.
		/// </summary>
		public static readonly int newVersion = 10;

		/// <summary>
		/// Always writes the newest format, 10.
		/// </summary>
		public static void Save(string path, ProjectData data)
		{
			Save(path, newVersion, data);
		}

		/// <summary>
		/// Serializes in two passes: the converted project into memory, then the DataBox holding
		/// those bytes into the file. The file is opened only after the first pass, so an existing
		/// file is not truncated when a conversion throws.
		/// </summary>
		public static void Save(string path, int version, ProjectData data)
		{
			MemoryStream str = new MemoryStream();
			BinaryFormatter formatter = new BinaryFormatter();
			// Simple style writes assembly names without version data. ProjectBinder's
			// FindAssembly matches by simple name as well, so files still resolve after the
			// assemblies change version.
			formatter.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;

			// Exceptions from the conversion casts happen outside the try block, so they reach the
			// caller instead of the dialog.
			switch (version)
			{
				case 1:
					formatter.Serialize(str, (Version1.ProjectData)data);
					break;
				case 10:
					formatter.Serialize(str, (Version10.ProjectData)data);
					break;
			}

			var box = new DataBox();
			// ToArray copies only the bytes written, not the stream's whole internal buffer.
			box.Data = str.ToArray();
			box.Version = version;

			try
			{
				// FileMode.Create replaces an existing file or creates a new one.
				using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.ReadWrite))
				{
					formatter.Serialize(fs, box);
				}
			}
			catch (System.Exception e)
			{
				// The dialog says that saving failed and appends the exception message. The caller
				// gets no other signal.
				MessageBox.Show("保存に失敗しました。\r\n" + e.Message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
		}

		/// <summary>
		/// Reads the DataBox, deserializes Data with the class that matches box.Version, then casts
		/// that to the current ProjectData through the class's operator. Returns null for a version
		/// outside 1 to 10, and also when any step throws, in which case it first shows an error
		/// dialog.
		/// </summary>
		public static ProjectData Load(string path)
		{
			BinaryFormatter formatter = new BinaryFormatter();
			formatter.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
			// The binder checks every type the stream names, for both the box and the inner
			// project, before that type is used. A type outside the allowed set raises
			// SerializationException, which lands in the catch below.
			formatter.Binder = new ProjectBinder();

			try
			{
				DataBox box = new DataBox();

				using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
				{
					box = (DataBox)formatter.Deserialize(fs);
				}
				// The inner bytes are read with the same formatter, so the same binder applies to
				// them.
				using (MemoryStream str = new MemoryStream(box.Data))
				{

					// Each case deserializes, casts to that format's ProjectData (which throws
					// InvalidCastException if the bytes hold another type), then converts to the
					// current class. For example, a box with Version 1 goes through
					// Version1.ProjectData and becomes a project with one composition.
					switch (box.Version)
					{
						case 1:
							return (ProjectData)(Version1.ProjectData)formatter.Deserialize(str);
						case 2:
							return (ProjectData)(Version2.ProjectData)formatter.Deserialize(str);
						case 3:
							return (ProjectData)(Version3.ProjectData)formatter.Deserialize(str);
						case 4:
							return (ProjectData)(Version4.ProjectData)formatter.Deserialize(str);
						case 5:
							return (ProjectData)(Version5.ProjectData)formatter.Deserialize(str);
						case 6:
							return (ProjectData)(Version6.ProjectData)formatter.Deserialize(str);
						case 7:
							return (ProjectData)(Version7.ProjectData)formatter.Deserialize(str);
						case 8:
							return (ProjectData)(Version8.ProjectData)formatter.Deserialize(str);
						case 9:
							return (ProjectData)(Version9.ProjectData)formatter.Deserialize(str);
						case 10:
							return (ProjectData)(Version10.ProjectData)formatter.Deserialize(str);
						// An unknown version number returns null without a dialog.
						default:
							return null;
					}
				}

			}
			catch (System.Exception e)
			{
				// The dialog says that reading failed and appends the exception message.
				MessageBox.Show("読み込みに失敗しました。\r\n" + e.Message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return null;
			}
		}

		/// <summary>
		/// プロジェクト・ファイルが持つ型(このデータ、SDK とプラグインの型、その配列と List・Dictionary、
		/// System.Drawing の構造体、プリミティブと列挙型)だけを読み込み、ほかの型は例外にします。
		/// </summary>
		sealed class ProjectBinder : System.Runtime.Serialization.SerializationBinder
		{
			/// <summary>
			/// throwOnError is true, so a name that cannot be resolved stops loading with an
			/// exception. A resolved type must then pass Allowed.
			/// </summary>
			public override Type BindToType(string assemblyName, string typeName)
			{
				// The null type resolver lets Type.GetType look up the type name inside the
				// assembly that FindAssembly returns.
				Type type = Type.GetType(typeName + ", " + assemblyName, FindAssembly, null, true);
				if (!Allowed(type))
					throw new System.Runtime.Serialization.SerializationException("プロジェクト・ファイルにない型です: " + type.FullName);
				return type;
			}

			static System.Reflection.Assembly FindAssembly(System.Reflection.AssemblyName name)
			{
				// Prefers an already loaded assembly with the same simple name, ignoring version
				// and key. Assembly.Load runs only when none is loaded.
				return AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name.Name) ?? System.Reflection.Assembly.Load(name);
			}

			/// <summary>
			/// Decides recursively: an array by its element type, a closed generic by its
			/// definition and every type argument. Example: Dictionary&lt;string, KeyFrame[]&gt;
			/// passes, because Dictionary&lt;,&gt; is listed, string is allowed and KeyFrame[]
			/// reduces to KeyFrame in the SDK assembly.
			/// </summary>
			static bool Allowed(Type type)
			{
				if (type.IsArray)
					return Allowed(type.GetElementType());
				if (type.IsGenericType && !type.IsGenericTypeDefinition)
					return Allowed(type.GetGenericTypeDefinition()) && type.GetGenericArguments().All(Allowed);
				// This test must come before the core-library test, which would otherwise refuse
				// int or string. object is allowed so that SpecialData's Dictionary<string,
				// object> passes; the concrete type of each value is still checked when the stream
				// names it.
				if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(object))
					return true;
				// From System.Drawing only structs such as Color and Size pass; classes from that
				// assembly are refused.
				if (type.Assembly == typeof(Color).Assembly)
					return type.IsValueType;
				// From the core library only the List, Dictionary and KeyValuePair definitions
				// pass, plus types whose name ends in EqualityComparer`1. Dictionary serialization
				// writes its comparer, so those comparer types appear in the stream.
				if (type.Assembly == typeof(object).Assembly)
					return type == typeof(List<>) || type == typeof(Dictionary<,>) || type == typeof(KeyValuePair<,>) || type.Name.EndsWith("EqualityComparer`1");
				// Last rule: the assembly holding KeyFrame, or any assembly that refers to it.
				// DataBox and the format classes pass here, since their assembly uses KeyFrame.
				string sdk = typeof(KeyFrame).Assembly.GetName().Name;
				return type.Assembly.GetName().Name == sdk || type.Assembly.GetReferencedAssemblies().Any(a => a.Name == sdk);
			}
		}
	}
}
