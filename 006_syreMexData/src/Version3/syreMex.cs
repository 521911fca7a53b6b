/*
 * Holds the serializable Version3 project data classes, and gives each one an explicit conversion
 * operator that builds the matching type in syreMex.Data. Every operator creates a new target
 * object and copies the fields one by one. Nested objects go through their own conversion casts,
 * so a composition material pulls its element data through the element type's operator. Material
 * subclasses get their shared base fields by casting themselves to the Version3 MaterialData and
 * converting that, then passing the result to the current type's constructor. KeyFrame arrays and
 * the property dictionary are assigned by reference, so the old and new objects share them.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

using syreMex.Plugin.Utils;

namespace syreMex.Data.Version3
{
	#region ProjectData
	/// <summary>
	/// エフェクトプラグインで使われるエフェクトデータを納めるクラスです
	/// </summary>
	[Serializable()]
	public class EffectData
	{
		/// <summary>
		/// エフェクトの名前を取得、設定します。
		/// </summary>
		public string EffectName = "";

		/// <summary>
		/// エフェクトが有効かを取得、設定します。
		/// </summary>
		public bool Enable = true;

		/// <summary>
		/// プラグインのプロパティデータを取得、設定します。
		/// </summary>
		public Dictionary<string, KeyFrame[]> Propertys;

		/// <summary>
		/// エフェクトの入れ替えに使うコードを取得、設定します。
		/// </summary>
		public int Turn = 0;

		/// <summary>
		/// エフェクトプラグインの入れ替えに使うコードを取得、設定します。
		/// </summary>
		public int EffectCode = 0;

		/// <summary>
		/// 式入力プラグインの作成したが式のデータを取得、設定します。
		/// </summary>
		public ExpressionData Expression;

		/// <summary>
		/// 式入力プラグインの使用します。
		/// </summary>
		public bool EnableExpression;

		/// <summary>
		/// Builds a current EffectData by copying each field, renaming Propertys to Property on the
		/// way. Expression is converted through ExpressionData's operator, which reads data.Main at
		/// once, so Expression must be non-null or this conversion throws.
		/// </summary>
		public static explicit operator syreMex.Data.EffectData(syreMex.Data.Version3.EffectData data)
		{
			syreMex.Data.EffectData returnData = new syreMex.Data.EffectData();
			returnData.EffectName = data.EffectName;
			returnData.Enable = data.Enable;
			// Assigns the same Dictionary instance, not a copy of its entries, so adding or
			// removing keyframes in either object shows in both.
			returnData.Property = data.Propertys;
			returnData.Turn = data.Turn;
			returnData.EffectCode = data.EffectCode;
			// A user-defined conversion on a class type is still invoked for a null argument, so a
			// null Expression reaches the operator and fails there.
			returnData.Expression = (syreMex.Data.ExpressionData)data.Expression;
			returnData.EnableExpression = data.EnableExpression;
			return returnData;
		}
	}

	/// <summary>
	/// インプットの素材情報を納めるクラスです。
	/// </summary>
	[Serializable()]
	public class InputData
	{
		/// <summary>
		/// 子データを取得、設定します。
		/// </summary>
		public List<InputChildData> ChildrenData;

		/// <summary>
		/// 親ファイル名を取得、設定します。
		/// </summary>
		public string Filename = "";

		/// <summary>
		/// プラグイン名を取得、設定します。
		/// </summary>
		public string PluginName = "";

		/// <summary>
		/// Copies the two names, then fills a new list by converting each child in index order, so
		/// the result keeps the same count and order. ChildrenData must be non-null because its
		/// Count is read; an empty list gives an empty result.
		/// </summary>
		public static explicit operator syreMex.Data.InputData(syreMex.Data.Version3.InputData data)
		{
			syreMex.Data.InputData returnData = new syreMex.Data.InputData();
			returnData.Filename = data.Filename;
			returnData.PluginName = data.PluginName;
			// A fresh list is created here, so the new InputData never shares its child list with
			// the Version3 object.
			returnData.ChildrenData = new List<syreMex.Data.InputChildData>();
			for (int i = 0; i < data.ChildrenData.Count; i++)
			{
				// Each child is converted individually, so the result holds new InputChildData
				// objects rather than the Version3 ones.
				returnData.ChildrenData.Add((syreMex.Data.InputChildData)data.ChildrenData[i]);
			}
			return returnData;
		}
	}

	/// <summary>
	/// インプットの子データを納めるクラスです。
	/// </summary>
	[Serializable()]
	public class InputChildData
	{
		/// <summary>
		/// プラグイン名を取得、設定します。
		/// </summary>
		public string PluginName = "";

		/// <summary>
		/// 使用する時のコードを取得、設定します。
		/// </summary>
		public long InputCode = 0L;

		/// <summary>
		/// メディアタイプを取得、設定します。
		/// </summary>
		public MediaType Type;

		/// <summary>
		/// Copies the three fields one to one and creates no nested objects, so the conversion is a
		/// flat field copy.
		/// </summary>
		public static explicit operator syreMex.Data.InputChildData(syreMex.Data.Version3.InputChildData data)
		{
			syreMex.Data.InputChildData returnData = new syreMex.Data.InputChildData();
			returnData.PluginName = data.PluginName;
			returnData.InputCode = data.InputCode;
			returnData.Type = data.Type;
			return returnData;
		}
	}

	/// <summary>
	/// 式入力プラグインの作成した式のデータを納めるクラスです。
	/// </summary>
	[Serializable()]
	public class ExpressionData
	{
		/// <summary>
		/// 本文を取得、設定します。
		/// </summary>
		public string Main = "";

		/// <summary>
		/// メソッド部を取得、設定します。
		/// </summary>
		public string Method = "";

		/// <summary>
		/// 使用するネームスペースの宣言文を取得、設定します。
		/// </summary>
		public string UsingNamespace = "";

		/// <summary>
		/// 参照アセンブリを取得、設定します。
		/// </summary>
		public string Reference = "";

		/// <summary>
		/// コンストラクタです
		/// </summary>
		/// <param name="main">本文</param>
		/// <param name="method">メソッド部</param>
		/// <param name="usingNamespace">使用するネームスペース</param>
		/// <param name="reference">参照アセンブリ</param>
		public ExpressionData(string main, string method, string usingNamespace, string reference)
		{
			// The "" field initializers run before this body and are then overwritten, so a null
			// argument leaves that field null rather than empty.
			this.Main = main;
			this.Method = method;
			this.UsingNamespace = usingNamespace;
			this.Reference = reference;
		}

		public static explicit operator syreMex.Data.ExpressionData(syreMex.Data.Version3.ExpressionData data)
		{
			// The last argument is true when any of Method, Reference or UsingNamespace holds
			// text, and Main is not checked. Example: Main "x" with the other three empty gives
			// false, and Method "y" gives true. Null counts as empty through string.IsNullOrEmpty.
			return new syreMex.Data.ExpressionData(data.Main, data.Method, data.UsingNamespace, data.Reference, !string.IsNullOrEmpty(data.Method) || !string.IsNullOrEmpty(data.Reference) || !string.IsNullOrEmpty(data.UsingNamespace));
		}
	}

	/// <summary>
	/// 素材プラグインで使われる素材情報を納めるクラスです。
	/// </summary>
	[Serializable()]
	public class MaterialData
	{
		/// <summary>
		/// 使用中の式入力プラグインを使うかを取得、設定します。
		/// </summary>
		public bool EnableExpression = false;

		/// <summary>
		/// 使用中の式入力プラグインのデータを取得、設定します。
		/// </summary>
		public ExpressionData Expression;

		/// <summary>
		/// 親のファイルのインプットコードを取得、設定します。
		/// </summary>
		public int Parent = -1;

		/// <summary>
		/// Converts only the three fields shared by every material. Parent keeps its value and is
		/// -1 when it was never set. The material subclasses call this operator for their base
		/// part, so a change here affects all of them.
		/// </summary>
		public static explicit operator syreMex.Data.MaterialData(syreMex.Data.Version3.MaterialData data)
		{
			syreMex.Data.MaterialData returnData = new syreMex.Data.MaterialData();
			returnData.Parent = data.Parent;
			returnData.EnableExpression = data.EnableExpression;
			// Expression must be non-null, because the ExpressionData operator dereferences its
			// argument.
			returnData.Expression = (syreMex.Data.ExpressionData)data.Expression;
			return returnData;
		}
	}

	/// <summary>
	/// レンダラーの設定を持つクラスです。
	/// </summary>
	[Serializable()]
	public class RendererSetting
	{
		/// <summary>
		/// 背景カラーを取得、設定します。
		/// </summary>
		public Color BackColor = new Color();

		/// <summary>
		/// コンストラクタです
		/// </summary>
		/// <param name="backColor">背景カラー</param>
		public RendererSetting(Color backColor)
		{
			// Color is a struct, so the value is copied and later changes to the caller's variable
			// do not reach this setting.
			this.BackColor = backColor;
		}

		/// <summary>
		/// 複製したレンダラーの設定を返します
		/// </summary>
		/// <returns></returns>
		public virtual RendererSetting Copy()
		{
			// The subclasses override this method, so calling Copy through a RendererSetting
			// reference returns an object of the same runtime type.
			return new RendererSetting(this.BackColor);
		}

		public static explicit operator syreMex.Data.RendererSetting(syreMex.Data.Version3.RendererSetting setting)
		{
			// Produces only the base current type. A GDI or OpenGL instance must be cast to its
			// own Version3 type first, or its subtype is lost.
			return new syreMex.Data.RendererSetting(setting.BackColor);
		}
	}

	/// <summary>
	/// GDI編集モード用のレンダラーの設定を持つクラスです。
	/// </summary>
	[Serializable()]
	public class GDIRendererSetting : RendererSetting
	{
		/// <summary>
		/// コンストラクタです
		/// </summary>
		/// <param name="backColor">背景カラー</param>
		public GDIRendererSetting(Color backColor) : base(backColor)
		{
		}

		/// <summary>
		/// 複製したレンダラーの設定を返します
		/// </summary>
		/// <returns></returns>
		public override RendererSetting Copy()
		{
			// Returning GDIRendererSetting keeps the GDI subtype when the copy is made through a
			// base reference.
			return new GDIRendererSetting(this.BackColor);
		}

		public static explicit operator syreMex.Data.GDIRendererSetting(syreMex.Data.Version3.GDIRendererSetting setting)
		{
			// Only BackColor carries over. The second constructor argument has no Version3 field
			// behind it, so it is fixed at false.
			return new Data.GDIRendererSetting(setting.BackColor, false);
		}
	}

	/// <summary>
	/// OpenGL編集モード用のレンダラーの設定を持つクラスです。
	/// </summary>
	[Serializable()]
	public class OpenGLRendererSetting : RendererSetting
	{
		/// <summary>
		/// ポリゴンのサイズを取得、設定します。
		/// </summary>
		public double PolygonSize = 1.0;

		/// <summary>
		/// コンストラクタです
		/// </summary>
		/// <param name="polygonSize">ポリゴンのサイズ</param>
		/// <param name="backColor">背景カラー</param>
		public OpenGLRendererSetting(double polygonSize, Color backColor)
			: base(backColor)
		{
			this.PolygonSize = polygonSize;
		}

		/// <summary>
		/// 複製したレンダラーの設定を返します
		/// </summary>
		/// <returns></returns>
		public override RendererSetting Copy()
		{
			// Both values go into a new instance, so changing the copy's PolygonSize or BackColor
			// leaves the original untouched.
			return new OpenGLRendererSetting(this.PolygonSize, this.BackColor);
		}

		public static explicit operator syreMex.Data.OpenGLRendererSetting(syreMex.Data.Version3.OpenGLRendererSetting setting)
		{
			// PolygonSize and BackColor carry over. The three boolean arguments have no Version3
			// source, so they are all passed as false.
			return new Data.OpenGLRendererSetting(setting.PolygonSize, false, setting.BackColor, false, false);
		}
	}

	/// <summary>
	/// GDIプラグインで使われる素材情報を納めるクラスです。
	/// </summary>
	[Serializable()]
	public class GDIMaterialData : MaterialData
	{
		/// <summary>
		/// 座標データ
		/// </summary>
		public KeyFrame[] Point = null;

		/// <summary>
		/// サイズデータ
		/// </summary>
		public KeyFrame[] Size = null;

		/// <summary>
		/// 角度データ
		/// </summary>
		public KeyFrame[] Radian = null;

		/// <summary>
		/// アンカーポイントデータ
		/// </summary>
		public KeyFrame[] Anchor = null;

		/// <summary>
		/// コンストラクタです
		/// </summary>
		/// <param name="data">ベースとなるクラス</param>
		public GDIMaterialData(MaterialData data)
		{
			// Copies only the base fields, so Point, Size, Radian and Anchor stay null until the
			// caller sets them. Expression is shared by reference with the source.
			this.Parent = data.Parent;
			this.EnableExpression = data.EnableExpression;
			this.Expression = data.Expression;
		}

		public static explicit operator syreMex.Data.GDIMaterialData(syreMex.Data.Version3.GDIMaterialData data)
		{
			// The inner cast only upcasts to the Version3 MaterialData, so the outer cast runs
			// that class's operator. The converted base is then handed to the current constructor,
			// and the four KeyFrame arrays are shared afterwards, not cloned.
			Data.GDIMaterialData returnData = new Data.GDIMaterialData((Data.MaterialData)(MaterialData)data);
			returnData.Point = data.Point;
			returnData.Size = data.Size;
			returnData.Radian = data.Radian;
			returnData.Anchor = data.Anchor;
			return returnData;
		}
	}

	/// <summary>
	/// GDIの素材情報要素を納めるクラスです
	/// </summary>
	[Serializable()]
	public class GDIMaterialElementData
	{
		/// <summary>
		/// 座標データ
		/// </summary>
		public KeyFrame[] Point = null;

		/// <summary>
		/// サイズデータ
		/// </summary>
		public KeyFrame[] Size = null;

		/// <summary>
		/// 角度データ
		/// </summary>
		public KeyFrame[] Radian = null;

		/// <summary>
		/// アンカーポイントデータ
		/// </summary>
		public KeyFrame[] Anchor = null;

		public static explicit operator syreMex.Data.GDIMaterialElementData(syreMex.Data.Version3.GDIMaterialElementData data)
		{
			// The four arrays are assigned as they are, so a null array stays null and a non-null
			// one is shared.
			Data.GDIMaterialElementData returnData = new Data.GDIMaterialElementData();
			returnData.Anchor = data.Anchor;
			returnData.Point = data.Point;
			returnData.Size = data.Size;
			returnData.Radian = data.Radian;
			return returnData;
		}
	}


	/// <summary>
	/// GDIプラグインのコンポジション用データを持つクラスです。
	/// </summary>
	[Serializable()]
	public class GDICompositionMaterialData : MaterialData
	{
		/// <summary>
		/// グラフィック素材の情報を取得、設定します
		/// </summary>
		public GDIMaterialElementData GDIData = null;

		/// <summary>
		/// 音声素材の情報を取得、設定します
		/// </summary>
		public AudioMaterialElementData AudioData = null;

		/// <summary>
		/// コンストラクタです
		/// </summary>
		/// <param name="data">ベースとなるクラス</param>
		public GDICompositionMaterialData(MaterialData data)
		{
			// Copies only the base fields, leaving GDIData and AudioData null until they are set.
			this.Parent = data.Parent;
			this.EnableExpression = data.EnableExpression;
			this.Expression = data.Expression;
		}

		public static explicit operator syreMex.Data.GDICompositionMaterialData(syreMex.Data.Version3.GDICompositionMaterialData data)
		{
			// Uses the same upcast-then-convert step as GDIMaterialData for the base fields.
			Data.GDICompositionMaterialData returnData = new Data.GDICompositionMaterialData((Data.MaterialData)(MaterialData)data);
			// Goes through GDIMaterialElementData's operator, which reads data.Anchor straight
			// away, so GDIData must be non-null.
			returnData.GDIData = (Data.GDIMaterialElementData)data.GDIData;
			returnData.AudioData = (Data.AudioMaterialElementData)data.AudioData;
			return returnData;
		}
	}

	/// <summary>
	/// Ex2Dプラグインで使われる素材情報を納めるクラスです。
	/// </summary>
	[Serializable()]
	public class Ex2DMaterialData : MaterialData
	{
		/// <summary>
		/// ブレンドデータ
		/// </summary>
		public KeyFrame[] Blend = null;

		/// <summary>
		/// 座標データ
		/// </summary>
		public KeyFrame[] Point = null;

		/// <summary>
		/// サイズデータ
		/// </summary>
		public KeyFrame[] Size = null;

		/// <summary>
		/// 角度データ
		/// </summary>
		public KeyFrame[] Radian = null;

		/// <summary>
		/// アンカーポイントデータ
		/// </summary>
		public KeyFrame[] Anchor = null;

		/// <summary>
		/// 補完方法
		/// </summary>
		public KeyFrame[] Interpolation = null;

		/// <summary>
		/// コンストラクタです
		/// </summary>
		/// <param name="data">ベースとなるクラス</param>
		public Ex2DMaterialData(MaterialData data)
		{
			// Copies only the base fields, so all six KeyFrame arrays start null here.
			this.Parent = data.Parent;
			this.EnableExpression = data.EnableExpression;
			this.Expression = data.Expression;
		}

		public static explicit operator syreMex.Data.Ex2DMaterialData(syreMex.Data.Version3.Ex2DMaterialData data)
		{
			// Converts the base part through the Version3 MaterialData operator, then shares all
			// six arrays, Blend and Interpolation included, with the source.
			Data.Ex2DMaterialData returnData = new Data.Ex2DMaterialData((Data.MaterialData)(MaterialData)data);
			returnData.Blend = data.Blend;
			returnData.Point = data.Point;
			returnData.Size = data.Size;
			returnData.Radian = data.Radian;
			returnData.Anchor = data.Anchor;
			returnData.Interpolation = data.Interpolation;
			return returnData;
		}
	}

	/// <summary>
	/// Ex2Dの素材情報要素を納めるクラスです
	/// </summary>
	[Serializable()]
	public class Ex2DMaterialElementData
	{
		/// <summary>
		/// ブレンドデータ
		/// </summary>
		public KeyFrame[] Blend = null;

		/// <summary>
		/// 座標データ
		/// </summary>
		public KeyFrame[] Point = null;

		/// <summary>
		/// サイズデータ
		/// </summary>
		public KeyFrame[] Size = null;

		/// <summary>
		/// 角度データ
		/// </summary>
		public KeyFrame[] Radian = null;

		/// <summary>
		/// アンカーポイントデータ
		/// </summary>
		public KeyFrame[] Anchor = null;

		/// <summary>
		/// 補完方法
		/// </summary>
		public KeyFrame[] Interpolation = null;

		public static explicit operator syreMex.Data.Ex2DMaterialElementData(syreMex.Data.Version3.Ex2DMaterialElementData data)
		{
			// A plain reference copy of the six arrays, the same set as in Ex2DMaterialData.
			Data.Ex2DMaterialElementData returnData = new Data.Ex2DMaterialElementData();
			returnData.Blend = data.Blend;
			returnData.Point = data.Point;
			returnData.Size = data.Size;
			returnData.Radian = data.Radian;
			returnData.Anchor = data.Anchor;
			returnData.Interpolation = data.Interpolation;
			return returnData;
		}
	}

	/// <summary>
	/// Ex2Dプラグインのコンポジション用データを持つクラスです。
	/// </summary>
	[Serializable()]
	public class Ex2DCompositionMaterialData : MaterialData
	{
		/// <summary>
		/// グラフィック素材の情報を取得、設定します
		/// </summary>
		public Ex2DMaterialElementData Ex2DData = null;

		/// <summary>
		/// 音声素材の情報を取得、設定します
		/// </summary>
		public AudioMaterialElementData AudioData = null;

		/// <summary>
		/// コンストラクタです
		/// </summary>
		/// <param name="data">ベースとなるクラス</param>
		public Ex2DCompositionMaterialData(MaterialData data)
		{
			// Copies only the base fields, so Ex2DData and AudioData stay null until they are
			// assigned.
			this.Parent = data.Parent;
			this.EnableExpression = data.EnableExpression;
			this.Expression = data.Expression;
		}

		public static explicit operator syreMex.Data.Ex2DCompositionMaterialData(syreMex.Data.Version3.Ex2DCompositionMaterialData data)
		{
			Data.Ex2DCompositionMaterialData returnData = new Data.Ex2DCompositionMaterialData((Data.MaterialData)(MaterialData)data);
			// Runs Ex2DMaterialElementData's operator, which dereferences its argument, so
			// Ex2DData must be non-null.
			returnData.Ex2DData = (Data.Ex2DMaterialElementData)data.Ex2DData;
			returnData.AudioData = (Data.AudioMaterialElementData)data.AudioData;
			return returnData;
		}
	}

	/// <summary>
	/// OpenGLプラグインで使われる素材情報を納めるクラスです。
	/// </summary>
	[Serializable()]
	public class OpenGLMaterialData : MaterialData
	{
		/// <summary>
		/// 原点座標データ
		/// </summary>
		public KeyFrame[] Anchor;

		/// <summary>
		/// 座標データ
		/// </summary>
		public KeyFrame[] Point;

		/// <summary>
		/// サイズデータ
		/// </summary>
		public KeyFrame[] Size;

		/// <summary>
		/// 角度データ
		/// </summary>
		public KeyFrame[] Radian;

		/// <summary>
		/// コンストラクタです
		/// </summary>
		/// <param name="data">ベースとなるクラス</param>
		public OpenGLMaterialData(MaterialData data)
		{
			// These fields have no initializers, so the four arrays keep their default null after
			// this constructor.
			this.Parent = data.Parent;
			this.EnableExpression = data.EnableExpression;
			this.Expression = data.Expression;
		}

		public static explicit operator syreMex.Data.OpenGLMaterialData(syreMex.Data.Version3.OpenGLMaterialData data)
		{
			// The base part is converted first, then Anchor, Point, Size and Radian are shared
			// with the source.
			Data.OpenGLMaterialData returnData = new Data.OpenGLMaterialData((Data.MaterialData)(MaterialData)data);
			returnData.Anchor = data.Anchor;
			returnData.Point = data.Point;
			returnData.Size = data.Size;
			returnData.Radian = data.Radian;
			return returnData;
		}
	}

	/// <summary>
	/// OpenGLプラグインで使われる素材情報要素を納めるクラスです
	/// </summary>
	[Serializable()]
	public class OpenGLMaterialElementData
	{
		/// <summary>
		/// 原点座標データ
		/// </summary>
		public KeyFrame[] Anchor;

		/// <summary>
		/// 座標データ
		/// </summary>
		public KeyFrame[] Point;

		/// <summary>
		/// サイズデータ
		/// </summary>
		public KeyFrame[] Size;

		/// <summary>
		/// 角度データ
		/// </summary>
		public KeyFrame[] Radian;

		public static explicit operator syreMex.Data.OpenGLMaterialElementData(syreMex.Data.Version3.OpenGLMaterialElementData data)
		{
			// The four arrays are copied by reference into a new element object.
			Data.OpenGLMaterialElementData returnData = new Data.OpenGLMaterialElementData();
			returnData.Anchor = data.Anchor;
			returnData.Point = data.Point;
			returnData.Size = data.Size;
			returnData.Radian = data.Radian;
			return returnData;
		}
	}


	/// <summary>
	/// OpenGLプラグインのコンポジション用データを持つクラスです。
	/// </summary>
	[Serializable()]
	public class OpenGLCompositionMaterialData : MaterialData
	{
		/// <summary>
		/// グラフィック素材の情報を取得、設定します
		/// </summary>
		public OpenGLMaterialElementData OpenGLData = null;

		/// <summary>
		/// 音声素材の情報を取得、設定します
		/// </summary>
		public AudioMaterialElementData AudioData = null;

		/// <summary>
		/// コンストラクタです
		/// </summary>
		/// <param name="data">ベースとなるクラス</param>
		public OpenGLCompositionMaterialData(MaterialData data)
		{
			// Copies only the base fields, so OpenGLData and AudioData are null until set.
			this.Parent = data.Parent;
			this.EnableExpression = data.EnableExpression;
			this.Expression = data.Expression;
		}

		public static explicit operator syreMex.Data.OpenGLCompositionMaterialData(syreMex.Data.Version3.OpenGLCompositionMaterialData data)
		{
			Data.OpenGLCompositionMaterialData returnData = new Data.OpenGLCompositionMaterialData((Data.MaterialData)(MaterialData)data);
			// OpenGLData must be non-null, because the OpenGLMaterialElementData operator reads
			// its fields.
			returnData.OpenGLData = (Data.OpenGLMaterialElementData)data.OpenGLData;
			returnData.AudioData = (Data.AudioMaterialElementData)data.AudioData;
			return returnData;
		}
	}
	#endregion
}
