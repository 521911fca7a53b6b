/*
 * Edits a time-warp speed on the timeline, shown as a percentage that is typed into a text box or
 * dragged on an underlined label in the same spot. GetSpeed resolves the speed at a frame from a
 * key frame or the default. GetProperty pairs that speed with the sum of all earlier speeds.
 */
using System ;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Drawing.Text;
using syreMex.Plugin ;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;
using syreMex.History;

namespace syreMex.PresetEffects
{
	partial class TimeWarpEditControl:PropertyEditSkeleton,IPropertyEditControl,IScalingTimeline,ISynchronizeKeyFrame
	{
		string n = "";
		public TimeWarpEditControl(string name)
		{
			InitializeComponent();
			n = name;
			label1.Text = n;
			// Makes a key set at a frame store the speed currently computed there.
			this.RequestSetKeyFrame = RequestSetKey;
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
				base.SplitterDistance = value;
				// Value 200 with a 43-wide box gives label1 a width of 153 and starts the box at
				// 154.
				label1.Width = value - 4 - textBox1.Width;
				textBox1.Left = value - textBox1.Width - 3;
				label2.Left = textBox1.Left;
			}
		}

		public override int CursorPoint
		{
			get
			{
				return base.CursorPoint;
			}
			set
			{
				base.CursorPoint = value;
				textBox1.Text = label2.Text = (this.GetSpeed(value) * 100).ToString();
				label2.Visible = true;
				textBox1.Visible = false;
			}
		}

		public IEffectProperty GetProperty(int index)
		{
			float t = 0;
			// Speeds 1, 1 and 0.5 at frames 0 to 2 give t = 2.5 for index 3.
			for (int s = 0; s < index; s++) {
				t += GetSpeed(s);
			}
			var sp = GetSpeed(index);
			return new TimeWarpProperty(n,sp,t,sp);
		}

		TimeWarpProperty def;

		public void SetDefaultProperty(IEffectProperty property)
		{
			var twp = (TimeWarpProperty)property;
			def = twp;
			textBox1.Text = label2.Text = (def.Speed * 100).ToString();
		}

		public override void SetKeyFrames(KeyFrame[] frames)
		{
			base.SetKeyFrames(frames);
		}

		private void RequestSetKey(int index)
		{
			SetPropertyAt(GetProperty(index), index);
		}

		private float GetSpeed(int index)
		{
			var prev = GetKeyFrame(index);
			if (prev != null)
			{
				// Only a Jump key frame followed by another key blends toward that key's speed;
				// other keys hold their own speed.
				if (prev.Type == KeyFrameType.Changeable && index != prev.Frame) {
					var next = GetNextKeyFrame(prev.Frame);
					if (next != null) {//ジャンプしてる
					
						return (float)PluginUtils.CalcParameter(prev.Frame,((TimeWarpProperty)prev.Property).Speed,
							next.Frame,((TimeWarpProperty)next.Property).Speed,index);
					} else {//ジャンプしてるんだけれども初期値ベース
						
						return ((TimeWarpProperty)prev.Property).Speed;
					}
				} else {//ジャンプしてない
					
					return ((TimeWarpProperty)prev.Property).Speed;
				}
			} else {
				
				// Needs SetDefaultProperty to have run.
				return def.Speed;
			}
		}

		private void textBox1_KeyUp(object sender, KeyEventArgs e)
		{
			float v;
			// Unparsable text is ignored and the box stays open; "50" sets speed 0.5.
			if (e.KeyCode == Keys.Return &&
			    float.TryParse(textBox1.Text, out v)) {
				SetProperty(new TimeWarpProperty(n, v / 100f));
				label2.Text = textBox1.Text;
				label2.Visible = true;
				textBox1.Visible = false;
			}
		}

		private void label1_Click(object sender, EventArgs e)
		{
			OnEnter(e);
		}

		private void label2_MouseClick(object sender, MouseEventArgs e)
		{
			if (moved)
			{
				return;
			}
			textBox1.Visible = true;
			label2.Visible = false;
		}

		private void label2_MouseDown(object sender, MouseEventArgs e)
		{
			OnEnter(EventArgs.Empty);
			move = true;
			moved = false;
			// Label "100" clicked at X = 20 gives 80, so moving to X = 35 shows 115, which is
			// speed 1.15.
			clickPoint = float.Parse(label2.Text) - e.X;
			StartRealtimePreview();
		}

		bool move;
		bool moved;
		float clickPoint;
		private void label2_MouseMove(object sender, MouseEventArgs e)
		{
			if (move) {
				var t = clickPoint + e.X;
				label2.Text = t.ToString();
				moved = true;
				SetProperty(new TimeWarpProperty(n, t / 100f));
			}
		}

		private void label2_MouseUp(object sender, MouseEventArgs e)
		{
			move = false;
			if (moved) {
				// Sets the final dragged value once more; a press without movement opens the text
				// box instead.
				SetProperty(new TimeWarpProperty(n, float.Parse(label2.Text) / 100f));
				textBox1.Text = label2.Text;
			} else {
				label2_MouseClick(sender, e);
				textBox1.Focus();
			}
			EndRealtimePreview();
		}
	}
}
