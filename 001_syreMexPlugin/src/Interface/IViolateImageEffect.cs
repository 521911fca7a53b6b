/*
 * 出力画像の大きさと基準点を自分で決めるエフェクトが IEffect に加えて実装します。ホストは実装されていれば
 * Bitmap 版の ProcessingImage の代わりにこちらを呼びます。
 */
using syreMex.Plugin.Utils;

namespace syreMex.Plugin.Interface {
	public interface IViolateImageEffect {
		AnchorImage ProcessingImage(AnchorImage image, IEffectProperty[] property);
	}
}
