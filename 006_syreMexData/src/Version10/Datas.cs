using System;
using syreMex.Plugin.Utils;

namespace syreMex.Data.Version10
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

		public static explicit operator Data.AudioMaterialElementData(AudioMaterialElementData data)
		{
			Data.AudioMaterialElementData a = new Data.AudioMaterialElementData();
			a.Left = data.Left;
			a.Right = data.Right;
			return a;
		}
	}
}
