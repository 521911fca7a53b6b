/*
 * Edits a rotation property in a timeline row as a count of whole turns plus a degree remainder.
 * For arithmetic the two parts are combined as turns × 360 + degrees. GetProperty derives the
 * value at any frame from the keyframes held by the base class, or from the default given to
 * SetDefaultProperty when there are none. CursorPoint pushes that value into the display. Two
 * underlined labels show the numbers: dragging one changes it by one unit per pixel between
 * StartRealtimePreview and EndRealtimePreview, while a click without movement swaps in hidden text
 * boxes that commit on Enter. Pasted values pass through CheckProperty and then TranslateProperty.
 */
using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using syreMex.Plugin.Utils;

namespace syreMex.Plugin.Controls
{
    public class RadianEditControl : PropertyEditSkeleton, IPropertyEditControl, IScalingTimeline, ISynchronizeKeyFrame
    {
        /// <summary>
        /// Drag origins with the mouse X at press already subtracted, so the current X can simply
        /// be added back.
        /// </summary>
        private int clickRotate, clickAngle;
        /// <summary>
        /// move1 and move2 mark which label is being dragged; moved tells a drag from a plain click
        /// when the button is released.
        /// </summary>
        private bool move1, move2, moved;
        /// <summary>
        /// Value returned when no keyframe exists; GetProperty dereferences it, so
        /// SetDefaultProperty must run before the first lookup.
        /// </summary>
        private RadianProperty def;
        private IContainer components;
        private Label label3;
        private TextBox textBox2;
        private Label label2;
        private TextBox textBox1;
        private Label label1;
        private string n = "";
        private Label label5;
        private Label label4;

        public RadianEditControl(string name)
        {
            InitializeComponent();
            n = name;
            this.label1.Text = n;
            // The base calls this with a frame number to turn the value currently computed there
            // into a stored keyframe.
            this.RequestSetKeyFrame = new Action<int>(this.RequestSetKey);

            // Pasting runs CheckProperty first and TranslateProperty only on values it accepts.
            this.SetCopyMethod(this.CheckProperty, this.TranslateProperty);

            this.InterpolationMode = 3;
            this.InterpolationName1 = "リニア";
            this.InterpolationName2 = "CatmullRom";
            this.InterpolationName3 = "スプライン";
        }

        #region IPropertyEditControl メンバ

        public string PropertyName
        {
            get { return n; }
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
                // Lays the edit parts out leftward from the splitter: the four widths plus 11
                // pixels of gaps. With a splitter at 200 and widths 18, 17, 25 and 8, textBox1
                // starts at 121. Each later part sits 3 pixels after the previous one, and labels
                // 4 and 5 overlay their text boxes.
                this.textBox1.Left = value - textBox1.Width - label2.Width - textBox2.Width - label3.Width - 11;
                this.label4.Left = this.textBox1.Left;
                this.label2.Left = this.textBox1.Left + this.textBox1.Width + 3;
                this.textBox2.Left = this.label2.Left + this.label2.Width + 3;
                this.label5.Left = this.textBox2.Left;
                this.label3.Left = this.textBox2.Left + this.textBox2.Width + 3;
                // The name label takes whatever width is left before the turns box.
                this.label1.Width = this.textBox1.Left - 3;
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
                // Moving the cursor reloads both values for that frame and returns to label
                // display, discarding any unfinished typing.
                RadianProperty r = (RadianProperty)this.GetProperty(value);
                this.textBox1.Text = this.label4.Text = r.Rotate.ToString();
                this.textBox2.Text = this.label5.Text = r.Angle.ToString();
                this.label4.Visible = true;
                this.textBox1.Visible = false;
                this.label5.Visible = true;
                this.textBox2.Visible = false;
            }
        }

        public IEffectProperty GetProperty(int index)
        {
            // The code treats current as the start of the segment containing index and reads its
            // type to pick the interpolation.
            KeyFrame current = GetKeyFrame(index);
            if (current != null)
            {
                if (index != current.Frame)
                {
                    switch (current.Type)
                    {
                        case KeyFrameType.Changeable:
                            KeyFrame next = this.GetNextKeyFrame(current.Frame);
                            if (next != null)
                            {
                                RadianProperty currentp = (RadianProperty)current.Property, nextp = (RadianProperty)next.Property;
                                // Both ends are flattened to total degrees before interpolating
                                // and split back afterwards. For example, a result of 585 gives 1
                                // turn and 225 degrees.
                                int r = PluginUtils.CalcParameter(current.Frame, currentp.Rotate * 360 + currentp.Angle, next.Frame, nextp.Rotate * 360 + nextp.Angle, index);
                                return new RadianProperty(n, r / 360, r % 360);
                            }
                            else
                            {
                                RadianProperty r = (RadianProperty)current.Property;
                                // With no following keyframe, the value holds at the last key.
                                return new RadianProperty(n, r.Rotate, r.Angle);
                            }

                        case KeyFrameType.InterpolationMode2:
                            KeyFrame next4 = this.GetNextKeyFrame(current.Frame);
                            if (next4 != null)
                            {
                                // Catmull-Rom needs four points, so a missing outer neighbour is
                                // replaced by the nearest segment endpoint.
                                KeyFrame next42 = this.GetNextKeyFrame(next4.Frame), prev4 = this.GetPrevueKeyFrame(current.Frame);
                                if (next42 == null)
                                {
                                    next42 = next4;
                                }
                                if (prev4 == null)
                                {
                                    prev4 = current;
                                }

                                RadianProperty next4p = (RadianProperty)next4.Property,
                                    next42p = (RadianProperty)next42.Property,
                                    currentp = (RadianProperty)current.Property,
                                    prev4p = (RadianProperty)prev4.Property;

                                int ret2 = PluginUtils.CatmullRom(prev4p.Rotate * 360 + prev4p.Angle, currentp.Rotate * 360 + currentp.Angle,
                                    next4p.Rotate * 360 + next4p.Angle, next42p.Rotate * 360 + next42p.Angle,
                                    current.Frame, next4.Frame, index);
                                return new RadianProperty(n, ret2 / 360, ret2 % 360);
                            }
                            else
                            {
                                RadianProperty currentp = (RadianProperty)current.Property;
                                return new RadianProperty(n, currentp.Rotate, currentp.Angle);
                            }

                        case KeyFrameType.InterpolationMode3:
                            KeyFrame[] kfs = GetKeyFrames();
                            if (kfs.Length > 2)
                            {
                                // With three or more keyframes, one spline runs through all of
                                // them, given the last index plus parallel arrays of frames and
                                // total degrees.
                                int val = PluginUtils.Spline(kfs.Length - 1,
                                        Array.ConvertAll<KeyFrame, int>(kfs, x => x.Frame),
                                        Array.ConvertAll<KeyFrame, int>(kfs,
                                        x => ((RadianProperty)x.Property).Rotate * 360 + ((RadianProperty)x.Property).Angle),
                                        index);
                                return new RadianProperty(n, val / 360, val % 360);
                            }
                            else if (kfs.Length > 1)
                            {
                                // With exactly two keyframes, the Catmull-Rom path is used
                                // instead; both outer neighbours fall back to the two keys
                                // themselves.
                                KeyFrame next3 = this.GetNextKeyFrame(current.Frame);
                                if (next3 != null)
                                {
                                    KeyFrame next2 = this.GetNextKeyFrame(next3.Frame), prev = this.GetPrevueKeyFrame(current.Frame);
                                    if (next2 == null)
                                    {
                                        next2 = next3;
                                    }
                                    if (prev == null)
                                    {
                                        prev = current;
                                    }

                                    RadianProperty nextp = (RadianProperty)next3.Property,
                                        next2p = (RadianProperty)next2.Property,
                                        currentp = (RadianProperty)current.Property,
                                        prevp = (RadianProperty)prev.Property;

                                    int ret = PluginUtils.CatmullRom(prevp.Rotate * 360 + prevp.Angle, currentp.Rotate * 360 + currentp.Angle,
                                        nextp.Rotate * 360 + nextp.Angle, next2p.Rotate * 360 + next2p.Angle,
                                        current.Frame, next3.Frame, index);
                                    return new RadianProperty(n, ret / 360, ret % 360);
                                }
                                else
                                {
                                    RadianProperty currentp = (RadianProperty)current.Property;
                                    return new RadianProperty(n, currentp.Rotate, currentp.Angle);
                                }

                            }
                            else
                            {
                                RadianProperty currentp = (RadianProperty)current.Property;
                                return new RadianProperty(n, currentp.Rotate, currentp.Angle);
                            }
                    }
                    // Any other keyframe type holds the current keyframe's value until the next
                    // key.
                    RadianProperty r4 = (RadianProperty)current.Property;
                    return new RadianProperty(n, r4.Rotate, r4.Angle);
                }
                else
                {
                    // On the keyframe's own frame, its stored value is copied without
                    // interpolation.
                    RadianProperty r2 = (RadianProperty)current.Property;

                    return new RadianProperty(n, r2.Rotate, r2.Angle);
                }
            }
            else
            {
                // No keyframe covers the index, so a copy of the default is returned under this
                // row's name.
                return new RadianProperty(n, this.def.Rotate, this.def.Angle);
            }
        }

        public void SetDefaultProperty(IEffectProperty property)
        {
            this.def = (RadianProperty)property;
        }

        public override void SetKeyFrames(KeyFrame[] frames)
        {
            for (int i = 0; i < frames.Length; i++)
            {
                // Floating-point rotation keyframes are replaced before the base stores them,
                // because GetProperty casts every keyframe property to RadianProperty.
                if (frames[i].Property is RadianFProperty)
                {
                    frames[i].Property = (RadianProperty)(RadianFProperty)frames[i].Property;
                }
            }

            base.SetKeyFrames(frames);
        }

        #endregion

        #region イベントハンドラ

        private void RequestSetKey(int index)
        {
            // Stores whatever GetProperty yields at index, so an interpolated value becomes a
            // fixed key.
            this.SetPropertyAt(this.GetProperty(index), index);
        }

        #endregion

        #region UI処理

        private bool CheckProperty(IEffectProperty property)
        {
            if (property is RadianFProperty)
            {
                // The warning is shown but the paste is still accepted.
                MessageBox.Show("浮動小数点型のため、小数点以下の値は切り捨てられます", "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return true;
            }
            else if (property is RadianProperty)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private IEffectProperty TranslateProperty(IEffectProperty property)
        {
            RadianProperty res = null;
            if (property is RadianFProperty)
            {
                res = (RadianProperty)(RadianFProperty)property;
            }
            else
            {
                res = (RadianProperty)property;
            }
            // A new instance carries this row's name whatever name the pasted property had.
            return new RadianProperty(this.PropertyName, res.Rotate, res.Angle);
        }

        private void _KeyUp(object sender, KeyEventArgs e)
        {
            int r, c;
            // Commits only on Enter and only when both boxes parse as integers; otherwise the
            // boxes stay open.
            if (e.KeyCode == Keys.Return && int.TryParse(this.textBox1.Text, out r) && int.TryParse(this.textBox2.Text, out c))
            {
                // Whole turns in the degree box carry into the turn count: 1 turn and 370 degrees
                // becomes 2 turns and 10 degrees.
                if (c > 360)
                {
                    r += c / 360;
                    c %= 360;
                    this.textBox1.Text = this.label4.Text = r.ToString();
                    this.textBox2.Text = this.label5.Text = c.ToString();
                }
                this.label4.Text = r.ToString();
                this.label5.Text = c.ToString();
                this.SetProperty(new RadianProperty(n, r, c));
                this.label4.Visible = true;
                this.textBox1.Visible = false;
                this.label5.Visible = true;
                this.textBox2.Visible = false;
            }
        }

        private void label_Click(object sender, EventArgs e)
        {
            // Clicking the name or the separator raises the control's Enter event.
            this.OnEnter(e);
        }

        private void _MouseClick(object sender, MouseEventArgs e)
        {
            if (moved)
            {
                return;
            }
            // Swaps both labels for their text boxes so both numbers can be typed.
            this.textBox1.Visible = true;
            this.label4.Visible = false;
            this.textBox2.Visible = true;
            this.label5.Visible = false;
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the row as a name label docked left, the turns box, a separator, the degrees box
        /// and a degree sign. Underlined labels with a resize cursor sit over the hidden text
        /// boxes, and both boxes share _KeyUp.
        /// </summary>
        private void InitializeComponent()
        {
            this.label3 = new System.Windows.Forms.Label();
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.label5);
            this.splitContainer1.Panel1.Controls.Add(this.label4);
            this.splitContainer1.Panel1.Controls.Add(this.label3);
            this.splitContainer1.Panel1.Controls.Add(this.textBox2);
            this.splitContainer1.Panel1.Controls.Add(this.label2);
            this.splitContainer1.Panel1.Controls.Add(this.textBox1);
            this.splitContainer1.Panel1.Controls.Add(this.label1);
            this.splitContainer1.Size = new System.Drawing.Size(554, 20);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(173, 2);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(8, 12);
            this.label3.TabIndex = 10;
            this.label3.Text = "ﾟ";
            // 
            // textBox2
            // 
            this.textBox2.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox2.Font = new System.Drawing.Font("MS UI Gothic", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.textBox2.Location = new System.Drawing.Point(145, 3);
            this.textBox2.Name = "textBox2";
            this.textBox2.Size = new System.Drawing.Size(25, 11);
            this.textBox2.TabIndex = 9;
            this.textBox2.Visible = false;
            this.textBox2.KeyUp += new System.Windows.Forms.KeyEventHandler(this._KeyUp);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(125, 2);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(17, 12);
            this.label2.TabIndex = 8;
            this.label2.Text = "×";
            this.label2.Click += new System.EventHandler(this.label_Click);
            // 
            // textBox1
            // 
            this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox1.Font = new System.Drawing.Font("MS UI Gothic", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.textBox1.Location = new System.Drawing.Point(103, 3);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(18, 11);
            this.textBox1.TabIndex = 7;
            this.textBox1.Visible = false;
            this.textBox1.KeyUp += new System.Windows.Forms.KeyEventHandler(this._KeyUp);
            // 
            // label1
            // 
            this.label1.Dock = System.Windows.Forms.DockStyle.Left;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(97, 16);
            this.label1.TabIndex = 6;
            this.label1.Click += new System.EventHandler(this.label_Click);
            // 
            // label4
            // 
            this.label4.Cursor = System.Windows.Forms.Cursors.SizeWE;
            this.label4.Font = new System.Drawing.Font("MS UI Gothic", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label4.Location = new System.Drawing.Point(103, 2);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(23, 12);
            this.label4.TabIndex = 11;
            this.label4.Text = "0";
            this.label4.MouseDown += new System.Windows.Forms.MouseEventHandler(this.label4_MouseDown);
            this.label4.MouseMove += new System.Windows.Forms.MouseEventHandler(this.label4_MouseMove);
            this.label4.MouseClick += new System.Windows.Forms.MouseEventHandler(this._MouseClick);
            this.label4.MouseUp += new System.Windows.Forms.MouseEventHandler(this.label4_MouseUp);
            // 
            // label5
            // 
            this.label5.Cursor = System.Windows.Forms.Cursors.SizeWE;
            this.label5.Font = new System.Drawing.Font("MS UI Gothic", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label5.Location = new System.Drawing.Point(145, 2);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(29, 12);
            this.label5.TabIndex = 12;
            this.label5.Text = "0";
            this.label5.MouseDown += new System.Windows.Forms.MouseEventHandler(this.label5_MouseDown);
            this.label5.MouseMove += new System.Windows.Forms.MouseEventHandler(this.label5_MouseMove);
            this.label5.MouseClick += new System.Windows.Forms.MouseEventHandler(this._MouseClick);
            this.label5.MouseUp += new System.Windows.Forms.MouseEventHandler(this.label5_MouseUp);
            // 
            // RadianEditControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "RadianEditControl";
            this.Size = new System.Drawing.Size(554, 20);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private void label4_MouseDown(object sender, MouseEventArgs e)
        {
            this.OnEnter(EventArgs.Empty);
            this.move1 = true;
            this.moved = false;
            // Pressing at X=10 on a label showing 3 stores -7, so a move to X=15 shows 8.
            this.clickRotate = int.Parse(this.label4.Text) - e.X;
            this.StartRealtimePreview();
        }

        private void label4_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.move1)
            {
                int val = this.clickRotate + e.X;
                this.label4.Text = val.ToString();
                // Each move writes the property immediately, changing turns one per pixel while
                // the degree part stays fixed.
                this.SetProperty(new RadianProperty(n, val, int.Parse(this.label5.Text)));
                this.moved = true;
            }
        }

        private void label4_MouseUp(object sender, MouseEventArgs e)
        {
            this.move1 = false;
            // Without movement the release counts as a click and opens the turns box for typing.
            if (moved)
            {
                this.SetProperty(new RadianProperty(n, int.Parse(this.label4.Text), int.Parse(this.label5.Text)));
                this.textBox1.Text = this.label4.Text;
            }
            else
            {
                this._MouseClick(sender, e);
                this.textBox1.Focus();
            }
            // Paired with StartRealtimePreview in MouseDown, so it runs on both the drag and the
            // click path.
            this.EndRealtimePreview();
        }

        private void label5_MouseDown(object sender, MouseEventArgs e)
        {
            this.OnEnter(EventArgs.Empty);
            this.move2 = true;
            this.moved = false;
            // The turn count is fixed at press so the degree drag can roll over into it.
            this.clickRotate = int.Parse(this.label4.Text);
            this.clickAngle = int.Parse(this.label5.Text) - e.X;
            this.StartRealtimePreview();
        }

        private void label5_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.move2)
            {
                // 角度単体のクリック移動はワープする
                int val = this.clickRotate * 360 + this.clickAngle + e.X,
                    r = val / 360,
                    c = val % 360;
                this.label4.Text = r.ToString();
                this.label5.Text = c.ToString();
                this.SetProperty(new RadianProperty(n, r, c));
                this.moved = true;
            }
        }

        private void label5_MouseUp(object sender, MouseEventArgs e)
        {
            this.move2 = false;
            if (moved)
            {
                // Both text boxes are refreshed because a degree drag can also change the turn
                // count.
                this.SetProperty(new RadianProperty(n, int.Parse(this.label4.Text), int.Parse(this.label5.Text)));
                this.textBox1.Text = this.label4.Text;
                this.textBox2.Text = this.label5.Text;
            }
            else
            {
                this._MouseClick(sender, e);
                this.textBox2.Focus();
            }
            this.EndRealtimePreview();
        }
    }
}
