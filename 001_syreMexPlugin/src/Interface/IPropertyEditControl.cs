/*
 * エフェクトのプロパティを編集するコントロールのインターフェイスです。ホストやグループコントロールが
 * タイムラインの状態を渡し、GetProperty でフレームごとの値を取り出します。SetDefaultProperty を
 * 最初に呼びます。
 */
using System;

using syreMex.History;
using syreMex.Plugin.Utils;

namespace syreMex.Plugin.Interface {
	public interface IPropertyEditControl {
		string PropertyName { get; }
		int Length { get; set; }
		int Position { get; set; }
		int CursorPoint { get; set; }
		int SplitterDistance { get; set; }
		/// <summary>編集のたびに元に戻すための記録と共に発生します</summary>
		event EventHandler<HistoryEventArgs> HistoryRequest;
		/// <summary>
		/// The shown controls build a new property object on each call, so a caller may keep or
		/// change it without touching the control's key frames.
		/// </summary>
		IEffectProperty GetProperty(int index);
		/// <summary>
		/// The shown controls cast the argument to their own property type, so any other type
		/// throws InvalidCastException.
		/// </summary>
		void SetDefaultProperty(IEffectProperty property);
		KeyFrame[] GetKeyFrames();
		void SetKeyFrames(KeyFrame[] frames);
	}

	/// <summary>タイムラインの拡大率 (10 ピクセルあたりのフレーム数) を受け取るコントロール</summary>
	public interface IScalingTimeline {
		int TimelineScale { get; set; }
	}

	/// <summary>アイテムの移動に合わせてキーフレームを動かすコントロール</summary>
	public interface ISynchronizeKeyFrame {
		bool Synchronize { get; }
		void SynchronizeKeyFrame(int moved);
	}

	/// <summary>展開メニューの要求を通知するグループコントロール</summary>
	public interface IExtendEvent {
		event EventHandler ExtendMenu;
	}

	/// <summary>表示用の文字列を返します</summary>
	public interface IGetString {
		string GetString();
	}
}
