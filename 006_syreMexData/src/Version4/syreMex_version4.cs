/*
 * Holds the serializable Version4 project data classes and converts a whole project into the
 * current syreMex.Data types through explicit operators. Conversion runs top-down. ProjectData
 * converts each composition and input. CompositionData converts each TimeLineData and its
 * CompositionSetting. TimeLineData picks a material operator by testing the material's runtime
 * type and converts each effect. CompositionSetting also dispatches on its renderer setting's
 * runtime type, and folds Time and FrameRate into a single Length. KeyFrame arrays are assigned
 * rather than cloned, so the Version4 and converted objects share them.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

using syreMex.Plugin.Utils;

namespace syreMex.Data.Version4
{
	#region ProjectData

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
			// The Color struct is stored by value.
			this.BackColor = backColor;
		}

		/// <summary>
		/// 複製したレンダラーの設定を返します
		/// </summary>
		/// <returns></returns>
		public virtual RendererSetting Copy()
		{
			// This is a virtual method, and GDIRendererSetting and OpenGLRendererSetting override
			// it, so CompositionSetting.Copy keeps the renderer subtype.
			return new RendererSetting(this.BackColor);
		}

		public static explicit operator syreMex.Data.RendererSetting(syreMex.Data.Version4.RendererSetting setting)
		{
			// Gives only the base current type. Callers that hold a subclass instance must cast to
			// that subclass first to keep its extra data.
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
			// The override keeps the GDI subtype when copying through a base reference.
			return new GDIRendererSetting(this.BackColor);
		}

		public static explicit operator syreMex.Data.GDIRendererSetting(syreMex.Data.Version4.GDIRendererSetting setting)
		{
			// BackColor is the only value carried over. The extra constructor argument has no
			// Version4 field, so it is passed as false.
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
			// Makes a separate instance, so edits to the copy do not change the source setting.
			return new OpenGLRendererSetting(this.PolygonSize, this.BackColor);
		}

		public static explicit operator syreMex.Data.OpenGLRendererSetting(syreMex.Data.Version4.OpenGLRendererSetting setting)
		{
			// PolygonSize and BackColor come across. The three boolean arguments have no Version4
			// source, so each one is false.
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
			// Copies only the base fields. Expression is shared by reference, and the four
			// KeyFrame arrays stay null.
			this.Parent = data.Parent;
			this.EnableExpression = data.EnableExpression;
			this.Expression = data.Expression;
		}

		public static explicit operator syreMex.Data.GDIMaterialData(syreMex.Data.Version4.GDIMaterialData data)
		{
			// The inner cast views the object as its base material so the base conversion runs.
			// The four arrays are then assigned by reference.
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

		public static explicit operator syreMex.Data.GDIMaterialElementData(syreMex.Data.Version4.GDIMaterialElementData data)
		{
			// Assigns the four arrays by reference, so null ones stay null.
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
			// Copies only the base fields, so GDIData and AudioData start null.
			this.Parent = data.Parent;
			this.EnableExpression = data.EnableExpression;
			this.Expression = data.Expression;
		}

		public static explicit operator syreMex.Data.GDICompositionMaterialData(syreMex.Data.Version4.GDICompositionMaterialData data)
		{
			Data.GDICompositionMaterialData returnData = new Data.GDICompositionMaterialData((Data.MaterialData)(MaterialData)data);
			// GDIData must be non-null, because its element operator reads the fields of its
			// argument.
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
			// Copies the base fields, and all six arrays start null.
			this.Parent = data.Parent;
			this.EnableExpression = data.EnableExpression;
			this.Expression = data.Expression;
		}

		public static explicit operator syreMex.Data.Ex2DMaterialData(syreMex.Data.Version4.Ex2DMaterialData data)
		{
			// The base part is converted, then Blend, Point, Size, Radian, Anchor and
			// Interpolation are shared with the source.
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

		public static explicit operator syreMex.Data.Ex2DMaterialElementData(syreMex.Data.Version4.Ex2DMaterialElementData data)
		{
			// A plain reference copy of the six arrays.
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
			// Copies only the base fields, so Ex2DData and AudioData stay null until assigned.
			this.Parent = data.Parent;
			this.EnableExpression = data.EnableExpression;
			this.Expression = data.Expression;
		}

		public static explicit operator syreMex.Data.Ex2DCompositionMaterialData(syreMex.Data.Version4.Ex2DCompositionMaterialData data)
		{
			Data.Ex2DCompositionMaterialData returnData = new Data.Ex2DCompositionMaterialData((Data.MaterialData)(MaterialData)data);
			// Ex2DData must be non-null, because the Ex2DMaterialElementData operator dereferences
			// it.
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
			// The arrays have no initializers, so they remain null after this constructor.
			this.Parent = data.Parent;
			this.EnableExpression = data.EnableExpression;
			this.Expression = data.Expression;
		}

		public static explicit operator syreMex.Data.OpenGLMaterialData(syreMex.Data.Version4.OpenGLMaterialData data)
		{
			// The four arrays are assigned after the base conversion and are not cloned.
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

		public static explicit operator syreMex.Data.OpenGLMaterialElementData(syreMex.Data.Version4.OpenGLMaterialElementData data)
		{
			// The four arrays are shared by reference.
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
			// Copies only the base fields, so OpenGLData and AudioData start null.
			this.Parent = data.Parent;
			this.EnableExpression = data.EnableExpression;
			this.Expression = data.Expression;
		}

		public static explicit operator syreMex.Data.OpenGLCompositionMaterialData(syreMex.Data.Version4.OpenGLCompositionMaterialData data)
		{
			Data.OpenGLCompositionMaterialData returnData = new Data.OpenGLCompositionMaterialData((Data.MaterialData)(MaterialData)data);
			// OpenGLData must be non-null, because its operator reads the fields of its argument.
			returnData.OpenGLData = (Data.OpenGLMaterialElementData)data.OpenGLData;
			returnData.AudioData = (Data.AudioMaterialElementData)data.AudioData;
			return returnData;
		}
	}

	/// <summary>
	/// OpenGLプラグインで使われるカメラ情報を納めるクラスです。
	/// </summary>
	[Serializable()]
	public class OpenGLCameraMaterialData : MaterialData
	{
		/// <summary>
		/// 座標データ
		/// </summary>
		public KeyFrame[] Point;

		/// <summary>
		/// 注視座標データ
		/// </summary>
		public KeyFrame[] Target;

		/// <summary>
		/// 角度データ
		/// </summary>
		public KeyFrame[] Radian;

		/// <summary>
		/// 視認領域データ
		/// </summary>
		public KeyFrame[] Option;

		/// <summary>
		/// スクリーンの大きさ
		/// </summary>
		public KeyFrame[] Size;

		/// <summary>
		/// コンストラクタです
		/// </summary>
		/// <param name="data">ベースとなるクラス</param>
		public OpenGLCameraMaterialData(MaterialData data)
		{
			// Copies the base fields, so Point, Target, Radian, Option and Size stay null until
			// set.
			this.Parent = data.Parent;
			this.EnableExpression = data.EnableExpression;
			this.Expression = data.Expression;
		}

		public static explicit operator syreMex.Data.OpenGLCameraMaterialData(syreMex.Data.Version4.OpenGLCameraMaterialData data)
		{
			// After the base conversion, all five camera arrays are shared with the source.
			Data.OpenGLCameraMaterialData returnData = new Data.OpenGLCameraMaterialData((Data.MaterialData)(MaterialData)data);
			returnData.Point = data.Point;
			returnData.Target = data.Target;
			returnData.Radian = data.Radian;
			returnData.Option = data.Option;
			returnData.Size = data.Size;
			return returnData;
		}
	}

	/// <summary>
	/// 音声素材の情報を納めるクラスです
	/// </summary>
	[Serializable()]
	public class AudioMaterialData : MaterialData
	{
		/// <summary>
		/// 右チャンネルの周波数
		/// </summary>
		public KeyFrame[] Right;

		/// <summary>
		/// 左チャンネルの周波数
		/// </summary>
		public KeyFrame[] Left;

		/// <summary>
		/// コンストラクタです
		/// </summary>
		/// <param name="data">ベースとなるクラス</param>
		public AudioMaterialData(MaterialData data)
		{
			// Copies only the base fields, so Right and Left start null.
			this.Parent = data.Parent;
			this.EnableExpression = data.EnableExpression;
			this.Expression = data.Expression;
		}

		public static explicit operator syreMex.Data.AudioMaterialData(syreMex.Data.Version4.AudioMaterialData data)
		{
			// The base part is converted first, then the Right and Left arrays are shared.
			Data.AudioMaterialData returnData = new Data.AudioMaterialData((Data.MaterialData)(MaterialData)data);
			returnData.Right = data.Right;
			returnData.Left = data.Left;
			return returnData;
		}
	}

	/// <summary>
	/// 音声素材の情報要素を納めるクラスです
	/// </summary>
	[Serializable()]
	public class AudioMaterialElementData
	{
		/// <summary>
		/// 右チャンネルの周波数
		/// </summary>
		public KeyFrame[] Right;

		/// <summary>
		/// 左チャンネルの周波数
		/// </summary>
		public KeyFrame[] Left;

		public static explicit operator syreMex.Data.AudioMaterialElementData(syreMex.Data.Version4.AudioMaterialElementData data)
		{
			// Both channel arrays are assigned by reference.
			Data.AudioMaterialElementData returnData = new Data.AudioMaterialElementData();
			returnData.Left = data.Left;
			returnData.Right = data.Right;
			return returnData;
		}
	}

	/// <summary>
	/// タイムライン内素材の情報を納めるクラスです
	/// </summary>
	[Serializable()]
	public class TimeLineData
	{
		/// <summary>
		/// 親となる素材プラグインのデータを取得、設定します。
		/// </summary>
		public MaterialData Material = null;

		/// <summary>
		/// エフェクトプラグインのデータを取得、設定します。
		/// </summary>
		public EffectData[] Effects = null;

		/// <summary>
		/// フレーム補完のデータを取得、設定します。
		/// </summary>
		public FrameInterpolation Interpolation;

		/// <summary>
		/// 親となる素材プラグインのファイル名を取得、設定します。
		/// </summary>
		public string ParentFilename = "";

		/// <summary>
		/// 親となる素材プラグインの名前を取得、設定します。
		/// </summary>
		public string ParentPluginName = "";

		/// <summary>
		/// このタイムラインの素材プラグインのファイル名を取得、設定します。
		/// </summary>
		public string Filename = "";

		/// <summary>
		/// このタイムラインの素材プラグインの名前を取得、設定します。
		/// </summary>
		public string PluginName = "";

		/// <summary>
		/// このタイムラインの名前を取得、設定します。
		/// </summary>
		public string TimelineName = "";

		/// <summary>
		/// 素材の利用してる素材プラグインの入力コードを取得、設定します。
		/// </summary>
		public long InputCode = 0L;

		/// <summary>
		/// 元素材内で利用するフレームを取得、設定します。
		/// </summary>
		public int MediaPosition = 0;

		/// <summary>
		/// このタイムラインが始まるフレームを取得、設定します。
		/// </summary>
		public int StartPosition = 0;

		/// <summary>
		/// このタイムラインが終わるフレームを取得、設定します。
		/// </summary>
		public int EndPosition = 0;

		/// <summary>
		/// このタイムラインの長さ(フレーム単位)を取得、設定します。
		/// </summary>
		public int Duration = 0;

		/// <summary>
		/// 元素材の長さ(フレーム単位)を取得、設定します。
		/// </summary>
		public int Turn = 0;

		/// <summary>
		/// このタイムラインの入れ替えに使うコードを取得、設定します。
		/// </summary>
		public int TimelineCode = 0;

		/// <summary>
		/// このタイムラインが有効かを取得、設定します。
		/// </summary>
		public bool Enable = true;

		/// <summary>
		/// このタイムラインが反転しているかを取得、設定します。
		/// </summary>
		public bool Reverse = false;

		/// <summary>
		/// このタイムラインが一時的に非表示にされているかを取得、設定します。
		/// </summary>
		public bool Shy = false;

		/// <summary>
		/// FixPointを使っているかを取得、設定します。
		/// </summary>
		public bool FixPoint = false;

		/// <summary>
		/// SlipPointを使っているかを取得、設定します。
		/// </summary>
		public bool SlipPoint = false;

		public static explicit operator syreMex.Data.TimeLineData(syreMex.Data.Version4.TimeLineData data)
		{
			syreMex.Data.TimeLineData returnData = new syreMex.Data.TimeLineData();
			// SpecialData has no Version4 counterpart, so every converted timeline starts with a
			// new, empty dictionary.
			returnData.SpecialData = new Dictionary<string, object>();

			// The seven tested classes are each declared directly on MaterialData, so the order of
			// the tests does not change which branch matches. Each branch downcasts to its
			// Version4 type so that the operator for that type is chosen.
			if (data.Material is syreMex.Data.Version4.GDIMaterialData)
			{
				returnData.Material = (syreMex.Data.GDIMaterialData)(syreMex.Data.Version4.GDIMaterialData)data.Material;
			}
			else if (data.Material is syreMex.Data.Version4.GDICompositionMaterialData)
			{
				returnData.Material = (syreMex.Data.GDICompositionMaterialData)(syreMex.Data.Version4.GDICompositionMaterialData)data.Material;
			}
			else if (data.Material is syreMex.Data.Version4.Ex2DMaterialData)
			{
				returnData.Material = (syreMex.Data.Ex2DMaterialData)(syreMex.Data.Version4.Ex2DMaterialData)data.Material;
			}
			else if (data.Material is syreMex.Data.Version4.Ex2DCompositionMaterialData)
			{
				returnData.Material = (syreMex.Data.Ex2DCompositionMaterialData)(syreMex.Data.Version4.Ex2DCompositionMaterialData)data.Material;
			}
			else if (data.Material is syreMex.Data.Version4.OpenGLMaterialData)
			{
				returnData.Material = (syreMex.Data.OpenGLMaterialData)(syreMex.Data.Version4.OpenGLMaterialData)data.Material;
			}
			else if (data.Material is syreMex.Data.Version4.OpenGLCompositionMaterialData)
			{
				returnData.Material = (syreMex.Data.OpenGLCompositionMaterialData)(syreMex.Data.Version4.OpenGLCompositionMaterialData)data.Material;
			}
			else if (data.Material is syreMex.Data.Version4.OpenGLCameraMaterialData)
			{
				returnData.Material = (syreMex.Data.OpenGLCameraMaterialData)(syreMex.Data.Version4.OpenGLCameraMaterialData)data.Material;
			}
			else
			{
				// Any other material is treated as audio. A non-null material of another type
				// throws InvalidCastException at this downcast, and a null material passes the
				// cast and goes into the audio operator.
				returnData.Material = (syreMex.Data.AudioMaterialData)(syreMex.Data.Version4.AudioMaterialData)data.Material;
			}

			// The new array has the same length as Effects and is filled index by index, so effect
			// order is kept. Effects must be non-null, and an empty array gives an empty one.
			syreMex.Data.EffectData[] returnEffect = new syreMex.Data.EffectData[data.Effects.Length];
			for (int i = 0; i < returnEffect.Length; i++)
			{
				// Each element goes through the EffectData conversion.
				returnEffect[i] = (syreMex.Data.EffectData)data.Effects[i];
			}
			returnData.Effects = returnEffect;
			// Interpolation is cast into the current FrameInterpolation type rather than assigned.
			returnData.Interpolation = (syreMex.Data.FrameInterpolation)data.Interpolation;
			// The remaining names, codes, positions and flags are copied one to one with no
			// checks. For example, a StartPosition greater than EndPosition passes through
			// unchanged.
			returnData.ParentFilename = data.ParentFilename;
			returnData.ParentPluginName = data.ParentPluginName;
			returnData.Filename = data.Filename;
			returnData.PluginName = data.PluginName;
			returnData.TimelineName = data.TimelineName;
			returnData.InputCode = data.InputCode;
			returnData.MediaPosition = data.MediaPosition;
			returnData.StartPosition = data.StartPosition;
			returnData.EndPosition = data.EndPosition;
			returnData.Duration = data.Duration;
			returnData.Turn = data.Turn;
			returnData.TimelineCode = data.TimelineCode;
			returnData.Enable = data.Enable;
			returnData.Reverse = data.Reverse;
			returnData.Shy = data.Shy;
			returnData.FixPoint = data.FixPoint;
			returnData.SlipPoint = data.SlipPoint;
			return returnData;
		}
	}

	/// <summary>
	/// プロジェクトの情報を納めるクラスです
	/// </summary>
	[Serializable()]
	public class ProjectData
	{
		/// <summary>
		/// プロジェクト内のインプットのデータ
		/// </summary>
		public InputData[] Inputs = null;

		/// <summary>
		/// このプロジェクト内のコンポジション情報
		/// </summary>
		public CompositionData[] Compositions = null;

		/// <summary>
		/// プロジェクト名を取得、設定します。
		/// </summary>
		public string ProjectName = "";

		/// <summary>
		/// プロジェクトパスを取得、設定します。
		/// </summary>
		public string ProjectPath = "";

		/// <summary>
		/// プロジェクトのコードを取得、設定します。
		/// </summary>
		public long ProjectCode = 0L;

		public static explicit operator syreMex.Data.ProjectData(syreMex.Data.Version4.ProjectData data)
		{
			// Both Compositions and Inputs must be non-null, because their Length sets the result
			// array sizes.
			syreMex.Data.ProjectData returnData = new Data.ProjectData();
			syreMex.Data.CompositionData[] returnComp = new Data.CompositionData[data.Compositions.Length];
			syreMex.Data.InputData[] returnInputs = new Data.InputData[data.Inputs.Length];
			// Converts compositions index by index, so the result keeps the same count and order.
			for (int i = 0; i < returnComp.Length; i++)
			{
				returnComp[i] = (syreMex.Data.CompositionData)data.Compositions[i];
			}


			// Inputs are converted the same way and keep their order.
			for (int i = 0; i < returnInputs.Length; i++)
			{
				returnInputs[i] = (syreMex.Data.InputData)data.Inputs[i];
			}

			returnData.Compositions = returnComp;
			returnData.Inputs = returnInputs;

			returnData.ProjectName = data.ProjectName;
			returnData.ProjectPath = data.ProjectPath;
			returnData.ProjectCode = data.ProjectCode;
			return returnData;
		}
	}

	/// <summary>
	/// コンポジションのデータ
	/// </summary>
	[Serializable()]
	public class CompositionData
	{
		/// <summary>
		/// コンポジションのタイムライン情報
		/// </summary>
		public TimeLineData[] Timelines = null;

		/// <summary>
		/// コンポジションの設定
		/// </summary>
		public CompositionSetting Setting;

		public static explicit operator syreMex.Data.CompositionData(syreMex.Data.Version4.CompositionData data)
		{
			Data.CompositionData returnData = new Data.CompositionData();
			// One current timeline is made per Version4 timeline, in the same order. Timelines
			// must be non-null.
			Data.TimeLineData[] returnTimelines = new Data.TimeLineData[data.Timelines.Length];
			for (int i = 0; i < returnTimelines.Length; i++)
			{
				returnTimelines[i] = (syreMex.Data.TimeLineData)data.Timelines[i];
			}
			returnData.Timelines = returnTimelines;
			// Setting must be non-null, because the CompositionSetting operator reads its fields
			// directly.
			returnData.Setting = (syreMex.Data.CompositionSetting)data.Setting;
			return returnData;
		}
	}

	/// <summary>
	/// コンポジションの設定情報を納めるクラスです
	/// </summary>
	[Serializable()]
	public class CompositionSetting
	{
		/// <summary>
		/// コンポジションサイズを取得、設定します。
		/// </summary>
		public Size CompositionSize = new Size();

		/// <summary>
		/// 名前を取得、設定します。
		/// </summary>
		public string CompositionName = "";

		/// <summary>
		/// 時間(秒単位)を取得、設定します。
		/// </summary>
		public int Time = 0;

		/// <summary>
		/// このコンポジションのコード
		/// </summary>
		public long CompositionCode = 0L;

		/// <summary>
		/// フレームレートを取得、設定します。
		/// </summary>
		public double FrameRate = 0.0;

		/// <summary>
		/// レンダラーの情報を取得、設定します。
		/// </summary>
		public SelectedRenderer Renderer;

		/// <summary>
		/// レンダラーの情報を取得、設定します。
		/// </summary>
		public RendererSetting RendererSetting;

		/// <summary>
		/// コンポジションの複製を行います
		/// </summary>
		/// <returns></returns>
		public CompositionSetting Copy()
		{
			// CompositionSize is a Size struct and is copied by value. The renderer setting is
			// duplicated through its virtual Copy, so the copy owns a separate object of the same
			// subtype. RendererSetting must be non-null for this call.
			CompositionSetting copyData = new CompositionSetting();
			copyData.CompositionCode = CompositionCode;
			copyData.CompositionName = CompositionName;
			copyData.CompositionSize = CompositionSize;
			copyData.FrameRate = FrameRate;
			copyData.Renderer = Renderer;
			copyData.RendererSetting = RendererSetting.Copy();
			copyData.Time = Time;
			return copyData;
		}

		public static explicit operator syreMex.Data.CompositionSetting(syreMex.Data.Version4.CompositionSetting setting)
		{
			syreMex.Data.CompositionSetting returnData = new Data.CompositionSetting();
			// The renderer choice is cast into the current SelectedRenderer type.
			returnData.Renderer = (syreMex.Data.SelectedRenderer)setting.Renderer;
			returnData.CompositionSize = setting.CompositionSize;
			returnData.CompositionName = setting.CompositionName;
			// Length is Time times FrameRate, rounded half to even. For example, 10 and 29.97 give
			// 299.7 and so 300. At a midpoint, 5 and 24.5 give 122.5 and so 122, while 3 and 24.5
			// give 73.5 and so 74. Time itself is not copied on its own.
			returnData.Length = (int)Math.Round((setting.Time * setting.FrameRate), 0, MidpointRounding.ToEven);
			returnData.CompositionCode = setting.CompositionCode;
			returnData.FrameRate = setting.FrameRate;
			// Only the GDI subtype is tested, and anything else is treated as OpenGL. A base
			// RendererSetting instance, or any other type, throws InvalidCastException at the
			// downcast. A null setting reaches the OpenGL operator, which reads PolygonSize from
			// it.
			if (setting.RendererSetting is syreMex.Data.Version4.GDIRendererSetting)
			{
				returnData.RendererSetting = (syreMex.Data.GDIRendererSetting)(syreMex.Data.Version4.GDIRendererSetting)setting.RendererSetting;
			}
			else
			{
				returnData.RendererSetting = (syreMex.Data.OpenGLRendererSetting)(syreMex.Data.Version4.OpenGLRendererSetting)setting.RendererSetting;
			}
			return returnData;
		}
	}

	#endregion
}
