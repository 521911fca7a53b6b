/*
 * PropertyEditSkeleton が開くダイアログです。KeyFrameTypeWindow はキーフレームタイプを固定と
 * 補間モード 1 から 3 (渡された名前の数だけ) から選ばせ、AdjustKeyFrameWindow はすべての
 * キーフレームを動かすフレーム数を入力させます。どちらも OK のときだけ結果を使います。
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using syreMex.Plugin.Utils;

namespace syreMex.Plugin.Controls
{
	/// <summary>キーフレームタイプの選択ダイアログ</summary>
	public class KeyFrameTypeWindow : Form
	{
		/// <summary>
		/// Radio i maps to types[i], with radio 0 as Fixed, so at most three mode names fit; with
		/// more, checking a fourth mode radio makes Type read past this array.
		/// </summary>
		private static readonly KeyFrameType[] types = { KeyFrameType.Fixed, KeyFrameType.Changeable, KeyFrameType.InterpolationMode2, KeyFrameType.InterpolationMode3 };
		private RadioButton[] radios;

		/// <summary>固定と変化の 2 つから選ばせます</summary>
		public KeyFrameTypeWindow()
			: this("変化")
		{
		}

		/// <summary>固定と、名前を渡した補間モード (1 から順に) から選ばせます</summary>
		public KeyFrameTypeWindow(params string[] modes)
		{
			// One radio more than modes: index 0 is 固定, and modes[i - 1] labels radio i.
			radios = new RadioButton[modes.Length + 1];
			FlowLayoutPanel body = new FlowLayoutPanel();
			body.FlowDirection = FlowDirection.TopDown;
			body.WrapContents = false;
			body.AutoSize = true;
			for (int i = 0; i < radios.Length; i++)
			{
				radios[i] = new RadioButton();
				radios[i].Text = i == 0 ? "固定" : modes[i - 1];
				radios[i].AutoSize = true;
				body.Controls.Add(radios[i]);
			}
			radios[0].Checked = true;
			Build(this, "キーフレームタイプの変更", body);
		}

		/// <summary>選ばれている種類。選択肢にない種類を設定すると固定が選ばれます</summary>
		public KeyFrameType Type
		{
			get
			{
				// Starts at 1 because radio 0 and no checked radio both yield Fixed.
				for (int i = 1; i < radios.Length; i++)
				{
					if (radios[i].Checked)
					{
						return types[i];
					}
				}
				return KeyFrameType.Fixed;
			}
			set
			{
				// IndexOf gives -1 for an unlisted value; i > 0 sends that and Fixed to radio 0,
				// and i < radios.Length does the same for a mode without a radio, e.g.
				// InterpolationMode2 (i = 2) in the two-choice window. Checking one radio unchecks
				// the others in the same panel.
				int i = Array.IndexOf(types, value);
				radios[i > 0 && i < radios.Length ? i : 0].Checked = true;
			}
		}

		/// <summary>本体と OK・キャンセルボタンを並べ、ダイアログとして設定します</summary>
		internal static void Build(Form form, string text, Control body)
		{
			Button ok = new Button();
			ok.Text = "OK";
			// A button with a DialogResult closes a modal dialog with that result when clicked.
			ok.DialogResult = DialogResult.OK;
			Button cancel = new Button();
			cancel.Text = "キャンセル";
			cancel.DialogResult = DialogResult.Cancel;
			FlowLayoutPanel buttons = new FlowLayoutPanel();
			buttons.AutoSize = true;
			buttons.Controls.AddRange(new Control[] { ok, cancel });
			FlowLayoutPanel panel = new FlowLayoutPanel();
			panel.FlowDirection = FlowDirection.TopDown;
			panel.WrapContents = false;
			panel.AutoSize = true;
			panel.Padding = new Padding(8);
			panel.Controls.AddRange(new Control[] { body, buttons });
			form.Controls.Add(panel);
			form.Text = text;
			// Enter acts as OK and Esc as Cancel.
			form.AcceptButton = ok;
			form.CancelButton = cancel;
			form.AutoSize = true;
			// The form sizes itself to the padded panel and can shrink as well as grow.
			form.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			form.FormBorderStyle = FormBorderStyle.FixedDialog;
			form.MaximizeBox = false;
			form.MinimizeBox = false;
			form.ShowInTaskbar = false;
			form.StartPosition = FormStartPosition.CenterParent;
		}
	}

	/// <summary>キーフレームの位置調整ダイアログ</summary>
	public class AdjustKeyFrameWindow : Form
	{
		private NumericUpDown numericUpDown1;

		public AdjustKeyFrameWindow()
		{
			Label label1 = new Label();
			label1.Text = "移動するフレーム数";
			label1.AutoSize = true;
			numericUpDown1 = new NumericUpDown();
			// The full int range keeps the cast in Adjust from overflowing; DecimalPlaces stays 0,
			// so values are whole.
			numericUpDown1.Minimum = int.MinValue;
			numericUpDown1.Maximum = int.MaxValue;
			FlowLayoutPanel body = new FlowLayoutPanel();
			body.AutoSize = true;
			body.Controls.AddRange(new Control[] { label1, numericUpDown1 });
			KeyFrameTypeWindow.Build(this, "キーフレームの位置調整", body);
		}

		/// <summary>動かすフレーム数。負の値は前へ動かします</summary>
		public int Adjust
		{
			get { return (int)numericUpDown1.Value; }
		}
	}
}
