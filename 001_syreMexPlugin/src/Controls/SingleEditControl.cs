/*
 * Edits one float parameter over a timeline. GetProperty works out the value at any frame from the
 * keyframes, or from the default when there are none. The user changes the value by dragging the
 * underlined value label or by typing into the text box that takes its place, and SetProperty
 * stores the result. SetDefaultProperty must run first, because every clamp here uses its Max and
 * Min. A paste is checked by CheckProperty and then converted by TranslateProperty.
 */
using System;
using System.Windows.Forms;

namespace syreMex.Plugin.Controls
{
	/// <summary>数値パラメータ用の編集コントロール</summary>
	public class SingleEditControl : PropertyEditSkeleton, Interface.IPropertyEditControl, Interface.IScalingTimeline, Interface.ISynchronizeKeyFrame
	{
		/// <summary>
		/// Holds the value under the mouse minus the X position at press time. Adding the current X
		/// gives the dragged value, so one pixel moves the value by one unit.
		/// </summary>
		private float clickPoint;
		/// <summary>
		/// move stays true while the button is held. moved records whether any MouseMove happened,
		/// so MouseUp can tell a drag from a click.
		/// </summary>
		private bool move = false;
		private bool moved = false;

		/// <summary>
		/// Holds the default value and the limits used by every clamp in this class.
		/// </summary>
		private Property.SingleProperty def;

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;

		private string n = "";
		/// <summary>新しい SingleEditControl のインスタンスを生成します</summary>
		/// <param name="name">パラメータの名前</param>
		public SingleEditControl(string name)
		{
			InitializeComponent();
			n = name;
			label1.Text = n;

			RequestSetKeyFrame = RequestSetKey;

			SetCopyMethod(CheckProperty, TranslateProperty);

			#region IScalingTimeline メンバー

			InterpolationMode = 3;

			InterpolationName1 = "リニア";
			InterpolationName2 = "CatmullRom";
			InterpolationName3 = "スプライン";

			#endregion
		}
		/// <summary>このコントロールで編集しているプロパティ名を取得します</summary>
		public string PropertyName
		{
			get { return n; }
		}
		/// <summary>仕切り線の位置を取得・設定します</summary>
		public override int SplitterDistance
		{
			get
			{
				return base.SplitterDistance;
			}
			set
			{
				base.SplitterDistance = value;
				// The text box sits 3 pixels left of the splitter, and the name label takes the
				// rest of the width less 4. For example, 200 with the 43-pixel box gives Left 154
				// and a label width of 153.
				label1.Width = value - 4 - textBox1.Width;
				textBox1.Left = value - textBox1.Width - 3;
				label2.Left = textBox1.Left;
			}
		}
		/// <summary>タイムラインのカーソル位置を取得・設定します。編集コントロールのコピー＆ペーストのために使用します</summary>
		public override int CursorPoint
		{
			get { return base.CursorPoint; }
			set
			{
				base.CursorPoint = value;
				// Shows the value at the new cursor frame and switches back to label mode, so any
				// typed text that was not confirmed is dropped.
				textBox1.Text = label2.Text = (GetProperty(value) as Property.SingleProperty).TypeSafeValue.ToString();
				label2.Visible = true;
				textBox1.Visible = false;
			}
		}
		/// <summary>フレーム番号を指定してプロパティの情報を取得します</summary>
		/// <param name="index">取得したいプロパティのフレーム番号</param>
		/// <returns>情報を含んだ IEffectProperty のインスタンスを返します</returns>
		public Interface.IEffectProperty GetProperty(int index)
		{
			// With no keyframe the default is returned. When index lies exactly on the keyframe,
			// that keyframe's own value is returned. Otherwise the value is built from the
			// keyframe's type and its neighbours.
			Utils.KeyFrame frame = GetKeyFrame(index);
			if (frame != null)
			{
				if (index != frame.Frame)
				{
					switch (frame.Type)
					{
						case Utils.KeyFrameType.Changeable:
							Utils.KeyFrame Element2 = GetNextKeyFrame(frame.Frame);

							if (Element2 != null)
							{
								// Uses CalcParameter between this keyframe and the next, and this
								// result is not clamped. With no next keyframe the value is held.
								return new Property.SingleProperty(n, (float)Utils.PluginUtils.CalcParameter(frame.Frame, ((Property.SingleProperty)frame.Property).TypeSafeValue, Element2.Frame, ((Property.SingleProperty)Element2.Property).TypeSafeValue, index), def.Max, def.Min);
							}
							else
							{
								return new Property.SingleProperty(n, ((Property.SingleProperty)frame.Property).TypeSafeValue, def.Max, def.Min);
							}
						case Utils.KeyFrameType.InterpolationMode2:
							Utils.KeyFrame Element2_ = GetNextKeyFrame(frame.Frame);

							if (Element2_ != null)
							{
								// Catmull-Rom needs four points. At either end, the missing
								// neighbour is replaced by that segment's own end keyframe.
								Utils.KeyFrame Element3 = GetNextKeyFrame(Element2_.Frame);
								Utils.KeyFrame Element1 = GetPrevueKeyFrame(frame.Frame);

								if (Element3 == null)
								{
									Element3 = Element2_;
								}
								if (Element1 == null)
								{
									Element1 = frame;
								}

								float v = (float)Utils.PluginUtils.CatmullRom(((Property.SingleProperty)Element1.Property).TypeSafeValue, ((Property.SingleProperty)frame.Property).TypeSafeValue, ((Property.SingleProperty)Element2_.Property).TypeSafeValue, ((Property.SingleProperty)Element3.Property).TypeSafeValue, frame.Frame, Element2_.Frame, index);

								// Clamped because a curve can overshoot the keyframe values.
								if (v < def.Min)
								{
									v = def.Min;
								}
								else if (v > def.Max)
								{
									v = def.Max;
								}
								return new Property.SingleProperty(n, v, def.Max, def.Min);
							}
							return new Property.SingleProperty(n, ((Property.SingleProperty)frame.Property).TypeSafeValue, def.Max, def.Min);
						case Utils.KeyFrameType.InterpolationMode3:
							Utils.KeyFrame[] fs = GetKeyFrames();
							// With three or more keyframes the spline runs over all of them. fra
							// and frav are parallel arrays of positions and values, and maxindex
							// is the last index, for example 4 for five keyframes.
							if (fs.Length > 2)
							{
								int maxindex = fs.Length - 1;
								int[] fra = Array.ConvertAll<Utils.KeyFrame, int>(fs, x => { return x.Frame; });
								double[] frav = Array.ConvertAll<Utils.KeyFrame, double>(fs, x => { return ((Property.SingleProperty)x.Property).TypeSafeValue; });

								float v = (float)Utils.PluginUtils.Spline(maxindex, fra, frav, index);

								if (v < def.Min)
								{
									v = def.Min;
								}
								else if (v > def.Max)
								{
									v = def.Max;
								}
								return new Property.SingleProperty(n, v, def.Max, def.Min);
							}
							else if (fs.Length > 1)
							{
								// With exactly two keyframes this case uses the same Catmull-Rom
								// as InterpolationMode2. With one keyframe the value is held.
								Utils.KeyFrame nextFrame = GetNextKeyFrame(frame.Frame);

								if (nextFrame != null)
								{
									Utils.KeyFrame Element3 = GetNextKeyFrame(nextFrame.Frame);
									Utils.KeyFrame Element1 = GetPrevueKeyFrame(frame.Frame);

									if (Element3 == null)
									{
										Element3 = nextFrame;
									}
									if (Element1 == null)
									{
										Element1 = frame;
									}

									float v = (float)Utils.PluginUtils.CatmullRom(((Property.SingleProperty)Element1.Property).TypeSafeValue, ((Property.SingleProperty)frame.Property).TypeSafeValue, ((Property.SingleProperty)nextFrame.Property).TypeSafeValue, ((Property.SingleProperty)Element3.Property).TypeSafeValue, frame.Frame, nextFrame.Frame, index);

									if (v < def.Min)
									{
										v = def.Min;
									}
									else if (v > def.Max)
									{
										v = def.Max;
									}
									return new Property.SingleProperty(n, v, def.Max, def.Min);
								}
								return new Property.SingleProperty(n, ((Property.SingleProperty)frame.Property).TypeSafeValue, def.Max, def.Min);
							}
							return new Property.SingleProperty(n, ((Property.SingleProperty)frame.Property).TypeSafeValue, def.Max, def.Min);
						default:
							return new Property.SingleProperty(n, ((Property.SingleProperty)frame.Property).TypeSafeValue, def.Max, def.Min);
					}
				}
				else
				{
					return new Property.SingleProperty(n, ((Property.SingleProperty)frame.Property).TypeSafeValue, def.Max, def.Min);
				}
			}
			else
			{
				return new Property.SingleProperty(n, def.TypeSafeValue, def.Max, def.Min);
			}
		}
		/// <summary>最初に設定するプロパティ情報を設定します</summary>
		/// <param name="property"></param>
		public void SetDefaultProperty(Interface.IEffectProperty property)
		{
			// GetProperty, the edit handlers and paste all read def, so this must be set first.
			def = (Property.SingleProperty)property;
			textBox1.Text = label2.Text = def.TypeSafeValue.ToString();
		}
		/// <summary>
		/// キーフレームを設定します
		/// </summary>
		/// <param name="frames"></param>
		public override void SetKeyFrames(Utils.KeyFrame[] frames)
		{
			// Turns Int32Property keyframes into SingleProperty in place, in the caller's array,
			// so the casts in GetProperty succeed.
			for (int i = 0; i < frames.Length; i++)
			{
				if (frames[i].Property is Property.Int32Property)
				{
					frames[i].Property = (Property.SingleProperty)(Property.Int32Property)frames[i].Property;
				}
			}

			base.SetKeyFrames(frames);
		}
		/// <summary>
		/// プロパティ設定要求を処理します
		/// </summary>
		/// <param name="index"></param>
		private void RequestSetKey(int index)
		{
			// Stores the value GetProperty gives at index, interpolated or not, at that frame.
			SetPropertyAt(GetProperty(index), index);
		}
		/// <summary>
		/// データのコピー・貼り付けの際、形式が一致しているかどうかをチェックします。一致していれば、true を返し、一致していなければ false を返します
		/// </summary>
		/// <param name="property">チェックするデータです</param>
		/// <returns>正しい場合は true 、それ以外の場合は false を返します</returns>
		private bool CheckProperty(Interface.IEffectProperty property)
		{
			Property.SingleProperty data = null;
			if (property is Property.Int32Property)
			{
				data = (Property.SingleProperty)(Property.Int32Property)property;
			}
			else if (property is Property.SingleProperty)
			{
				data = (Property.SingleProperty)property;
			}

			if (data != null)
			{
				// A wider pasted range only shows a warning. The paste still goes ahead, and
				// TranslateProperty clamps the value.
				if (def.Max < data.Max || def.Min > data.Min)
				{
					MessageBox.Show("最大値が規定の値より大きいか、最小値が小さいため、それ以上の値は既定値に合わせられます", "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				return true;
			}
			return false;
		}
		/// <summary>
		/// ペースト対象のプロパティの値を .NET Framework 標準の型にキャストします。(例) SingleProperty で、float -> double など
		/// </summary>
		/// <param name="property">変換するプロパティです</param>
		/// <returns>キャストされたプロパティです</returns>
		private Interface.IEffectProperty TranslateProperty(Interface.IEffectProperty property)
		{
			// Expects CheckProperty to have accepted the property, because anything that is not an
			// Int32Property is cast directly.
			Property.SingleProperty data = null;
			if (property is Property.Int32Property)
			{
				data = (Property.SingleProperty)(Property.Int32Property)property;
			}
			else
			{
				data = (Property.SingleProperty)property;
			}

			float value = data.TypeSafeValue;
			// The pasted value takes this control's name and limits. For example, 150 pasted into
			// a 0 to 100 parameter becomes 100.
			if (value > def.Max)
			{
				value = def.Max;
			}
			else if (value < def.Min)
			{
				value = def.Min;
			}

			return new Property.SingleProperty(PropertyName, value, def.Max, def.Min);
		}
		private void textBox1_KeyUp(object sender, KeyEventArgs e)
		{
			// This local n hides the field n, so the name comes from PropertyName.
			float n;

			// Only Enter commits. Text that does not parse leaves the box open and stores nothing.
			if (e.KeyCode == Keys.Return)
			{
				if (float.TryParse(textBox1.Text, out n))
				{
					// Because the tests are >= and <=, a value exactly at a limit also has its
					// text rewritten in the limit's ToString form.
					if (n >= def.Max)
					{
						n = def.Max;
						textBox1.Text = def.Max.ToString();
					}
					else if (n <= def.Min)
					{
						n = def.Min;
						textBox1.Text = def.Min.ToString();
					}
					SetProperty(new Property.SingleProperty(PropertyName, n, def.Max, def.Min));

					label2.Text = textBox1.Text;

					label2.Visible = true;
					textBox1.Visible = false;
				}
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
			// For example, a label showing 10 pressed at X 5 gives 5, so moving to X 25 yields 30.
			clickPoint = float.Parse(label2.Text) - e.X;

			// The preview stays on until MouseUp calls EndRealtimePreview.
			StartRealtimePreview();
		}
		private void label2_MouseMove(object sender, MouseEventArgs e)
		{
			if (move)
			{
				// Clamped before it is shown, so the label never displays a value outside the
				// limits.
				float val = clickPoint + e.X;
				if (val > def.Max)
				{
					val = def.Max;
				}
				else if (val < def.Min)
				{
					val = def.Min;
				}
				label2.Text = val.ToString();

				moved = true;

				SetProperty(new Property.SingleProperty(PropertyName, val, def.Max, def.Min));
			}
		}
		private void label2_MouseUp(object sender, MouseEventArgs e)
		{
			move = false;

			if (moved)
			{
				// After a drag, the final value is stored again and copied into the text box. A
				// press without movement opens the text box instead.
				SetProperty(new Property.SingleProperty(PropertyName, float.Parse(label2.Text), def.Max, def.Min));
				textBox1.Text = label2.Text;
			}
			else
			{
				label2_MouseClick(sender, e);
				textBox1.Focus();
			}

			EndRealtimePreview();
		}

		/// <summary>使用中のリソースをすべてクリーンアップします。</summary>
		/// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Places the hidden text box and the value label at the same spot, so only one of them
		/// shows at a time.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainer1
			// 
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.label2);
			this.splitContainer1.Panel1.Controls.Add(this.textBox1);
			this.splitContainer1.Panel1.Controls.Add(this.label1);
			this.splitContainer1.Size = new System.Drawing.Size(512, 20);
			// 
			// label1
			// 
			this.label1.Dock = System.Windows.Forms.DockStyle.Left;
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(130, 16);
			this.label1.TabIndex = 0;
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.label1.Click += new System.EventHandler(this.label1_Click);
			// 
			// textBox1
			// 
			this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBox1.Font = new System.Drawing.Font("MS UI Gothic", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.textBox1.Location = new System.Drawing.Point(136, 3);
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new System.Drawing.Size(43, 11);
			this.textBox1.TabIndex = 1;
			this.textBox1.Visible = false;
			this.textBox1.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textBox1_KeyUp);
			// 
			// label2
			// 
			this.label2.Cursor = System.Windows.Forms.Cursors.SizeWE;
			this.label2.Font = new System.Drawing.Font("MS UI Gothic", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.label2.Location = new System.Drawing.Point(136, 2);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(43, 12);
			this.label2.TabIndex = 2;
			this.label2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.label2_MouseDown);
			this.label2.MouseMove += new System.Windows.Forms.MouseEventHandler(this.label2_MouseMove);
			this.label2.MouseClick += new System.Windows.Forms.MouseEventHandler(this.label2_MouseClick);
			this.label2.MouseUp += new System.Windows.Forms.MouseEventHandler(this.label2_MouseUp);
			// 
			// SingleEditControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "SingleEditControl";
			this.Size = new System.Drawing.Size(512, 20);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel1.PerformLayout();
			this.splitContainer1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
