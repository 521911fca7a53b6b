/*
 * Edits a 5×5 convolution matrix property on the timeline through a name label and an edit button.
 * GetProperty resolves the value at a frame in one of three ways. With no key frame found it
 * returns the default; a holding key frame gives its own property; a Jump key frame gives a new
 * property blended toward the next key. The button opens MatrixWindow on the value at the cursor
 * and stores the result only on OK.
 */
using System ;
using System.Drawing.Drawing2D ;
using System.Windows.Forms ;
using syreMex.Plugin ;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils ;
using syreMex.History;

namespace syreMex.PresetEffects
{
	partial class MatrixEditControl:PropertyEditSkeleton,IPropertyEditControl,IScalingTimeline,ISynchronizeKeyFrame
	{
		string n = "";
		public MatrixEditControl(string name)
		{
			InitializeComponent();
			n = name;
			label1.Text = name;
			this.RequestSetKeyFrame = RequestSetKey;
			// Registers how the base copies properties: only ConvolutionMatrixProperty values
			// qualify, and each is rebuilt under this control's name with its matrix passed
			// through Copy.
			SetCopyMethod(
				property => property is ConvolutionMatrixProperty,
				property => {
					var cmp = (ConvolutionMatrixProperty)property;
					return new ConvolutionMatrixProperty(this.PropertyName,cmp.Matrix.Copy(),cmp.Divide,cmp.Offset,cmp.Auto,cmp.Alpha);
				}
			);
		}

		public string PropertyName
		{
			get
			{
				return n;
			}
		}


		public override int SplitterDistance
		{
			get
			{
				return base.SplitterDistance;
			}
			set
			{
				// Value 200 puts the 35-wide button at 158 and makes label1 152 wide.
				button1.Left = value - 42;
				label1.Width = button1.Left - 6;
				base.SplitterDistance = value;
			}
		}

		public IEffectProperty GetProperty(int index)
		{
			var prev = this.GetKeyFrame(index);
			if (prev != null) {
				// A key frame lying exactly at index always holds its own value, even when it is a
				// Jump.
				if (prev.Type == KeyFrameType.Changeable && index != prev.Frame) {
					var next = GetNextKeyFrame(prev.Frame);
					if (next != null) {//あとがある場合
						return InterpolateParam(prev,next,index);
					} else {//あと無し場合
						// Held values are returned as the key frame's own object, not a new one.
						return prev.Property;
					}
				} else {
					return prev.Property;
				}
			} else {
				// Null until SetDefaultProperty runs.
				return def;
			}
		}

		private ConvolutionMatrixProperty InterpolateParam(KeyFrame prev, KeyFrame next, int index)
		{
			var from = (ConvolutionMatrixProperty)prev.Property;
			var to = (ConvolutionMatrixProperty)next.Property;
			var fm = from.Matrix;
			var tm = to.Matrix;
			var m = new Matrix5D();
			// Each of the 25 cells is blended on its own between the two key frames' frames.
			m.Matrix00 = Interpolate(prev, next, fm.Matrix00, tm.Matrix00, index);
			m.Matrix01 = Interpolate(prev, next, fm.Matrix01, tm.Matrix01, index);
			m.Matrix02 = Interpolate(prev, next, fm.Matrix02, tm.Matrix02, index);
			m.Matrix03 = Interpolate(prev, next, fm.Matrix03, tm.Matrix03, index);
			m.Matrix04 = Interpolate(prev, next, fm.Matrix04, tm.Matrix04, index);
			m.Matrix10 = Interpolate(prev, next, fm.Matrix10, tm.Matrix10, index);
			m.Matrix11 = Interpolate(prev, next, fm.Matrix11, tm.Matrix11, index);
			m.Matrix12 = Interpolate(prev, next, fm.Matrix12, tm.Matrix12, index);
			m.Matrix13 = Interpolate(prev, next, fm.Matrix13, tm.Matrix13, index);
			m.Matrix14 = Interpolate(prev, next, fm.Matrix14, tm.Matrix14, index);
			m.Matrix20 = Interpolate(prev, next, fm.Matrix20, tm.Matrix20, index);
			m.Matrix21 = Interpolate(prev, next, fm.Matrix21, tm.Matrix21, index);
			m.Matrix22 = Interpolate(prev, next, fm.Matrix22, tm.Matrix22, index);
			m.Matrix23 = Interpolate(prev, next, fm.Matrix23, tm.Matrix23, index);
			m.Matrix24 = Interpolate(prev, next, fm.Matrix24, tm.Matrix24, index);
			m.Matrix30 = Interpolate(prev, next, fm.Matrix30, tm.Matrix30, index);
			m.Matrix31 = Interpolate(prev, next, fm.Matrix31, tm.Matrix31, index);
			m.Matrix32 = Interpolate(prev, next, fm.Matrix32, tm.Matrix32, index);
			m.Matrix33 = Interpolate(prev, next, fm.Matrix33, tm.Matrix33, index);
			m.Matrix34 = Interpolate(prev, next, fm.Matrix34, tm.Matrix34, index);
			m.Matrix40 = Interpolate(prev, next, fm.Matrix40, tm.Matrix40, index);
			m.Matrix41 = Interpolate(prev, next, fm.Matrix41, tm.Matrix41, index);
			m.Matrix42 = Interpolate(prev, next, fm.Matrix42, tm.Matrix42, index);
			m.Matrix43 = Interpolate(prev, next, fm.Matrix43, tm.Matrix43, index);
			m.Matrix44 = Interpolate(prev, next, fm.Matrix44, tm.Matrix44, index);

			var result = new ConvolutionMatrixProperty(n);
			result.Matrix = m;
			result.Offset = Interpolate(prev, next, from.Offset, to.Offset, index);
			//中間点を過ぎたら後のキーフレームの設定を使う
			var nearer = index - prev.Frame > (next.Frame - prev.Frame) / 2 ? to : from;
			// Halving uses integer division: keys at 10 and 20 give 5, so frame 15 still takes
			// from and frame 16 takes to. Alpha and Auto switch over rather than blend.
			result.Alpha = nearer.Alpha;
			result.Auto = nearer.Auto;
			// With Auto the divisor is the sum of the blended cells, so a matrix of all 1s gives
			// 25; otherwise Divide is blended like Offset.
			if (nearer.Auto) {
				result.Divide = Sum(m);
			} else {
				result.Divide = Interpolate(prev, next, from.Divide, to.Divide, index);
			}
			return result;
		}

		private static double Interpolate(KeyFrame prev, KeyFrame next, double from, double to, int index)
		{
			return PluginUtils.CalcParameter(prev.Frame, from, next.Frame, to, index);
		}

		private static double Sum(Matrix5D m)
		{
			return m.Matrix00 + m.Matrix01 + m.Matrix02 + m.Matrix03 + m.Matrix04
				+ m.Matrix10 + m.Matrix11 + m.Matrix12 + m.Matrix13 + m.Matrix14
				+ m.Matrix20 + m.Matrix21 + m.Matrix22 + m.Matrix23 + m.Matrix24
				+ m.Matrix30 + m.Matrix31 + m.Matrix32 + m.Matrix33 + m.Matrix34
				+ m.Matrix40 + m.Matrix41 + m.Matrix42 + m.Matrix43 + m.Matrix44;
		}

		public void SetDefaultProperty(IEffectProperty property)
		{
			var cmp = (ConvolutionMatrixProperty)property;
			def = cmp;
		}

		private void RequestSetKey(int index)
		{
			// Set as the base's key hook in the constructor; stores at index the value GetProperty
			// resolves there.
			SetPropertyAt(GetProperty(index), index);
		}

		private void button1_Click(object sender, EventArgs e)
		{
			var win = new MatrixWindow();
			// The cast needs every stored property to be a ConvolutionMatrixProperty.
			win.Matrix = (ConvolutionMatrixProperty)GetProperty(this.CursorPoint);
			if (win.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
				// Cancelling leaves the property untouched.
				SetProperty(win.Matrix);
			}
		}

		ConvolutionMatrixProperty def;
	}
}
