/*
 * エディタのトラック (タイムライン上に置かれたメディア) です。エディタが実装します。
 * 実装クラスは公開メソッド GetEffect() を持ち、その配列の要素はフィールド ef (IEffect) と
 * enable (bool) を持ちます。DemonMirror、Echo、TimeWarp がリフレクションで使います。
 */
using syreMex.Plugin.Utils;

namespace syreMex.Plugin.Interface {
	public interface ITimeline {
		/// <summary>メディア内で使う最初のフレーム</summary>
		int StartPoint { get; }
		/// <summary>メディア内で使う最後のフレーム</summary>
		int EndPoint { get; }
		/// <summary>メディアのフレーム 0 が置かれるタイムライン上のフレーム</summary>
		int MediaPosition { get; }
		MediaInfo Info { get; }
		/// <summary>タイムライン上のフレームの画像を返します。applyEffect が true ならエフェクトを適用します</summary>
		AnchorImage GetImage(int frame, bool applyEffect);
	}
}
