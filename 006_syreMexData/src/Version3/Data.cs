/*
 * Declares the Version3 camera, audio, timeline, project and composition records and converts each
 * one into the same-named type under Data. ProjectData's operator converts every composition and
 * input. Each composition converts its timelines and its setting. Each timeline converts its
 * material by picking the concrete subtype, then its effects and its frame interpolation.
 * CompositionSetting also turns Time and FrameRate into the target's Length and rebuilds the
 * renderer setting according to its subtype.
 */
using System;
using System.Collections.Generic;
using syreMex.Plugin.Utils;
using System.Drawing;

namespace syreMex.Data.Version3
{
	/// <summary>
	/// OpenGL用のカメラマテリアルデータです。
	/// </summary>
	[Serializable]
	public class OpenGLCameraMaterialData : MaterialData
	{
		/// <summary>
		/// 座標。
		/// </summary>
		public KeyFrame[] Point;
		/// <summary>
		/// 注視点。
		/// </summary>
		public KeyFrame[] Target;
		/// <summary>
		/// 回転角。
		/// </summary>
		public KeyFrame[] Radian;
		/// <summary>
		/// 鏡。
		/// </summary>
		public KeyFrame[] Option;
		/// <summary>
		/// サイズ。
		/// </summary>
		public KeyFrame[] Size;

		/// <summary>
		/// コンストラクタ。
		/// </summary>
		/// <param name="data">継承中身</param>
		public OpenGLCameraMaterialData(MaterialData data)
		{
			this.Parent = data.Parent;
			this.EnableExpression = data.EnableExpression;
			this.Expression = data.Expression;
		}

		/// <summary>
		/// Base fields go through the MaterialData operator by way of the upcast. The five camera
		/// arrays are then attached unchanged.
		/// </summary>
		public static explicit operator Data.OpenGLCameraMaterialData(OpenGLCameraMaterialData data)
		{
			Data.OpenGLCameraMaterialData n = new Data.OpenGLCameraMaterialData((Data.MaterialData)(MaterialData)data);
			n.Point = data.Point;
			n.Target = data.Target;
			n.Radian = data.Radian;
			n.Option = data.Option;
			n.Size = data.Size;
			return n;
		}
	}

	/// <summary>
	/// 音声素材データです。
	/// </summary>
	[Serializable]
	public class AudioMaterialData : MaterialData
	{
		/// <summary>
		/// 右音量。
		/// </summary>
		public KeyFrame[] Right;
		/// <summary>
		/// 左音量。
		/// </summary>
		public KeyFrame[] Left;

		/// <summary>
		/// コンストラクタ。
		/// </summary>
		/// <param name="data">継承中身</param>
		public AudioMaterialData(MaterialData data)
		{
			this.Parent = data.Parent;
			this.EnableExpression = data.EnableExpression;
			this.Expression = data.Expression;
		}

		/// <summary>
		/// The Right and Left keyframe arrays are attached after the base conversion. No other
		/// field is added.
		/// </summary>
		public static explicit operator Data.AudioMaterialData(AudioMaterialData data)
		{
			Data.AudioMaterialData n = new Data.AudioMaterialData((Data.MaterialData)(MaterialData)data);
			n.Right = data.Right;
			n.Left = data.Left;
			return n;
		}
	}

	/// <summary>
	/// 音声素材データです。
	/// </summary>
	[Serializable]
	public class AudioMaterialElementData
	{
		/// <summary>
		/// 右音量。
		/// </summary>
		public KeyFrame[] Right;
		/// <summary>
		/// 左音量。
		/// </summary>
		public KeyFrame[] Left;

		/// <summary>
		/// This type does not derive from MaterialData, so only the two arrays are moved.
		/// </summary>
		public static explicit operator Data.AudioMaterialElementData(AudioMaterialElementData data)
		{
			Data.AudioMaterialElementData a = new Data.AudioMaterialElementData();
			a.Left = data.Left;
			a.Right = data.Right;
			return a;
		}
	}

	/// <summary>
	/// タイムライン情報を管理するクラスです。
	/// </summary>
	[Serializable]
	public class TimeLineData
	{
		/// <summary>
		/// 親動画のファイル名です。
		/// プロジェクトに含まれているか確認するために使います。
		/// </summary>
		public string ParentFilename = "";

		/// <summary>
		/// 親動画の処理プラグインの名前です。
		/// プロジェクトに含まれているか確認するために使います。
		/// </summary>
		public string ParentPluginName = "";

		/// <summary>
		/// 読み込んだ動画のファイル名です。
		/// </summary>
		public string Filename = "";

		/// <summary>
		/// 読み込んだ動画の処理プラグインの名前です。
		/// </summary>
		public string PluginName = "";

		/// <summary>
		/// このタイムラインの名前です。
		/// </summary>
		public string TimelineName = "";

		/// <summary>
		/// 素材データです。
		/// </summary>
		public MaterialData Material;

		/// <summary>
		/// エフェクトデータです。
		/// </summary>
		public EffectData[] Effects;

		/// <summary>
		/// フレーム補間情報です。
		/// </summary>
		public FrameInterpolation Interpolation;

		/// <summary>
		/// 動画のコードです。
		/// </summary>
		public long InputCode;

		/// <summary>
		/// メディア上のフレーム位置です。
		/// </summary>
		public int MediaPosition;

		/// <summary>
		/// 表示開始フレーム位置です。
		/// </summary>
		public int StartPosition;
		/// <summary>
		/// 表示終了フレーム位置です。
		/// </summary>
		public int EndPosition;

		/// <summary>
		/// 再生時間です。
		/// </summary>
		public int Duration;

		/// <summary>
		/// ユーザーが弄る配列順です。
		/// </summary>
		public int Turn;

		/// <summary>
		/// タイムラインの識別コードです。
		/// </summary>
		public int TimelineCode;

		/// <summary>
		/// 有効かどうかです。
		/// </summary>
		public bool Enable = true;
		/// <summary>
		/// 逆再生有効かどうかです。
		/// </summary>
		public bool Reverse;
		/// <summary>
		/// 眠っているかどうかです。
		/// </summary>
		public bool Shy;
		/// <summary>
		/// ドロップポイント固定かどうかです。
		/// </summary>
		public bool FixPoint;
		/// <summary>
		/// ドラッグ時の挙動が無効化かどうかです。
		/// </summary>
		public bool SlipPoint;


		public static explicit operator Data.TimeLineData(TimeLineData data)
		{
			// The target is built from scratch. SpecialData has no Version3 counterpart here, so
			// it starts as an empty dictionary.
			Data.TimeLineData t = new Data.TimeLineData();
			t.SpecialData = new Dictionary<string, object>();
			// Each is-test selects the concrete material so that its own operator runs and the
			// result keeps the subtype's keyframes. Anything unmatched is cast to
			// AudioMaterialData, so a non-audio type missing from this chain throws
			// InvalidCastException there. Material must be non-null.
			if (data.Material is GDIMaterialData)
				t.Material = (Data.GDIMaterialData)(GDIMaterialData)data.Material;
			else if (data.Material is GDICompositionMaterialData)
				t.Material = (Data.GDICompositionMaterialData)(GDICompositionMaterialData)data.Material;
			else if (data.Material is Ex2DMaterialData)
				t.Material = (Data.Ex2DMaterialData)(Ex2DMaterialData)data.Material;
			else if (data.Material is Ex2DCompositionMaterialData)
				t.Material = (Data.Ex2DCompositionMaterialData)(Ex2DCompositionMaterialData)data.Material;
			else if (data.Material is OpenGLMaterialData)
				t.Material = (Data.OpenGLMaterialData)(OpenGLMaterialData)data.Material;
			else if (data.Material is OpenGLCompositionMaterialData)
				t.Material = (Data.OpenGLCompositionMaterialData)(OpenGLCompositionMaterialData)data.Material;
			else if (data.Material is OpenGLCameraMaterialData)
				t.Material = (Data.OpenGLCameraMaterialData)(OpenGLCameraMaterialData)data.Material;
			else
				t.Material = (Data.AudioMaterialData)(AudioMaterialData)data.Material;
			// Effects are converted in index order into an array of the same length. Effects must
			// be non-null because its Length is read first.
			Data.EffectData[] e = new Data.EffectData[data.Effects.Length];
			for (int i = 0; i < e.Length; i++)
				e[i] = (Data.EffectData)data.Effects[i];
			t.Effects = e;
			t.Interpolation = (Data.FrameInterpolation)data.Interpolation;
			t.ParentFilename = data.ParentFilename;
			t.ParentPluginName = data.ParentPluginName;
			t.Filename = data.Filename;
			t.PluginName = data.PluginName;
			t.TimelineName = data.TimelineName;
			t.InputCode = data.InputCode;
			t.MediaPosition = data.MediaPosition;
			t.StartPosition = data.StartPosition;
			t.EndPosition = data.EndPosition;
			t.Duration = data.Duration;
			t.Turn = data.Turn;
			t.TimelineCode = data.TimelineCode;
			t.Enable = data.Enable;
			t.Reverse = data.Reverse;
			t.Shy = data.Shy;
			t.FixPoint = data.FixPoint;
			t.SlipPoint = data.SlipPoint;
			return t;
		}
	}

	/// <summary>
	/// プロジェクト情報を管理するクラスです。
	/// </summary>
	[Serializable]
	public class ProjectData
	{
		/// <summary>
		/// プロジェクトの名前です。
		/// </summary>
		public string ProjectName = "";

		/// <summary>
		/// プロジェクトの場所です。
		/// </summary>
		public string ProjectPath = "";

		/// <summary>
		/// プロジェクト内の入力動画データです。
		/// </summary>
		public InputData[] Inputs;

		/// <summary>
		/// プロジェクト内の合成動画データです。
		/// </summary>
		public CompositionData[] Compositions;

		/// <summary>
		/// プロジェクトの識別コードです。
		/// </summary>
		public long ProjectCode;

		/// <summary>
		/// Compositions and Inputs each become arrays of the same length and order. Both must be
		/// non-null, and empty arrays give empty results.
		/// </summary>
		public static explicit operator Data.ProjectData(ProjectData data)
		{
			Data.ProjectData d = new Data.ProjectData();
			Data.CompositionData[] c = new Data.CompositionData[data.Compositions.Length];
			Data.InputData[] i = new Data.InputData[data.Inputs.Length];
			for (int j = 0; j < c.Length; j++)
				c[j] = (Data.CompositionData)data.Compositions[j];
			for (int j = 0; j < i.Length; j++)
				i[j] = (Data.InputData)data.Inputs[j];
			d.Compositions = c;
			d.Inputs = i;
			d.ProjectName = data.ProjectName;
			d.ProjectPath = data.ProjectPath;
			d.ProjectCode = data.ProjectCode;
			return d;
		}
	}

	/// <summary>
	/// 合成動画情報を管理するクラスです。
	/// </summary>
	[Serializable]
	public class CompositionData
	{
		/// <summary>
		/// 合成動画内のタイムラインデータです。
		/// </summary>
		public TimeLineData[] Timelines;

		/// <summary>
		/// 合成動画の設定データです。
		/// </summary>
		public CompositionSetting Setting;

		/// <summary>
		/// Each timeline is converted in order, and then the setting through its own operator,
		/// which also computes Length.
		/// </summary>
		public static explicit operator Data.CompositionData(CompositionData data)
		{
			Data.CompositionData c = new Data.CompositionData();
			Data.TimeLineData[] t = new Data.TimeLineData[data.Timelines.Length];
			for (int i = 0; i < t.Length; i++)
				t[i] = (Data.TimeLineData)data.Timelines[i];
			c.Timelines = t;
			c.Setting = (Data.CompositionSetting)data.Setting;
			return c;
		}
	}

	/// <summary>
	/// 合成動画の設定項目を管理するクラスです。
	/// </summary>
	[Serializable]
	public class CompositionSetting
	{
		/// <summary>
		/// 使用するレンダラです。
		/// </summary>
		public SelectedRenderer Renderer;

		/// <summary>
		/// 合成動画のサイズです。
		/// </summary>
		public Size CompositionSize = new Size();

		/// <summary>
		/// 合成動画の動画名です。
		/// </summary>
		public string CompositionName = "";

		/// <summary>
		/// 動画の長さです。
		/// </summary>
		public int Time;

		/// <summary>
		/// 合成動画の識別コードです。
		/// </summary>
		public long CompositionCode;

		/// <summary>
		/// フレームレートです。
		/// </summary>
		public double FrameRate;

		/// <summary>
		/// レンダラの設定です。
		/// </summary>
		public RendererSetting RendererSetting;

		/// <summary>
		/// このインスタンスの完全なコピーを作成します。
		/// </summary>
		/// <returns>このインスタンスのすべてのプロパティおよびフィールドが複写された Object。</returns>
		public CompositionSetting Copy()
		{
			// Copies every field. CompositionSize is a Size struct, so it is copied by value.
			// RendererSetting goes through its Copy method and must be non-null, since Copy is
			// called on it.
			CompositionSetting s = new CompositionSetting();
			s.CompositionCode = this.CompositionCode;
			s.CompositionName = this.CompositionName;
			s.CompositionSize = this.CompositionSize;
			s.FrameRate = this.FrameRate;
			s.Renderer = this.Renderer;
			s.RendererSetting = this.RendererSetting.Copy();
			s.Time = this.Time;
			return s;
		}


		public static explicit operator Data.CompositionSetting(CompositionSetting setting)
		{
			Data.CompositionSetting setting2 = new Data.CompositionSetting();
			setting2.Renderer = (Data.SelectedRenderer)setting.Renderer;
			setting2.CompositionSize = setting.CompositionSize;
			setting2.CompositionName = setting.CompositionName;
			// Length is Time times FrameRate, rounded to the nearest integer with halves going to
			// the even neighbour. Time 10 at 29.97 gives 299.7, stored as 300. Time 1 at 2.5 gives
			// exactly 2.5, stored as 2. Time 3 at 0.5 gives 1.5, also stored as 2.
			setting2.Length = (int)Math.Round(setting.Time * setting.FrameRate, 0, MidpointRounding.ToEven);
			setting2.CompositionCode = setting.CompositionCode;
			setting2.FrameRate = setting.FrameRate;
			// Only two renderer kinds are told apart. A GDI setting converts through its own
			// operator, and anything else is cast to OpenGLRendererSetting, so any other subtype
			// throws InvalidCastException here.
			if (setting.RendererSetting is GDIRendererSetting)
				setting2.RendererSetting = (Data.GDIRendererSetting)(GDIRendererSetting)setting.RendererSetting;
			else
				setting2.RendererSetting = (Data.OpenGLRendererSetting)(OpenGLRendererSetting)setting.RendererSetting;
			return setting2;
		}
	}
}
