/*
 * エフェクトに渡すプロパティ値の共通インターフェイスです。キーフレームと共にクリップボードやプロジェクト
 * ファイルへシリアル化されるため、実装は [Serializable] とします。Value は Equals で値として比較できる
 * ものを返します (PropertyEditSkeleton は値が等しいとき履歴を作りません)。
 */
namespace syreMex.Plugin.Interface {
	public interface IEffectProperty {
		/// <summary>プロパティ名。編集コントロールの名前と一致します</summary>
		string PropertyName { get; }
		/// <summary>値をボックス化して取得・設定します</summary>
		object Value { get; set; }
	}
}
