/*
 * Edits a rotation property as a whole number of turns plus an angle in degrees on a keyframed
 * timeline. GetProperty converts each key frame to total degrees (turns × 360 + angle), blends
 * those totals by the key frame's interpolation type, and splits the result back into turns and
 * angle. CursorPoint shows that value in two underlined labels. Dragging a label horizontally, or
 * clicking it and typing into the text box that replaces it, builds a new property and passes it
 * to SetProperty. Drags wrap their updates in StartRealtimePreview and EndRealtimePreview.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;
using syreMex.Plugin.Property;

namespace syreMex.Plugin.Controls {
	public partial class RadianFEditControl : PropertyEditSkeleton, IPropertyEditControl, IScalingTimeline, ISynchronizeKeyFrame {

		/// <summary>
		/// Drag state. The click fields hold the value minus the mouse X at mouse down, so adding
		/// the current X gives the new value. move1 and move2 mark which label is being dragged,
		/// and moved tells a drag apart from a plain click.
		/// </summary>
		int clickRotate;
		float clickAngle;
		bool move1;
		bool move2;
		bool moved;
		/// <summary>
		/// Value returned when there are no key frames. It is set by SetDefaultProperty, which must
		/// run before GetProperty needs it.
		/// </summary>
		RadianFProperty def;

		string n = "";
		public RadianFEditControl(string name)
			: base() {
			InitializeComponent();
			n = name;
			label1.Text = n;
			RequestSetKeyFrame = RequestSetKey;
			SetCopyMethod(CheckProperty, TranslateProperty);

			InterpolationMode = 3;
			InterpolationName1 = "リニア";
			InterpolationName2 = "CatmullRom";
			InterpolationName3 = "スプライン";
		}

		public string PropertyName {
			get { return n; }
		}

		public override int SplitterDistance {
			get {
				return base.SplitterDistance;
			}
			set {
				base.SplitterDistance = value;
				// Lays the inputs out right to left from the splitter, so the degree sign ends 11
				// pixels before it. Each label sits over its text box at the same left, and the
				// name label takes the remaining width.
				textBox1.Left = value - textBox1.Width - label2.Width - textBox2.Width - label3.Width - 11;
				label4.Left = textBox1.Left;
				label2.Left = textBox1.Left + textBox1.Width + 3;
				textBox2.Left = label2.Left + label2.Width + 3;
				label5.Left = textBox2.Left;

				label3.Left = textBox2.Left + textBox2.Width + 3;
				label1.Width = textBox1.Left - 3;
			}

		}

		public override int CursorPoint {
			get { return base.CursorPoint; }
			set {
				base.CursorPoint = value;
				RadianFProperty p = (RadianFProperty)GetProperty(value);
				textBox1.Text = label4.Text = p.Rotate.ToString();
				textBox2.Text = label5.Text = p.Angle.ToString();

				// Any open text edit is dropped, because moving the cursor always returns to label
				// display.
				label4.Visible = true;
				textBox1.Visible = false;

				label5.Visible = true;
				textBox2.Visible = false;
			}
		}

		public IEffectProperty GetProperty(int index) {
			KeyFrame kf = GetKeyFrame(index);
			if (kf != null) {
				if (index != kf.Frame) {
					switch (kf.Type) {
						case KeyFrameType.Changeable: {
								KeyFrame next = GetNextKeyFrame(kf.Frame);
								if (next != null) {
									RadianFProperty c = (RadianFProperty)kf.Property;
									RadianFProperty n = (RadianFProperty)next.Property;

									// Blending works in total degrees so a value can cross whole
									// turns. For example, 1 turn 90 and 2 turns 0 are 450 and 720,
									// and a linear midpoint of 585 splits into 1 turn 225. Integer
									// division truncates toward zero, so a total of -450 gives -1
									// turn and -90.
									float angle = (float)PluginUtils.CalcParameter(kf.Frame, c.Rotate * 360 + c.Angle, next.Frame, n.Rotate * 360 + n.Angle, index);
									int rotate = (int)angle / 360;
									angle = angle - rotate * 360;
									return new RadianFProperty(this.n, rotate, angle);
								} else {
									RadianFProperty c = (RadianFProperty)kf.Property;
									return new RadianFProperty(this.n, c.Rotate, c.Angle);
								}
							}
						case KeyFrameType.InterpolationMode2: {
								KeyFrame next = GetNextKeyFrame(kf.Frame);
								if (next != null) {
									// Catmull-Rom needs a point on each side of the segment. At
									// either end, the missing neighbour is replaced by the
									// segment's own end key frame.
									KeyFrame back = GetNextKeyFrame(next.Frame);
									KeyFrame prv = GetPrevueKeyFrame(kf.Frame);
									if (back == null) {
										back = next;
									}
									if (prv == null) {
										prv = kf;
									}
									RadianFProperty n = (RadianFProperty)next.Property;
									RadianFProperty b = (RadianFProperty)back.Property;
									RadianFProperty c = (RadianFProperty)kf.Property;
									RadianFProperty v = (RadianFProperty)prv.Property;
									float angle = (float)PluginUtils.CatmullRom(v.Rotate * 360 + v.Angle, c.Rotate * 360 + c.Angle, n.Rotate * 360 + n.Angle, b.Rotate * 360 + b.Angle, kf.Frame, next.Frame, index);
									int rotate = (int)angle / 360;
									angle = angle - rotate * 360;
									return new RadianFProperty(this.n, rotate, angle);
								} else {
									RadianFProperty c = (RadianFProperty)kf.Property;
									return new RadianFProperty(this.n, c.Rotate, c.Angle);
								}
							}
						case KeyFrameType.InterpolationMode3: {
								KeyFrame[] frames = GetKeyFrames();
								// With three or more key frames, a spline runs through all of
								// them, with x as frame numbers and y as total degrees. With
								// exactly two it takes the Catmull-Rom path, and with one it holds
								// the value.
								if (frames.Length > 2) {
									int[] x = new List<KeyFrame>(frames).ConvertAll<int>(delegate(KeyFrame k) { return k.Frame; }).ToArray();
									double[] y = new List<KeyFrame>(frames).ConvertAll<double>(delegate(KeyFrame k) { RadianFProperty p = (RadianFProperty)k.Property; return p.Rotate * 360 + p.Angle; }).ToArray();
									float angle = (float)PluginUtils.Spline(frames.Length - 1, x, y, index);
									int rotate = (int)angle / 360;
									angle = angle - rotate * 360;
									return new RadianFProperty(this.n, rotate, angle);
								} else if (frames.Length > 1) {
									KeyFrame next = GetNextKeyFrame(kf.Frame);
									if (next != null) {
										KeyFrame back = GetNextKeyFrame(next.Frame);
										KeyFrame prv = GetPrevueKeyFrame(kf.Frame);
										if (back == null) {
											back = next;
										}
										if (prv == null) {
											prv = kf;
										}
										RadianFProperty n = (RadianFProperty)next.Property;
										RadianFProperty b = (RadianFProperty)back.Property;
										RadianFProperty c = (RadianFProperty)kf.Property;
										RadianFProperty v = (RadianFProperty)prv.Property;
										float angle = (float)PluginUtils.CatmullRom(v.Rotate * 360 + v.Angle, c.Rotate * 360 + c.Angle, n.Rotate * 360 + n.Angle, b.Rotate * 360 + b.Angle, kf.Frame, next.Frame, index);
										int rotate = (int)angle / 360;
										angle = angle - rotate * 360;
										return new RadianFProperty(this.n, rotate, angle);
									} else {
										RadianFProperty c = (RadianFProperty)kf.Property;
										return new RadianFProperty(this.n, c.Rotate, c.Angle);
									}
								} else {
									RadianFProperty c = (RadianFProperty)kf.Property;
									return new RadianFProperty(this.n, c.Rotate, c.Angle);
								}
							}
						// Other types hold the key frame's value until the next one.
						default: {
								RadianFProperty c = (RadianFProperty)kf.Property;
								return new RadianFProperty(this.n, c.Rotate, c.Angle);
							}
					}
				} else {
					RadianFProperty c = (RadianFProperty)kf.Property;
					return new RadianFProperty(this.n, c.Rotate, c.Angle);
				}
			} else {
				return new RadianFProperty(this.n, this.def.Rotate, this.def.Angle);
			}

		}

		public void SetDefaultProperty(IEffectProperty property) {
			def = (RadianFProperty)property;
		}

		/// <summary>
		/// キーフレームを設定します。
		/// </summary>
		/// <param name="frames"></param>
		public override void SetKeyFrames(KeyFrame[] frames) {
			// Converts RadianProperty entries in place in the caller's array, so the later casts
			// to RadianFProperty succeed.
			for (int i = 0; i < frames.Length; i++) {
				if (frames[i].Property is RadianProperty) {
					frames[i].Property = (RadianFProperty)(RadianProperty)frames[i].Property;
				}
			}
			base.SetKeyFrames(frames);
		}

		private void RequestSetKey(int index) {
			base.SetPropertyAt(GetProperty(index), index);
		}

		private bool CheckProperty(IEffectProperty property) {
			return property is RadianFProperty || property is RadianProperty;
		}

		/// <summary>
		/// A pasted property of either type is accepted and returned as a copy renamed to this
		/// control's PropertyName.
		/// </summary>
		private IEffectProperty TranslateProperty(IEffectProperty property) {
			RadianFProperty p = null;
			if (property is RadianProperty) {
				p = (RadianFProperty)(RadianProperty)property;
			} else {
				p = (RadianFProperty)property;
			}
			return new RadianFProperty(PropertyName, p.Rotate, p.Angle);
		}

		private void _KeyUp(object sender, KeyEventArgs e) {
			int rotate;
			float angle;
			// Commits only on Enter, and only when both boxes parse. An angle above 360 is folded
			// into turns, so 1 and 400 become 2 and 40. An angle of exactly 360, or a negative
			// one, is kept as typed.
			if (e.KeyCode == Keys.Return && int.TryParse(textBox1.Text, out rotate) && float.TryParse(textBox2.Text, out angle)) {
				if (angle > 360) {
					int m = (int)angle / 360;
					rotate += m;
					angle -= m * 360;
					textBox1.Text = label4.Text = rotate.ToString();
					textBox2.Text = label5.Text = angle.ToString();
				}
				label4.Text = rotate.ToString();
				label5.Text = angle.ToString();
				SetProperty(new RadianFProperty(n, rotate, angle));
				label4.Visible = true;
				textBox1.Visible = false;
				label5.Visible = true;
				textBox2.Visible = false;
			}

		}

		private void label_Click(object sender, EventArgs e) {
			// Clicking the name raises Enter, as if the control itself had been entered.
			OnEnter(e);
		}

		private void _MouseClick(object sender, MouseEventArgs e) {
			if (moved) {
				return;
			}
			textBox1.Visible = true;
			label4.Visible = false;
			textBox2.Visible = true;
			label5.Visible = false;
		}

		private void label4_MouseDown(object sender, MouseEventArgs e) {
			OnEnter(EventArgs.Empty);
			move1 = true;
			moved = false;
			// For example, a label showing 2 pressed at X=10 stores -8, so moving to X=15 shows 7:
			// one turn per pixel.
			clickRotate = int.Parse(label4.Text) - e.X;
			StartRealtimePreview();
		}

		private void label4_MouseMove(object sender, MouseEventArgs e) {
			if (move1) {
				int rotate = clickRotate + e.X;
				label4.Text = rotate.ToString();
				SetProperty(new RadianFProperty(n, rotate, float.Parse(label5.Text)));
				moved = true;
			}
		}

		private void label4_MouseUp(object sender, MouseEventArgs e) {
			move1 = false;
			if (moved) {
				SetProperty(new RadianFProperty(n, int.Parse(label4.Text), float.Parse(label5.Text)));
				textBox1.Text = label4.Text;
			} else {
				// A press with no movement counts as a click, which switches to the text boxes and
				// focuses the turn box.
				_MouseClick(sender, e);
				textBox1.Focus();
			}
			EndRealtimePreview();
		}

		private void label5_MouseDown(object sender, MouseEventArgs e) {
			OnEnter(EventArgs.Empty);
			move2 = true;
			moved = false;
			clickRotate = int.Parse(label4.Text);
			clickAngle = float.Parse(label5.Text) - e.X;
			StartRealtimePreview();
		}

		private void label5_MouseMove(object sender, MouseEventArgs e) {
			if (move2) {
				// One degree per pixel, carried into turns: from 1 turn 350 pressed at X=0, X=20
				// gives 730, shown as 2 turns 10.
				float ang = clickRotate * 360 + clickAngle + e.X;
				int rotate = (int)ang / 360;
				int r = rotate;
				float angle = ang - rotate * 360;

				label4.Text = r.ToString();
				label5.Text = angle.ToString();
				SetProperty(new RadianFProperty(n, r, angle));
				moved = true;
			}

		}

		private void label5_MouseUp(object sender, MouseEventArgs e) {
			move2 = false;
			if (moved) {
				// Commits the final value and copies it into both text boxes, so a later typed
				// edit starts from it.
				SetProperty(new RadianFProperty(n, int.Parse(label4.Text), float.Parse(label5.Text)));
				textBox1.Text = label4.Text;
				textBox2.Text = label5.Text;
			} else {
				_MouseClick(sender, e);
				textBox2.Focus();
			}
			EndRealtimePreview();
		}

	}
}
