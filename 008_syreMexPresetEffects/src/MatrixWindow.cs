/*
 * MatrixEditControl の「編集」ボタンが開くダイアログです。5×5 の行列、除数、オフセット、
 * 自動 (除数を行列の合計にする) とアルファ (色をアルファで重み付けする) を編集します。
 * OK で閉じたときだけ Matrix に反映します。
 */
using System;
using System.Windows.Forms;

namespace syreMex.PresetEffects
{
	internal class MatrixWindow : Form
	{
		/// <summary>
		/// Indexed [column, row] like Matrix5D: the constructor places cells[i, j] at table column
		/// i, row j, so the grid on screen keeps the matrix layout.
		/// </summary>
		private NumericUpDown[,] cells = new NumericUpDown[5, 5];
		private NumericUpDown divide, offset;
		private CheckBox auto, alpha;
		private ConvolutionMatrixProperty matrix;

		public MatrixWindow()
		{
			TableLayoutPanel table = new TableLayoutPanel();
			table.AutoSize = true;
			table.Padding = new Padding(8);
			table.ColumnCount = 5;
			// Matrix5D[i, j] は横 i、縦 j の位置の係数
			for (int j = 0; j < 5; j++) {
				for (int i = 0; i < 5; i++) {
					cells[i, j] = Number();
					// Any cell change recomputes the divisor, but only while the auto box is
					// checked.
					cells[i, j].ValueChanged += delegate { SetAutoDivide(); };
					table.Controls.Add(cells[i, j], i, j);
				}
			}
			divide = Number();
			offset = Number();
			auto = new CheckBox();
			auto.Text = "自動";
			// Checking the box disables the divisor and overwrites it with the cell sum at once;
			// unchecking re-enables it and keeps the last value.
			auto.CheckedChanged += delegate { SetAutoDivide(); };
			alpha = new CheckBox();
			alpha.Text = "アルファ";
			Button ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			Button cancel = new Button();
			cancel.Text = "キャンセル";
			cancel.DialogResult = DialogResult.Cancel;
			// Rows 5 to 7 sit below the 5×5 grid: divisor and auto, then offset and alpha, then
			// the buttons.
			table.Controls.Add(Caption("除数"), 0, 5);
			table.Controls.Add(divide, 1, 5);
			table.Controls.Add(auto, 2, 5);
			table.Controls.Add(Caption("オフセット"), 0, 6);
			table.Controls.Add(offset, 1, 6);
			table.Controls.Add(alpha, 2, 6);
			table.Controls.Add(ok, 3, 7);
			table.Controls.Add(cancel, 4, 7);
			Controls.Add(table);

			Text = "コンボリューション行列";
			AcceptButton = ok;
			CancelButton = cancel;
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
		}

		/// <summary>
		/// 編集する行列。設定した値が画面に出て、OK で閉じたときに画面の値で置き換わります。
		/// </summary>
		public ConvolutionMatrixProperty Matrix
		{
			get { return matrix; }
			set
			{
				// The dialog keeps this object; OnFormClosing reads its PropertyName, so Matrix
				// must be set before the dialog is closed with OK. Every value must lie within
				// -100000 to 100000 or the NumericUpDown throws.
				matrix = value;
				for (int i = 0; i < 5; i++)
					for (int j = 0; j < 5; j++)
						cells[i, j].Value = (decimal)value.Matrix[i, j];
				divide.Value = (decimal)value.Divide;
				offset.Value = (decimal)value.Offset;
				// Set last on purpose: if the box goes from unchecked to checked, CheckedChanged
				// replaces the divisor just loaded with the sum of the cells.
				auto.Checked = value.Auto;
				alpha.Checked = value.Alpha;
			}
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// Cancel, the close box or Escape leave matrix as the object that was set; only OK
			// builds a new one.
			if (DialogResult == DialogResult.OK) {
				Matrix5D m = new Matrix5D();
				for (int i = 0; i < 5; i++)
					for (int j = 0; j < 5; j++)
						m[i, j] = (double)cells[i, j].Value;
				// A new property is built rather than the old one changed; only the name is
				// carried over.
				matrix = new ConvolutionMatrixProperty(matrix.PropertyName, m, (double)divide.Value, (double)offset.Value, auto.Checked, alpha.Checked);
			}
			base.OnFormClosing(e);
		}

		/// <summary>
		/// 自動のときは除数を行列の合計にして、手で変えられないようにします。
		/// </summary>
		private void SetAutoDivide()
		{
			divide.Enabled = !auto.Checked;
			if (auto.Checked) {
				decimal sum = 0;
				// foreach over the 2D array visits all 25 cells. For example, a 3×3 block of ones
				// with zeros elsewhere gives a divisor of 9, and an edge kernel whose cells cancel
				// out gives 0.
				foreach (NumericUpDown c in cells)
					sum += c.Value;
				divide.Value = sum;
			}
		}

		/// <summary>
		/// The same range, with three decimal places, is used for the cells, the divisor and the
		/// offset.
		/// </summary>
		private static NumericUpDown Number()
		{
			NumericUpDown n = new NumericUpDown();
			n.Minimum = -100000;
			n.Maximum = 100000;
			n.DecimalPlaces = 3;
			n.Width = 70;
			return n;
		}

		private static Label Caption(string text)
		{
			Label l = new Label();
			l.Text = text;
			l.AutoSize = true;
			l.Anchor = AnchorStyles.Left;
			return l;
		}
	}
}
