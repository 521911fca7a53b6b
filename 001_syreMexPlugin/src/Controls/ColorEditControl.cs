/*
 * 色のプロパティをタイムライン上で編集するコントロールです。色見本をクリックすると色の設定ダイアログを開き、
 * スポイト (syringe) を押したまま画面上の点で離すと、その点の色を取ります。リニアのキーフレームの間は
 * ARGB の各成分を直線で補間し、それ以外は次のキーフレームまで色を保ちます。
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;
using syreMex.Plugin.Property;

namespace syreMex.Plugin.Controls {
	/// <summary>色パラメータ用の編集コントロール</summary>
	public class ColorEditControl : PropertyEditSkeleton, IPropertyEditControl, IScalingTimeline, ISynchronizeKeyFrame {
		string n = "";
		/// <summary>
		/// Used for frames where GetKeyFrame returns null; SetDefaultProperty must set it before
		/// such a frame is read, or def.TypeSafeValue throws NullReferenceException.
		/// </summary>
		ColorProperty def;
		Label label1;
		/// <summary>色見本。背景色にカーソル位置の色を表示します</summary>
		Label label2;
		/// <summary>スポイト</summary>
		Label label3;

		public ColorEditControl(string name) : base() {
			InitializeComponent();
			n = name;
			label1.Text = n;
			RequestSetKeyFrame = RequestSetKey;
			// Copies accept only ColorProperty and are rebuilt under this control's name, so a
			// pasted color takes PropertyName.
			SetCopyMethod(property => property is ColorProperty, property => new ColorProperty(PropertyName, ((ColorProperty)property).TypeSafeValue));
			InterpolationMode = 1;
			InterpolationName1 = "リニア";
		}

		public string PropertyName {
			get { return n; }
		}

		public override int CursorPoint {
			get { return base.CursorPoint; }
			set {
				base.CursorPoint = value;
				label2.BackColor = ((ColorProperty)GetProperty(value)).TypeSafeValue;
			}
		}

		public IEffectProperty GetProperty(int index) {
			KeyFrame kf = GetKeyFrame(index);
			if (kf == null) {
				return new ColorProperty(n, def.TypeSafeValue);
			}
			Color c = ((ColorProperty)kf.Property).TypeSafeValue;
			// At index == kf.Frame the key frame's own color is used without a lookup; a
			// non-Changeable key frame, or one with no next key frame, holds its color.
			KeyFrame next = kf.Type == KeyFrameType.Changeable && index != kf.Frame ? GetNextKeyFrame(kf.Frame) : null;
			if (next == null) {
				return new ColorProperty(n, c);
			}
			Color d = ((ColorProperty)next.Property).TypeSafeValue;
			// Each channel is computed separately, e.g. key frames at 10 and 20 with R 255 and 0
			// give R at 15 from CalcParameter(10, 255, 20, 0, 15); Color.FromArgb throws
			// ArgumentException for any channel outside 0 to 255.
			return new ColorProperty(n, Color.FromArgb(
				PluginUtils.CalcParameter(kf.Frame, c.A, next.Frame, d.A, index),
				PluginUtils.CalcParameter(kf.Frame, c.R, next.Frame, d.R, index),
				PluginUtils.CalcParameter(kf.Frame, c.G, next.Frame, d.G, index),
				PluginUtils.CalcParameter(kf.Frame, c.B, next.Frame, d.B, index)));
		}

		public void SetDefaultProperty(IEffectProperty property) {
			def = (ColorProperty)property;
			label2.BackColor = def.TypeSafeValue;
		}

		private void RequestSetKey(int index) {
			// Stores the value shown at index, interpolated or held, as that frame's own value.
			SetPropertyAt(GetProperty(index), index);
		}

		private void SetColor(Color color) {
			label2.BackColor = color;
			SetProperty(new ColorProperty(n, color));
		}

		/// <summary>ダイアログは不透明度を扱わないため、今の色の A を保ちます</summary>
		private void label2_Click(object sender, EventArgs e) {
			OnEnter(e);
			using (ColorDialog dialog = new ColorDialog()) {
				dialog.Color = label2.BackColor;
				dialog.FullOpen = true;
				if (dialog.ShowDialog() == DialogResult.OK) {
					SetColor(Color.FromArgb(label2.BackColor.A, dialog.Color));
				}
			}
		}

		/// <summary>押したときにマウスがキャプチャされるため、どこで離しても呼ばれます</summary>
		private void label3_MouseUp(object sender, MouseEventArgs e) {
			using (Bitmap pixel = new Bitmap(1, 1))
			using (Graphics g = Graphics.FromImage(pixel)) {
				// Cursor.Position is in screen coordinates, as CopyFromScreen expects, so the 1x1
				// bitmap gets the pixel under the pointer at release.
				g.CopyFromScreen(Cursor.Position, Point.Empty, pixel.Size);
				SetColor(pixel.GetPixel(0, 0));
			}
		}

		/// <summary>
		/// Controls added later are docked first, so label3 takes the right edge, label2 sits left
		/// of it and the Fill label1 takes the rest.
		/// </summary>
		private void InitializeComponent() {
			this.label1 = new Label();
			this.label2 = new Label();
			this.label3 = new Label();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.SuspendLayout();
			this.splitContainer1.Panel1.Controls.Add(this.label1);
			this.splitContainer1.Panel1.Controls.Add(this.label2);
			this.splitContainer1.Panel1.Controls.Add(this.label3);
			// 
			// label1
			// 
			this.label1.Dock = DockStyle.Fill;
			this.label1.Name = "label1";
			this.label1.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// label2
			// 
			this.label2.BorderStyle = BorderStyle.FixedSingle;
			this.label2.Cursor = Cursors.Hand;
			this.label2.Dock = DockStyle.Right;
			this.label2.Name = "label2";
			this.label2.Width = 43;
			this.label2.Click += new EventHandler(this.label2_Click);
			// 
			// label3
			// 
			this.label3.Cursor = Cursors.Cross;
			this.label3.Dock = DockStyle.Right;
			this.label3.Image = Properties.Resources.syringe;
			this.label3.Name = "label3";
			this.label3.Width = 20;
			this.label3.MouseUp += new MouseEventHandler(this.label3_MouseUp);
			// 
			// ColorEditControl
			// 
			this.Name = "ColorEditControl";
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
