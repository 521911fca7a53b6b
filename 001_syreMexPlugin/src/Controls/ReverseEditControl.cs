/*
 * オン・オフのプロパティを押しボタンで切り替えるコントロールです。ボタンを押すたびにカーソル位置の値を
 * 反転して設定します。値は補間せず、次のキーフレームまで保ちます。
 */
using System;
using System.Windows.Forms;

using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;
using syreMex.Plugin.Property;

namespace syreMex.Plugin.Controls {
	/// <summary>反転ボタンによるオン・オフパラメータ用の編集コントロール</summary>
	public class ReverseEditControl : PropertyEditSkeleton, IPropertyEditControl, IScalingTimeline, ISynchronizeKeyFrame {
		string n = "";
		/// <summary>
		/// Used when GetKeyFrame returns null; CursorPoint and GetProperty need it set first.
		/// </summary>
		BooleanProperty def;
		/// <summary>カーソル位置の値を表示している間は true で、ユーザーの操作として扱いません</summary>
		bool cursorChange;
		CheckBox checkBox1;

		public ReverseEditControl(string name) : base() {
			InitializeComponent();
			n = name;
			checkBox1.Text = n;
			RequestSetKeyFrame = RequestSetKey;
			SetCopyMethod(property => property is BooleanProperty, property => new BooleanProperty(PropertyName, ((BooleanProperty)property).TypeSafeValue));
			InterpolationMode = 0;
		}

		public string PropertyName {
			get { return n; }
		}

		public override int CursorPoint {
			get { return base.CursorPoint; }
			set {
				base.CursorPoint = value;
				// Setting Checked raises CheckedChanged; without the flag, moving the cursor would
				// write the shown value back as an edit.
				cursorChange = true;
				checkBox1.Checked = ((BooleanProperty)GetProperty(value)).TypeSafeValue;
				cursorChange = false;
			}
		}

		public IEffectProperty GetProperty(int index) {
			KeyFrame kf = GetKeyFrame(index);
			// Holds the key frame's value as is; no next key frame is looked up.
			return new BooleanProperty(n, ((BooleanProperty)(kf != null ? kf.Property : def)).TypeSafeValue);
		}

		public void SetDefaultProperty(IEffectProperty property) {
			def = (BooleanProperty)property;
			// Guards the CheckedChanged raised while the default is shown.
			cursorChange = true;
			checkBox1.Checked = def.TypeSafeValue;
			cursorChange = false;
		}

		private void RequestSetKey(int index) {
			SetPropertyAt(GetProperty(index), index);
		}

		/// <summary>押されたボタンはカーソル位置の値を反転した状態になっているので、それを設定します</summary>
		private void checkBox1_CheckedChanged(object sender, EventArgs e) {
			if (!cursorChange) {
				// A button-style CheckBox flips Checked on click, so e.g. a cursor value of false
				// arrives here as true and is set.
				SetProperty(new BooleanProperty(n, checkBox1.Checked));
			}
		}

		private void InitializeComponent() {
			this.checkBox1 = new CheckBox();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.SuspendLayout();
			this.splitContainer1.Panel1.Controls.Add(this.checkBox1);
			// 
			// checkBox1
			// 
			this.checkBox1.Appearance = Appearance.Button;
			this.checkBox1.Dock = DockStyle.Fill;
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.checkBox1.CheckedChanged += new EventHandler(this.checkBox1_CheckedChanged);
			// 
			// ReverseEditControl
			// 
			this.Name = "ReverseEditControl";
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
