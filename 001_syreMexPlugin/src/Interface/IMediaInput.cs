/*
 * メディアを読み込む入力プラグインが実装します。
 */
using System;
using System.Drawing;

using syreMex.Plugin.Utils;

namespace syreMex.Plugin.Interface {
	/// <summary>
	/// Extends IDisposable, so the input is released through Dispose.
	/// </summary>
	public interface IMediaInput : IDisposable {
		string PluginName { get; }
		string FileName { get; }
		/// <summary>対応するファイルの種類</summary>
		string CorrespondingType { get; }
		void Initialize(IHost host);
		bool LoadFile(string file);
		MediaInfo GetMediaInfo();
		int GetLength();
		Bitmap GetFrame(int index);
		byte[] GetAudio();
		byte[] GetFrameAudio(int index);
	}

	/// <summary>親の入力に属する子の入力です</summary>
	public interface IInputChild {
		long InputCode { get; }
		IMediaInput Parent { get; }
	}
}
