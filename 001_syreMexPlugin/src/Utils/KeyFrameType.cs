/*
 * キーフレームの種類です。編集コントロールはこの値でキーフレームから次のキーフレームまでの補間を選びます。
 * None は種類の変更がないことを表します。
 */
namespace syreMex.Plugin.Utils {
	/// <summary>キーフレームから次のキーフレームへの補間の種類</summary>
	public enum KeyFrameType {
		None,
		/// <summary>次のキーフレームまで値を保ちます</summary>
		Fixed,
		/// <summary>リニア</summary>
		Changeable,
		/// <summary>CatmullRom</summary>
		InterpolationMode2,
		/// <summary>スプライン</summary>
		InterpolationMode3,
	}
}
