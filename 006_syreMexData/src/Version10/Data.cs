/*
 * Declares the Version10 records for effects, directories, inputs, expressions, materials and
 * renderer settings. Each class is marked Serializable and has an explicit conversion to the
 * same-named type under Data. Conversions nest: a composite converts its parts through their own
 * operators. Effects and materials send Expression through the ExpressionData operator,
 * DirectoryData recurses into Children, and InputData walks ChildrenData. Keyframe arrays and
 * property dictionaries are handed across without being rebuilt. Material subclasses first convert
 * themselves as a plain MaterialData and then attach their own keyframe fields. Renderer settings
 * also offer a virtual Copy that keeps the runtime subtype.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using syreMex.Plugin.Utils;

namespace syreMex.Data.Version10
{
	/// <summary>
	/// エフェクトデータを管理するクラスです。
	/// </summary>
	[Serializable]
	public class EffectData
	{
		/// <summary>
		/// エフェクトの名前です。
		/// </summary>
		public string EffectName = "";

		/// <summary>
		/// 効果が有効であるかを判定する値です。
		/// </summary>
		public bool Enable = true;

		/// <summary>
		/// エフェクトのプロパティです。
		/// </summary>
		public Dictionary<string, KeyFrame[]> Propertys;

		/// <summary>
		/// ユーザーが弄る配列順です。
		/// </summary>
		public int Turn;

		/// <summary>
		/// エフェクトの識別コードです。
		/// </summary>
		public int EffectCode;

		/// <summary>
		/// 別形式のエフェクトデータです。
		/// </summary>
		public ExpressionData Expression;

		/// <summary>
		/// 拡張の有効性です。
		/// </summary>
		public bool EnableExpression;

		/// <summary>
		/// Builds a new target one field at a time. The keyframe dictionary crosses under a new
		/// name, Propertys becoming Property, and is not rebuilt here. Expression is converted
		/// through its own operator and must be non-null: a null reaches that operator as its
		/// argument, and reading its fields then throws NullReferenceException.
		/// </summary>
		public static explicit operator Data.EffectData(EffectData data)
		{
            Data.EffectData e = new Data.EffectData();
            e.EffectName = data.EffectName;
            e.Enable = data.Enable;
            e.Property = data.Propertys;
            e.Turn = data.Turn;
            e.EffectCode = data.EffectCode;
			e.Expression = (Data.ExpressionData)data.Expression;
			e.EnableExpression = data.EnableExpression;
			return e;
		}
	}

	/// <summary>
	/// Node of a directory tree whose Children array holds the nested nodes. The conversion copies
	/// Depth and BaseName as stored and does not recompute them from the node's position in the
	/// tree.
	/// </summary>
	[Serializable]
	public class DirectoryData
	{
		/// <summary>
		/// テキスト及びファイル上での名前。
		/// </summary>
		public string Name = "";
		/// <summary>
		/// 親ディレクトリを除いた名前。
		/// </summary>
		public string BaseName = "";
		/// <summary>
		/// 深度。
		/// </summary>
		public int Depth;
		/// <summary>
		/// ユーザーが弄る配列順です。
		/// </summary>
		public int Turn;
		/// <summary>
		/// 子供。
		/// </summary>
		public DirectoryData[] Children;

		/// <summary>
		/// Converts the whole subtree depth-first, because each child goes through this same
		/// operator. A root with two leaf children therefore makes three calls in all. Every node,
		/// leaves included, needs a non-null Children array, empty for a leaf, because its Length
		/// is read before the loop.
		/// </summary>
		public static explicit operator Data.DirectoryData(DirectoryData data)
		{
			Data.DirectoryData d = new Data.DirectoryData();
			d.Name = data.Name;
			d.BaseName = data.BaseName;
			d.Depth = data.Depth;
			d.Turn = data.Turn;
			// The result array has the source's length and index order, so child positions are
			// kept.
			d.Children = new Data.DirectoryData[data.Children.Length];
			for (int i = 0; i < d.Children.Length; i++)
				d.Children[i] = (Data.DirectoryData)data.Children[i];
			return d;
		}
	}

	/// <summary>
	/// プロジェクト内の動画データです。
	/// </summary>
	[Serializable]
	public class InputData
	{
		/// <summary>
		/// ファイル名です。
		/// </summary>
		public string Filename = "";
		/// <summary>
		/// ビデオプラグイン名です。
		/// </summary>
		public string PluginName = "";
		/// <summary>
		/// アイテムのデータです。
		/// </summary>
		public List<InputChildData> ChildrenData;

		/// <summary>
		/// Builds a fresh list and converts each child item in index order, so item order survives.
		/// ChildrenData must be non-null because its Count is read. An empty list yields an empty
		/// list.
		/// </summary>
		public static explicit operator Data.InputData(InputData data)
		{
			Data.InputData i = new Data.InputData();
			i.Filename = data.Filename;
			i.PluginName = data.PluginName;
			i.ChildrenData = new List<Data.InputChildData>();
            for (int j = 0; j < data.ChildrenData.Count; j++)
            {
				i.ChildrenData.Add((Data.InputChildData)data.ChildrenData[j]);
            }
			return i;
		}
	}

	/// <summary>
	/// プロジェクト内の動画データです。
	/// </summary>
	[Serializable]
	public class InputChildData
	{
		/// <summary>
		/// ビデオプラグイン名です。
		/// </summary>
		public string PluginName = "";
		/// <summary>
		/// ビデオのコードです。
		/// </summary>
		public long InputCode;
		/// <summary>
		/// アイテムの種類です。
		/// </summary>
		public MediaType Type;
		/// <summary>
		/// アイテムの名前です。
		/// </summary>
		public string ItemName = "";
		/// <summary>
		/// アイテム内のディレクトリです。
		/// </summary>
		public string ItemDir = "";
		/// <summary>
		/// ユーザーが弄る配列順です。
		/// </summary>
		public int Turn;

		public int Depth;

		/// <summary>
		/// Plain copy of every field, Depth included. No member here needs its own conversion.
		/// </summary>
		public static explicit operator Data.InputChildData(InputChildData data)
		{
			Data.InputChildData d = new Data.InputChildData();
			d.PluginName = data.PluginName;
			d.InputCode = data.InputCode;
			d.Type = data.Type;
			d.ItemName = data.ItemName;
			d.ItemDir = data.ItemDir;
			d.Turn = data.Turn;
			d.Depth = data.Depth;
			return d;
		}
	}

	/// <summary>
	/// Holds the expression switch, its ExpressionData and a named keyframe table. The shadow-copy
	/// and text material types build on it through this constructor.
	/// </summary>
	[Serializable]
	public class InputMaterialData
	{
		public bool EnableExpression;
		public ExpressionData Expression;
		public Dictionary<string, KeyFrame[]> Property;

		public InputMaterialData(bool enableExpression, ExpressionData expression, Dictionary<string, KeyFrame[]> property)
		{
			this.EnableExpression = enableExpression;
			this.Expression = expression;
			this.Property = property;
		}

		/// <summary>
		/// 別クラスに変換します。
		/// </summary>
		public static explicit operator Data.InputMaterialData(InputMaterialData data)
		{
			// Only Expression is converted. The keyframe dictionary goes to the new constructor as
			// it stands.
			return new Data.InputMaterialData(data.EnableExpression, (Data.ExpressionData)data.Expression, data.Property);
		}
	}

	/// <summary>
	/// 拡張データです。
	/// </summary>
	[Serializable]
	public class ExpressionData
	{
		/// <summary>
		/// 拡張データのコードです。
		/// </summary>
		public string Main = "";

		/// <summary>
		/// 拡張データのメソッドです。
		/// </summary>
		public string Method = "";

		/// <summary>
		/// 拡張データのusing文です。
		/// </summary>
		public string UsingNamespace = "";

		/// <summary>
		/// 参照アセンブリ名です。
		/// </summary>
		public string Reference = "";

		/// <summary>
		/// 高度な入力インターフェイスが有効かどうかです。
		/// </summary>
		public bool EnableAdvanced;

		/// <summary>
		/// Takes all five values by position. The conversion below passes them in this same order,
		/// so reordering the parameters means updating that call too.
		/// </summary>
		public ExpressionData(string main, string method, string usingNamespace, string reference, bool enableAdvanced)
		{
			this.Main = main;
			this.Method = method;
			this.UsingNamespace = usingNamespace;
			this.Reference = reference;
			this.EnableAdvanced = enableAdvanced;
		}

		/// <summary>
		/// Copies the five values into a new target, so the result is never this instance itself.
		/// The argument must be non-null, since its fields are read directly.
		/// </summary>
		public static explicit operator Data.ExpressionData(ExpressionData data)
		{
			return new Data.ExpressionData(data.Main, data.Method, data.UsingNamespace, data.Reference, data.EnableAdvanced);
		}
	}

	/// <summary>
	/// 素材データを管理するクラスです。
	/// </summary>
	[Serializable]
	public class MaterialData
	{
		/// <summary>
		/// 親タイムラインです
		/// </summary>
		public int Parent = -1;

		/// <summary>
		/// 拡張の有効性です。
		/// </summary>
		public bool EnableExpression;

		/// <summary>
		/// 別形式のエフェクトデータです。
		/// </summary>
		public ExpressionData Expression;


		/// <summary>
		/// Converts only the fields shared by every material. Each subclass operator in this file
		/// calls this one first through an upcast and then attaches its own keyframe arrays.
		/// </summary>
		public static explicit operator Data.MaterialData(MaterialData data)
		{
			Data.MaterialData m = new Data.MaterialData();
			m.Parent = data.Parent;
			m.EnableExpression = data.EnableExpression;
            // Expression must be non-null here, for the same reason as in the effect conversion.
            m.Expression = (Data.ExpressionData)data.Expression;
			return m;
		}
	}

	/// <summary>
	/// レンダラの設定です。
	/// </summary>
	[Serializable]
	public class RendererSetting
	{
		/// <summary>
		/// 背景色です。
		/// </summary>
		public Color BackColor = new Color();

		/// <summary>
		/// BackColor is a Color struct, so the setting holds its own copy of the value.
		/// </summary>
		public RendererSetting(Color backColor)
		{
			this.BackColor = backColor;
		}

		/// <summary>
		/// このインスタンスの完全なコピーを作成します。
		/// </summary>
		/// <returns>このインスタンスのすべてのプロパティおよびフィールドが複写された Object。</returns>
		public virtual RendererSetting Copy()
		{
			// The base Copy builds only a RendererSetting. Subclasses override it so that a copy
			// keeps the runtime type and its extra flags.
			return new RendererSetting(this.BackColor);
		}

		public static explicit operator Data.RendererSetting(RendererSetting setting)
		{
			return new Data.RendererSetting(setting.BackColor);
		}
	}

	/// <summary>
	/// 拡張2D用のレンダラ設定です。
	/// </summary>
	[Serializable]
	public class Ex2DRendererSetting : RendererSetting
	{
		/// <summary>
		/// 滑らかさかどうか。
		/// </summary>
		public bool SmoothInterpolation;

		public Ex2DRendererSetting(Color backColor, bool smooth) : base(backColor)
		{
			this.SmoothInterpolation = smooth;
		}

		/// <summary>
		/// このインスタンスの完全なコピーを作成します。
		/// </summary>
		/// <returns>このインスタンスのすべてのプロパティおよびフィールドが複写された Object。</returns>
		public override RendererSetting Copy()
		{
			// Override so that copying through a RendererSetting reference still yields an
			// Ex2DRendererSetting with SmoothInterpolation kept.
			return new Ex2DRendererSetting(this.BackColor, this.SmoothInterpolation);
		}

		public static explicit operator Data.Ex2DRendererSetting(Ex2DRendererSetting setting)
		{
			return new Data.Ex2DRendererSetting(setting.BackColor, setting.SmoothInterpolation);
		}
	}

	/// <summary>
	/// GDI用のレンダラ設定です。
	/// </summary>
	[Serializable]
	public class GDIRendererSetting : RendererSetting
	{
		/// <summary>
		/// ブレ軽減が有効かどうか。
		/// </summary>
		public bool VibrationSuppression;

		public GDIRendererSetting(Color backColor, bool vibrationSuppression) : base(backColor)
		{
			this.VibrationSuppression = vibrationSuppression;
		}

		/// <summary>
		/// このインスタンスの完全なコピーを作成します。
		/// </summary>
		/// <returns>このインスタンスのすべてのプロパティおよびフィールドが複写された Object。</returns>
		public override RendererSetting Copy()
		{
			// Override so that copying through a RendererSetting reference still yields a
			// GDIRendererSetting with VibrationSuppression kept.
			return new GDIRendererSetting(this.BackColor, this.VibrationSuppression);
		}

		public static explicit operator Data.GDIRendererSetting(GDIRendererSetting setting)
		{
			return new Data.GDIRendererSetting(setting.BackColor, setting.VibrationSuppression);
		}
	}

	/// <summary>
	/// OpenGL用のレンダラ設定です。
	/// </summary>
	[Serializable]
	public class OpenGLRendererSetting : RendererSetting
	{
		/// <summary>
		/// 強制的に中身のサイズを画面にフィットさせるかどうか。
		/// </summary>
		public bool CompulsionSizeFit;
		/// <summary>
		/// プログラマブルシェーダを使用するか。
		/// </summary>
		public bool UseProgrammableShader;
		/// <summary>
		/// アンチエイリアスを使用するかどうか。
		/// </summary>
		public bool AntiAlias;
		/// <summary>
		/// 1個分のポリゴンのサイズです。
		/// </summary>
		public double PolygonSize = 1;

		/// <summary>
		/// Parameter order differs from field order: polygon size, size-fit flag, back color,
		/// shader flag, then anti-alias flag. Copy and the conversion pass values in this order.
		/// Swapping the two trailing bools would still compile and silently exchange the shader and
		/// anti-alias settings.
		/// </summary>
		public OpenGLRendererSetting(double polygonSize, bool csf, Color backColor,bool shader,bool anti) : base(backColor)
		{
			this.PolygonSize = polygonSize;
			this.CompulsionSizeFit = csf;
			this.UseProgrammableShader = shader;
			this.AntiAlias = anti;
		}

		/// <summary>
		/// このインスタンスの完全なコピーを作成します。
		/// </summary>
		/// <returns>このインスタンスのすべてのプロパティおよびフィールドが複写された Object。</returns>
		public override RendererSetting Copy()
		{
			return new OpenGLRendererSetting(this.PolygonSize, this.CompulsionSizeFit, this.BackColor, this.UseProgrammableShader, this.AntiAlias);
		}

		public static explicit operator Data.OpenGLRendererSetting(OpenGLRendererSetting setting)
		{
			return new Data.OpenGLRendererSetting(setting.PolygonSize, setting.CompulsionSizeFit, setting.BackColor, setting.UseProgrammableShader, setting.AntiAlias);
		}
	}

	/// <summary>
	/// GDI用の素材データです。
	/// </summary>
	[Serializable]
	public class GDIMaterialData : MaterialData
	{
		/// <summary>
		/// 座標。
		/// </summary>
		public KeyFrame[] Point;
		/// <summary>
		/// サイズ。
		/// </summary>
		public KeyFrame[] Size;
		/// <summary>
		/// 回転角。
		/// </summary>
		public KeyFrame[] Radian;
		/// <summary>
		/// 回転中心。
		/// </summary>
		public KeyFrame[] Anchor;

		/// <summary>
		/// コンストラクタ。
		/// </summary>
		/// <param name="data">継承中身</param>
		public GDIMaterialData(MaterialData data)
		{
			// Copies the base fields from any MaterialData. Expression is taken as is, without
			// conversion, because both sides use this namespace's ExpressionData.
			this.Parent = data.Parent;
			this.EnableExpression = data.EnableExpression;
			this.Expression = data.Expression;
		}

		public static explicit operator Data.GDIMaterialData(GDIMaterialData data)
		{
			// The upcast to MaterialData routes the object through the base operator, which
			// converts Parent, EnableExpression and Expression. That result seeds the target's
			// constructor, and the four keyframe arrays are then attached unchanged.
			Data.GDIMaterialData n = new Data.GDIMaterialData((Data.MaterialData)(MaterialData)data);
			n.Point = data.Point;
			n.Size = data.Size;
			n.Radian = data.Radian;
			n.Anchor = data.Anchor;
			return n;
		}
	}

	/// <summary>
	/// GDI用の素材データです。
	/// これはGDI用の合成動画の素材データです。
	/// </summary>
	[Serializable]
	public class GDIMaterialElementData
	{
		/// <summary>
		/// 座標。
		/// </summary>
		public KeyFrame[] Point;
		/// <summary>
		/// サイズ。
		/// </summary>
		public KeyFrame[] Size;
		/// <summary>
		/// 回転角。
		/// </summary>
		public KeyFrame[] Radian;
		/// <summary>
		/// 回転中心。
		/// </summary>
		public KeyFrame[] Anchor;

		/// <summary>
		/// Element data has no base fields, so the conversion starts from an empty target and just
		/// attaches the four arrays.
		/// </summary>
		public static explicit operator Data.GDIMaterialElementData(GDIMaterialElementData data)
		{
			Data.GDIMaterialElementData n = new Data.GDIMaterialElementData();
			n.Anchor = data.Anchor;
			n.Point = data.Point;
			n.Size = data.Size;
			n.Radian = data.Radian;
			return n;
		}
	}

	/// <summary>
	/// GDI用の合成素材データです。
	/// </summary>
	[Serializable]
	public class GDICompositionMaterialData : MaterialData
	{
		/// <summary>
		/// GDI用素材の管理データです。
		/// </summary>
		public GDIMaterialElementData GDIData;
		/// <summary>
		/// 音声素材の管理データです。
		/// </summary>
		public AudioMaterialElementData AudioData;

		/// <summary>
		/// コンストラクタ。
		/// </summary>
		/// <param name="data">継承中身</param>
		public GDICompositionMaterialData(MaterialData data)
		{
			this.Parent = data.Parent;
			this.EnableExpression = data.EnableExpression;
			this.Expression = data.Expression;
		}

		/// <summary>
		/// Uses the same two steps as the plain material: base fields through the MaterialData
		/// operator, then the GDI and audio parts through their own operators. GDIData and
		/// AudioData must both be non-null, because each part operator reads fields of its
		/// argument.
		/// </summary>
		public static explicit operator Data.GDICompositionMaterialData(GDICompositionMaterialData data)
		{
			Data.GDICompositionMaterialData n = new Data.GDICompositionMaterialData((Data.MaterialData)(MaterialData)data);
			n.GDIData = (Data.GDIMaterialElementData)data.GDIData;
			n.AudioData = (Data.AudioMaterialElementData)data.AudioData;
			return n;
		}
	}

	/// <summary>
	/// 拡張2D用の素材データです。
	/// </summary>
	[Serializable]
	public class Ex2DMaterialData : MaterialData
	{
		/// <summary>
		/// 透明度。
		/// </summary>
		public KeyFrame[] Blend;
		/// <summary>
		/// 座標。
		/// </summary>
		public KeyFrame[] Point;
		/// <summary>
		/// サイズ。
		/// </summary>
		public KeyFrame[] Size;
		/// <summary>
		/// 回転角。
		/// </summary>
		public KeyFrame[] Radian;
		/// <summary>
		/// 回転中心。
		/// </summary>
		public KeyFrame[] Anchor;
		/// <summary>
		/// 変形の方法。
		/// </summary>
		public KeyFrame[] Interpolation;

		/// <summary>
		/// コンストラクタ。
		/// </summary>
		/// <param name="data">継承中身</param>
		public Ex2DMaterialData(MaterialData data)
		{
			this.Parent = data.Parent;
			this.EnableExpression = data.EnableExpression;
			this.Expression = data.Expression;
		}

		/// <summary>
		/// Carries six keyframe arrays, including Blend and Interpolation, which the GDI and OpenGL
		/// material types lack. Base fields still go through the MaterialData operator first.
		/// </summary>
		public static explicit operator Data.Ex2DMaterialData(Ex2DMaterialData data)
		{
			Data.Ex2DMaterialData n = new Data.Ex2DMaterialData((Data.MaterialData)(MaterialData)data);
			n.Blend = data.Blend;
			n.Point = data.Point;
			n.Size = data.Size;
			n.Radian = data.Radian;
			n.Anchor = data.Anchor;
			n.Interpolation = data.Interpolation;
			return n;
		}
	}

	/// <summary>
	/// 拡張2D用の素材データです。
	/// これは拡張2D用の合成動画の素材データです。
	/// </summary>
	[Serializable]
	public class Ex2DMaterialElementData
	{
		/// <summary>
		/// 透明度。
		/// </summary>
		public KeyFrame[] Blend;
		/// <summary>
		/// 座標。
		/// </summary>
		public KeyFrame[] Point;
		/// <summary>
		/// サイズ。
		/// </summary>
		public KeyFrame[] Size;
		/// <summary>
		/// 回転角。
		/// </summary>
		public KeyFrame[] Radian;
		/// <summary>
		/// 回転中心。
		/// </summary>
		public KeyFrame[] Anchor;
		/// <summary>
		/// 変形の方法。
		/// </summary>
		public KeyFrame[] Interpolation;

		/// <summary>
		/// Moves the same six arrays as the Ex2D material, but without base fields, since this type
		/// does not derive from MaterialData.
		/// </summary>
		public static explicit operator Data.Ex2DMaterialElementData(Ex2DMaterialElementData data)
		{
			Data.Ex2DMaterialElementData n = new Data.Ex2DMaterialElementData();
			n.Blend = data.Blend;
			n.Point = data.Point;
			n.Size = data.Size;
			n.Radian = data.Radian;
			n.Anchor = data.Anchor;
			n.Interpolation = data.Interpolation;
			return n;
		}
	}

	/// <summary>
	/// 拡張2D用の合成素材データです。
	/// </summary>
	[Serializable]
	public class Ex2DCompositionMaterialData : MaterialData
	{
		/// <summary>
		/// 拡張2D用素材の管理データです。
		/// </summary>
		public Ex2DMaterialElementData Ex2DData;
		/// <summary>
		/// 音声素材の管理データです。
		/// </summary>
		public AudioMaterialElementData AudioData;

		/// <summary>
		/// コンストラクタ。
		/// </summary>
		/// <param name="data">継承中身</param>
		public Ex2DCompositionMaterialData(MaterialData data)
		{
			this.Parent = data.Parent;
			this.EnableExpression = data.EnableExpression;
			this.Expression = data.Expression;
		}

		/// <summary>
		/// Ex2DData and AudioData are converted by their own operators. Both must be non-null for
		/// the same reason as in the GDI composition.
		/// </summary>
		public static explicit operator Data.Ex2DCompositionMaterialData(Ex2DCompositionMaterialData data)
		{
			Data.Ex2DCompositionMaterialData n = new Data.Ex2DCompositionMaterialData((Data.MaterialData)(MaterialData)data);
			n.Ex2DData = (Data.Ex2DMaterialElementData)data.Ex2DData;
			n.AudioData = (Data.AudioMaterialElementData)data.AudioData;
			return n;
		}
	}

	/// <summary>
	/// OpenGL用の素材データです。
	/// </summary>
	[Serializable]
	public class OpenGLMaterialData : MaterialData
	{
		/// <summary>
		/// 回転中心。
		/// </summary>
		public KeyFrame[] Anchor;
		/// <summary>
		/// 座標。
		/// </summary>
		public KeyFrame[] Point;
		/// <summary>
		/// サイズ。
		/// </summary>
		public KeyFrame[] Size;
		/// <summary>
		/// 回転角。
		/// </summary>
		public KeyFrame[] Radian;

		/// <summary>
		/// コンストラクタ。
		/// </summary>
		/// <param name="data">継承中身</param>
		public OpenGLMaterialData(MaterialData data)
		{
			this.Parent = data.Parent;
			this.EnableExpression = data.EnableExpression;
			this.Expression = data.Expression;
		}

		/// <summary>
		/// Follows the same pattern as the GDI material with the same four arrays. Only the target
		/// type differs.
		/// </summary>
		public static explicit operator Data.OpenGLMaterialData(OpenGLMaterialData data)
		{
			Data.OpenGLMaterialData n = new Data.OpenGLMaterialData((Data.MaterialData)(MaterialData)data);
			n.Anchor = data.Anchor;
			n.Point = data.Point;
			n.Size = data.Size;
			n.Radian = data.Radian;
			return n;
		}
	}

	/// <summary>
	/// OpenGL用の素材データです。
	/// </summary>
	[Serializable]
	public class OpenGLMaterialElementData
	{
		/// <summary>
		/// 回転中心。
		/// </summary>
		public KeyFrame[] Anchor;
		/// <summary>
		/// 座標。
		/// </summary>
		public KeyFrame[] Point;
		/// <summary>
		/// サイズ。
		/// </summary>
		public KeyFrame[] Size;
		/// <summary>
		/// 回転角。
		/// </summary>
		public KeyFrame[] Radian;

		/// <summary>
		/// Plain transfer of the four arrays. There are no base fields to convert.
		/// </summary>
		public static explicit operator Data.OpenGLMaterialElementData(OpenGLMaterialElementData data)
		{
			Data.OpenGLMaterialElementData n = new Data.OpenGLMaterialElementData();
			n.Anchor = data.Anchor;
			n.Point = data.Point;
			n.Size = data.Size;
			n.Radian = data.Radian;
			return n;
		}
	}

	/// <summary>
	/// OpenGL用の合成素材データです。
	/// </summary>
	[Serializable]
	public class OpenGLCompositionMaterialData : MaterialData
	{
		/// <summary>
		/// OpenGL用素材の管理データです。
		/// </summary>
		public OpenGLMaterialElementData OpenGLData;
		/// <summary>
		/// 音声素材の管理データです。
		/// </summary>
		public AudioMaterialElementData AudioData;

		/// <summary>
		/// コンストラクタ。
		/// </summary>
		/// <param name="data">継承中身</param>
		public OpenGLCompositionMaterialData(MaterialData data)
		{
			this.Parent = data.Parent;
			this.EnableExpression = data.EnableExpression;
			this.Expression = data.Expression;
		}

		/// <summary>
		/// Base fields come first, then the OpenGL and audio parts through their operators. Both
		/// parts must be non-null.
		/// </summary>
		public static explicit operator Data.OpenGLCompositionMaterialData(OpenGLCompositionMaterialData data)
		{
			Data.OpenGLCompositionMaterialData n = new Data.OpenGLCompositionMaterialData((Data.MaterialData)(MaterialData)data);
			n.OpenGLData = (Data.OpenGLMaterialElementData)data.OpenGLData;
			n.AudioData = (Data.AudioMaterialElementData)data.AudioData;
			return n;
		}
	}
}
