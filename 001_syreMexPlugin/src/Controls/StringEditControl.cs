/*
 * 文字列のプロパティをタイムライン上で編集するコントロールです。テキストボックスで Enter を押すか
 * フォーカスが離れたときに、入力した文字列をカーソル位置に設定します。文字列は補間せず、固定の
 * キーフレームだけを持ちます。
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;
using syreMex.Plugin.Property;

namespace syreMex.Plugin.Controls {
	/// <summary>文字列パラメータ用の編集コントロール</summary>
	public class StringEditControl : PropertyEditSkeleton, IPropertyEditControl, IScalingTimeline, ISynchronizeKeyFrame {
		string n = "";
		/// <summary>
		/// Needed by GetProperty for frames with no key frame, so SetDefaultProperty must precede
		/// cursor moves.
		/// </summary>
		StringProperty def;
		Label label1;
		TextBox textBox1;

		public StringEditControl(string name) : base() {
			InitializeComponent();
			n = name;
			label1.Text = n;
			RequestSetKeyFrame = RequestSetKey;
			SetCopyMethod(property => property is StringProperty, property => new StringProperty(PropertyName, ((StringProperty)property).TypeSafeValue));
			InterpolationMode = 0;
		}

		public string PropertyName {
			get { return n; }
		}

		/// <summary>カーソル位置の文字列を表示し、確定していない入力は捨てます</summary>
		public override int CursorPoint {
			get { return base.CursorPoint; }
			set {
				base.CursorPoint = value;
				// Replacing Text here does not call Commit, since only KeyUp and Leave do.
				textBox1.Text = ((StringProperty)GetProperty(value)).TypeSafeValue;
			}
		}

		public IEffectProperty GetProperty(int index) {
			KeyFrame kf = GetKeyFrame(index);
			// No interpolation: the key frame's string, or the default when GetKeyFrame returns
			// null, is held.
			return new StringProperty(n, ((StringProperty)(kf != null ? kf.Property : def)).TypeSafeValue);
		}

		public void SetDefaultProperty(IEffectProperty property) {
			def = (StringProperty)property;
			textBox1.Text = def.TypeSafeValue;
		}

		private void RequestSetKey(int index) {
			SetPropertyAt(GetProperty(index), index);
		}

		/// <summary>カーソル位置の文字列から変わったときだけ設定します</summary>
		private void Commit() {
			// Pressing Enter commits, and leaving the box then calls Commit again; that second
			// call finds the text equal to the stored value and adds no edit.
			if (textBox1.Text != ((StringProperty)GetProperty(CursorPoint)).TypeSafeValue) {
				SetProperty(new StringProperty(n, textBox1.Text));
			}
		}

		private void textBox1_KeyUp(object sender, KeyEventArgs e) {
			if (e.KeyCode == Keys.Return) {
				Commit();
			}
		}

		private void textBox1_Leave(object sender, EventArgs e) {
			Commit();
		}

		/// <summary>
		/// The text box is added before the label so the Left-docked label is laid out first and
		/// the Fill text box takes the rest.
		/// </summary>
		private void InitializeComponent() {
			this.label1 = new Label();
			this.textBox1 = new TextBox();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.SuspendLayout();
			this.splitContainer1.Panel1.Controls.Add(this.textBox1);
			this.splitContainer1.Panel1.Controls.Add(this.label1);
			// 
			// label1
			// 
			this.label1.Dock = DockStyle.Left;
			this.label1.Name = "label1";
			this.label1.TextAlign = ContentAlignment.MiddleLeft;
			this.label1.Width = 80;
			// 
			// textBox1
			// 
			this.textBox1.Dock = DockStyle.Fill;
			this.textBox1.Name = "textBox1";
			this.textBox1.KeyUp += new KeyEventHandler(this.textBox1_KeyUp);
			this.textBox1.Leave += new EventHandler(this.textBox1_Leave);
			// 
			// StringEditControl
			// 
			this.Name = "StringEditControl";
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel1.PerformLayout();
			this.splitContainer1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
