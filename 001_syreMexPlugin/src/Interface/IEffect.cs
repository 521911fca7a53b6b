/*
 * エフェクトプラグインが実装するインターフェイスです。ホストは Initialize、GetDefaultProperty、
 * GetControls の順に呼び出し、各コントロールの GetProperty(frame) で得たプロパティを
 * ProcessingImage または ProcessingAudio に渡します。
 */
using System;
using System.Drawing;

using syreMex.Plugin.Utils;

namespace syreMex.Plugin.Interface {
	/// <summary>
	/// Extends IDisposable, so the effect is released through Dispose.
	/// </summary>
	public interface IEffect : IDisposable {
		string PluginName { get; }
		string Category { get; }
		/// <summary>プリセットのプロパティを持つかどうか</summary>
		bool PresetProperty { get; }
		/// <summary>対応するメディアの種類</summary>
		MediaType CorrespondingType { get; }
		/// <summary>GetDefaultProperty と Processing* より先に呼ばれます</summary>
		void Initialize(IHost host, MediaInfo info);
		IPropertyEditControl[] GetControls();
		IEffectProperty[] GetDefaultProperty();
		KeyFrame[] GetPresetProperty(int index, string propertyName);
		Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property);
		byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property);
	}
}
