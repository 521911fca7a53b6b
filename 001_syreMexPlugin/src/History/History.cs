/*
 * 編集の取り消し (Undo) とやり直し (Redo) の記録です。編集コントロールは変更を適用してから
 * HistoryFactory で記録を作り、HistoryRequest で渡します。記録は作成時には何も呼び出さず、
 * Undo と Redo のときに保持したデリゲートを保持した引数で呼び出します。
 */
using System;

namespace syreMex.History {
	/// <summary>記録の種類</summary>
	public enum HistoryType {
		PropertyChange,
		KeyFrameAdd,
		KeyFrameTypeChange,
		KeyFramePaste,
		KeyFrameCut,
		KeyFrameDelete,
		KeyFrameMove,
		PresetEffectEnable,
	}

	public interface IHistory : IDisposable {
		HistoryType Type { get; }
		void Undo();
		void Redo();
	}

	/// <summary>記録を運ぶイベント引数です。リアルタイムプレビュー中は History が null になります</summary>
	public class HistoryEventArgs : EventArgs {
		private IHistory history;

		public HistoryEventArgs(IHistory history) {
			this.history = history;
		}

		public IHistory History {
			get { return history; }
		}
	}

	public static class HistoryFactory {
		/// <summary>Undo と Redo で同じメソッドを別の引数で呼ぶ記録を作ります</summary>
		public static HistoryEventArgs MakeSingle(Delegate method, object[] undoArgs, object[] redoArgs, HistoryType type) {
			// Passes method as both delegates; only the argument arrays differ.
			return MakeDual(method, method, undoArgs, redoArgs, type);
		}

		/// <summary>Undo と Redo で別のメソッドを呼ぶ記録を作ります</summary>
		public static HistoryEventArgs MakeDual(Delegate undoMethod, Delegate redoMethod, object[] undoArgs, object[] redoArgs, HistoryType type) {
			// Stores the delegates and arrays without invoking them; the arrays are kept by
			// reference, so later changes to them change what Undo and Redo pass.
			return new HistoryEventArgs(new DelegateHistory(undoMethod, redoMethod, undoArgs, redoArgs, type));
		}

		/// <summary>
		/// Private, so records come only from MakeSingle and MakeDual.
		/// </summary>
		private class DelegateHistory : IHistory {
			private Delegate undo, redo;
			private object[] undoArgs, redoArgs;
			private HistoryType type;

			public DelegateHistory(Delegate undo, Delegate redo, object[] undoArgs, object[] redoArgs, HistoryType type) {
				this.undo = undo;
				this.redo = redo;
				this.undoArgs = undoArgs;
				this.redoArgs = redoArgs;
				this.type = type;
			}

			public HistoryType Type {
				get { return type; }
			}

			public void Undo() {
				// DynamicInvoke needs undoArgs to match the delegate's parameters in count and
				// type, and wraps exceptions from the method in TargetInvocationException.
				undo.DynamicInvoke(undoArgs);
			}

			public void Redo() {
				redo.DynamicInvoke(redoArgs);
			}

			/// <summary>デリゲートと引数への参照を手放します</summary>
			public void Dispose() {
				// After Dispose, Undo or Redo throws NullReferenceException.
				undo = redo = null;
				undoArgs = redoArgs = null;
			}
		}
	}
}
