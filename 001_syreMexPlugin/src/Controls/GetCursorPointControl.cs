/*
 * 描画しているフレームの番号をエフェクトに渡すコントロールです。GetProperty はキーフレームに関係なく、
 * 渡されたフレーム番号そのものを値とする Int32Property を返します (上限・下限は既定のプロパティのもの)。
 * 編集するものはないため、キーフレームは作りません。
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;

namespace syreMex.Plugin.Controls {
	/// <summary>カーソル位置 (フレーム番号) を取得するコントロール</summary>
	public class GetCursorPointControl : PropertyEditSkeleton, IPropertyEditControl, IScalingTimeline, ISynchronizeKeyFrame {
		string n = "";
		/// <summary>
		/// Supplies only Max and Min to GetProperty, so SetDefaultProperty must come first or
		/// GetProperty throws NullReferenceException.
		/// </summary>
		Int32Property def;
		Label label1;
		/// <summary>カーソル位置を表示します</summary>
		Label label2;

		public GetCursorPointControl(string name) : base() {
			InitializeComponent();
			n = name;
			label1.Text = n;
			InterpolationMode = 0;
		}

		public string PropertyName {
			get { return n; }
		}

		public override int CursorPoint {
			get { return base.CursorPoint; }
			set {
				base.CursorPoint = value;
				label2.Text = value.ToString();
			}
		}

		public IEffectProperty GetProperty(int index) {
			// The value is index itself with no key frame lookup, e.g. frame 42 gives 42; this
			// code does not compare index with def.Max or def.Min.
			return new Int32Property(n, index, def.Max, def.Min);
		}

		public void SetDefaultProperty(IEffectProperty property) {
			def = (Int32Property)property;
		}

		private void InitializeComponent() {
			this.label1 = new Label();
			this.label2 = new Label();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.SuspendLayout();
			this.splitContainer1.Panel1.Controls.Add(this.label1);
			this.splitContainer1.Panel1.Controls.Add(this.label2);
			// 
			// label1
			// 
			this.label1.Dock = DockStyle.Fill;
			this.label1.Name = "label1";
			this.label1.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// label2
			// 
			this.label2.Dock = DockStyle.Right;
			this.label2.Name = "label2";
			this.label2.Text = "0";
			this.label2.TextAlign = ContentAlignment.MiddleRight;
			this.label2.Width = 60;
			// 
			// GetCursorPointControl
			// 
			this.Name = "GetCursorPointControl";
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
