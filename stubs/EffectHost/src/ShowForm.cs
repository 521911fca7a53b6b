/*
 * エディタのエフェクト設定画面の代わりです。エフェクトの編集コントロールを並べ、HistoryRequest のたびに
 * プレビューを描き直します。Ctrl+Z と Ctrl+Y で記録 (IHistory) を元に戻し、やり直します。
 * エディタと同じく、どのコントロールにも同じ SplitterDistance を設定し、変更・元に戻す・やり直しのたびに
 * CursorPoint を設定し直して、コントロールに今の値を表示させます。
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using syreMex.History;
using syreMex.Plugin.Interface;

namespace syreMex.EffectHost {
	public class ShowForm : Form {
		private readonly Track track;
		private readonly int frame;
		private readonly IPropertyEditControl[] controls;
		private readonly PictureBox preview = new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom };
		private readonly Stack<IHistory> undo = new Stack<IHistory>(), redo = new Stack<IHistory>();

		public ShowForm(Track track, EffectItem item, int frame) {
			this.track = track;
			this.frame = frame;
			controls = item.Controls;
			Text = item.ef.PluginName;
			Size = new Size(1000, 600);
			var list = new FlowLayoutPanel { Dock = DockStyle.Left, Width = 520, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };
			foreach (IPropertyEditControl c in item.Controls) {
				c.HistoryRequest += (s, e) => {
					if (e.History != null) {
						undo.Push(e.History);
						redo.Clear();
					}
					Render();
				};
				((Control)c).Width = 490;
				c.SplitterDistance = 200;
				list.Controls.Add((Control)c);
			}
			Controls.Add(preview);
			Controls.Add(list);
			Render();
		}

		private void Render() {
			foreach (IPropertyEditControl c in controls) {
				c.CursorPoint = frame;
			}
			Image old = preview.Image;
			preview.Image = track.GetImage(frame, true).Image;
			if (old != null) {
				old.Dispose();
			}
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
			Stack<IHistory> from = keyData == (Keys.Control | Keys.Z) ? undo : keyData == (Keys.Control | Keys.Y) ? redo : null;
			if (from == null || from.Count == 0) {
				return base.ProcessCmdKey(ref msg, keyData);
			}
			IHistory h = from.Pop();
			if (from == undo) {
				h.Undo();
				redo.Push(h);
			} else {
				h.Redo();
				undo.Push(h);
			}
			Render();
			return true;
		}
	}
}
