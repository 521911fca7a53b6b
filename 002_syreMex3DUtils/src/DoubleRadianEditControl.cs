/*
 * Edits a rotation stored as a whole number of turns plus an angle in degrees. Each part can be
 * dragged on its label or typed into a text box. To find the value at a frame, both parts are
 * combined into total degrees, the result is interpolated between keyframes (linear, Catmull-Rom
 * or spline), and it is split back into turns and angle. Every display-to-edit switch, drag and
 * typed entry writes through the base class's SetProperty. Copy and paste accepts other radian
 * property types and converts them into this type under this editor's name.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;
using syreMex.History;

namespace syreMex._3DUtils
{
    public class DoubleRadianEditControl : PropertyEditSkeleton, IPropertyEditControl, IScalingTimeline, ISynchronizeKeyFrame
    {
        #region プロパティ
        /// <summary>
        /// Drag baseline taken on mouse down. It is offset by the pointer's X position, so adding
        /// the current X gives the dragged value.
        /// </summary>
        int clickRotate;
        double clickAngle;
        /// <summary>
        /// move1 marks a drag on the turn label and move2 a drag on the angle label. moved records
        /// whether any mouse move happened before release, which separates a drag from a plain
        /// click.
        /// </summary>
        bool move1, move2, moved;


        string n = "";
        
        private DoubleRadianProperty def;

        public DoubleRadianEditControl(string name)
        {
            InitializeComponent();
            n = name;
            this.label1.Text = name;

            // When the timeline asks for a key, the value interpolated at that frame is stored as
            // a keyframe. The copy hooks below decide which pasted properties are accepted and
            // convert them.
            this.RequestSetKeyFrame = RequestSetKey;
            SetCopyMethod(CheckProperty, TranslateProperty);
        }

        public string PropertyName
        {
            get { return n; }
        }

        /// <summary>
        /// Lays the value controls out right to left from the splitter: the degree sign, the angle
        /// pair, the separator, then the turn pair. The name label takes the remaining width minus
        /// 6 pixels.
        /// </summary>
        public override int SplitterDistance
        {
            get
            {
                return base.SplitterDistance;
            }
            set
            {
                base.SplitterDistance = value;
                this.label3.Left = value - this.label3.Width - 3;
                this.textBox1.Left = this.label5.Left = this.label3.Left - textBox1.Width - 2;
                this.label2.Left = this.textBox1.Left - label2.Width - 2;
                this.textBox2.Left = label4.Left = this.label2.Left - textBox2.Width - 2;
                this.label1.Width = this.textBox2.Left - 6;
            }
        }

        /// <summary>
        /// Shows the value at the cursor frame in both the label and the text box of each part, and
        /// returns both parts to label display, which drops any text that was not committed.
        /// </summary>
        public override int CursorPoint
        {
            get
            {
                return base.CursorPoint;
            }
            set
            {
                base.CursorPoint = value;
                DoubleRadianProperty prop = (DoubleRadianProperty)GetProperty(value);
                this.textBox2.Text = this.label4.Text = prop.Rotate.ToString();
                this.textBox1.Text = this.label5.Text = prop.Angle.ToString();
                this.label5.Visible = true;
                this.textBox1.Visible = false;
                this.label4.Visible = true;
                this.textBox2.Visible = false;
            }
        }

        #endregion

        #region IPropertyEditControl メンバ

        /// <summary>
        /// A frame with no keyframe returned for it gets the default, so SetDefaultProperty must
        /// have been called first. On a keyframe's own frame, that keyframe's value is returned.
        /// Otherwise turns and angle are combined as turns*360+angle, interpolated, and split
        /// again.
        /// </summary>
        public IEffectProperty GetProperty(int index)
        {
            KeyFrame k = base.GetKeyFrame(index);
            if (k != null)
            {
                if (index != k.Frame)
                {
                    switch (k.Type)
                    {
                        case KeyFrameType.Changeable:
                            KeyFrame next = GetNextKeyFrame(k.Frame);
                            if (next != null)
                            {
                                DoubleRadianProperty nowpro = (DoubleRadianProperty)k.Property;
                                DoubleRadianProperty nextpro = (DoubleRadianProperty)next.Property;
                                // The key and its next key are interpolated as total degrees. A
                                // key of 1 turn and 90 degrees counts as 450.
                                double val = PluginUtils.CalcParameter(k.Frame, nowpro.Rotate * 360 + nowpro.Angle, next.Frame, nextpro.Rotate * 360 + nextpro.Angle, index);
                                // Integer division of the truncated value splits out whole turns.
                                // A total of 810 gives 2 turns and 90 degrees, and 719.5 gives 1
                                // turn and 359.5. Because the division truncates toward zero, -30
                                // gives 0 turns and -30 degrees.
                                int quo = (int)val / 360;
                                return new DoubleRadianProperty(this.n,quo, val - quo * 360);
                            }
                            else
                            {
                                DoubleRadianProperty now = (DoubleRadianProperty)k.Property;
                                // The last key has no successor, so its value is held.
                                return new DoubleRadianProperty(this.n, now.Rotate, now.Angle);
                            }
                        case KeyFrameType.InterpolationMode2:
                            KeyFrame nextC = GetNextKeyFrame(k.Frame);
                            if (nextC != null)
                            {
                                // Catmull-Rom needs a point before and a point after the segment.
                                // At either end of the key list the missing neighbour is replaced
                                // by the segment's own endpoint.
                                KeyFrame next2 = GetNextKeyFrame(nextC.Frame);
                                KeyFrame prev = GetPrevueKeyFrame(k.Frame);
                                if (next2 == null)
                                {
                                    next2 = nextC;
                                }
                                if (prev == null)
                                {
                                    prev = k;
                                }
                                DoubleRadianProperty nextpro = (DoubleRadianProperty)nextC.Property;
                                DoubleRadianProperty next2pro = (DoubleRadianProperty)next2.Property;
                                DoubleRadianProperty nowpro = (DoubleRadianProperty)k.Property;
                                DoubleRadianProperty prevpro = (DoubleRadianProperty)prev.Property;
                                // Only the segment between k and nextC is evaluated, using prev
                                // and next2 as outer control points.
                                double val = PluginUtils.CatmullRom(prevpro.Rotate * 360 + prevpro.Angle, nowpro.Rotate * 360 + nowpro.Angle, nextpro.Rotate * 360 + nextpro.Angle, next2pro.Rotate * 360 + next2pro.Angle, k.Frame, nextC.Frame, index);
                                int quo = (int)val / 360;
                                return new DoubleRadianProperty(this.n, quo, val - quo * 360);
                            }
                            else
                            {
                                DoubleRadianProperty now = (DoubleRadianProperty)k.Property;
                                return new DoubleRadianProperty(this.n, now.Rotate, now.Angle);
                            }
                        case KeyFrameType.InterpolationMode3:
                            KeyFrame[] keys = GetKeyFrames();
                            // The spline runs through every key and needs more than two of them.
                            // With exactly two keys the Catmull-Rom path below is used, and with
                            // one key the value is held.
                            if (keys.Length > 2)
                            {
                                // Passes the last index, every key's frame and every key's total
                                // degrees, so the curve depends on all keys and not just on the
                                // segment around index.
                                double d = PluginUtils.Spline(keys.Length - 1, Array.ConvertAll<KeyFrame, int>(keys, delegate(KeyFrame x) { return x.Frame; }), Array.ConvertAll<KeyFrame, double>(keys, delegate(KeyFrame x) { return ((DoubleRadianProperty)x.Property).Rotate * 360 + ((DoubleRadianProperty)x.Property).Angle; }), index);
                                int q = (int)d / 360;
                                return new DoubleRadianProperty(this.n, q, d - q * 360);
                            }
                            else if (keys.Length > 1)
                            {
                                KeyFrame nextC2 = GetNextKeyFrame(k.Frame);
                                if (nextC2 != null)
                                {
                                    KeyFrame next2 = GetNextKeyFrame(nextC2.Frame);
                                    KeyFrame prev = GetPrevueKeyFrame(k.Frame);
                                    if (next2 == null)
                                    {
                                        next2 = nextC2;
                                    }
                                    if (prev == null)
                                    {
                                        prev = k;
                                    }
                                    DoubleRadianProperty nextpro = (DoubleRadianProperty)nextC2.Property;
                                    DoubleRadianProperty next2pro = (DoubleRadianProperty)next2.Property;
                                    DoubleRadianProperty nowpro = (DoubleRadianProperty)k.Property;
                                    DoubleRadianProperty prevpro = (DoubleRadianProperty)prev.Property;
                                    double val = PluginUtils.CatmullRom(prevpro.Rotate * 360 + prevpro.Angle, nowpro.Rotate * 360 + nowpro.Angle, nextpro.Rotate * 360 + nextpro.Angle, next2pro.Rotate * 360 + next2pro.Angle, k.Frame, nextC2.Frame, index);
                                    int quo = (int)val / 360;
                                    return new DoubleRadianProperty(this.n, quo, val - quo * 360);
                                }
                                else
                                {
                                    DoubleRadianProperty now = (DoubleRadianProperty)k.Property;
                                    return new DoubleRadianProperty(this.n, now.Rotate, now.Angle);
                                }
                            }
                            else
                            {
                                DoubleRadianProperty now = (DoubleRadianProperty)k.Property;
                                return new DoubleRadianProperty(this.n, now.Rotate, now.Angle);
                            }
                        // Every other key type holds the key's value until the next key.
                        default:
                            DoubleRadianProperty nw = (DoubleRadianProperty)k.Property;
                            return new DoubleRadianProperty(this.n, nw.Rotate, nw.Angle);
                    }
                }
                else
                {
                    DoubleRadianProperty now = (DoubleRadianProperty)k.Property;
                    return new DoubleRadianProperty(this.n, now.Rotate, now.Angle);
                }
            }
            else
            {
                // No keyframe applies at index, so the stored default is returned under this
                // editor's name.
                return new DoubleRadianProperty(this.n, def.Rotate, def.Angle);
            }
        }

        public void SetDefaultProperty(IEffectProperty property)
        {
            def = (DoubleRadianProperty)property;
        }


        #endregion

        /// <summary>
        /// Freezes the current interpolated value into an explicit keyframe at index.
        /// </summary>
        private void RequestSetKey(int index)
        {
            SetPropertyAt(GetProperty(index), index);
        }

        /// <summary>
        /// Paste is accepted only from the three radian property types handled by
        /// TranslateProperty.
        /// </summary>
        private bool CheckProperty(IEffectProperty property)
        {
            return (property is RadianFProperty || property is RadianProperty || property is DoubleRadianProperty);
        }

        /// <summary>
        /// Copies turns and angle into a new property named after this editor, so a pasted value
        /// takes this editor's name whatever its source was called.
        /// </summary>
        private IEffectProperty TranslateProperty(IEffectProperty property)
        {
            DoubleRadianProperty prop = null;
            if (property is RadianProperty)
            {
                RadianProperty pr = (RadianProperty)property;
                prop = new DoubleRadianProperty(pr.PropertyName, pr.Rotate, pr.Angle);
            }
            else if (property is RadianFProperty)
            {
                RadianFProperty pr = (RadianFProperty)property;
                prop = new DoubleRadianProperty(pr.PropertyName, pr.Rotate, pr.Angle);
            }
            else
            {
                prop = (DoubleRadianProperty)property;
            }
            return new DoubleRadianProperty(this.PropertyName, prop.Rotate, prop.Angle);
        }

        private void label1_Click(object sender, EventArgs e)
        {
            this.OnEnter(e);
        }

        /// <summary>
        /// Switches both parts from label display to text entry.
        /// </summary>
        private void _MouseClick(object sender, MouseEventArgs e)
        {
            if (moved)
            {
                return;
            }
            this.textBox1.Visible = true;
            this.label5.Visible = false;
            this.textBox2.Visible = true;
            this.label4.Visible = false;
        }

        /// <summary>
        /// One turn per pixel of horizontal movement; the angle stays at its value from mouse down.
        /// </summary>
        private void label4_MouseDown(object sender, MouseEventArgs e)
        {
            OnEnter(EventArgs.Empty);
            clickRotate = int.Parse(label4.Text) - e.X;
            clickAngle = double.Parse(label5.Text);
            move1 = true;
            moved = false;
            StartRealtimePreview();
        }

        private void label4_MouseMove(object sender, MouseEventArgs e)
        {
            if (move1)
            {
                int val = clickRotate + e.X;
                label4.Text = val.ToString();
                // Each move writes the value at once, so the realtime preview started on mouse
                // down shows the drag live.
                SetProperty(new DoubleRadianProperty(n, val, clickAngle));
                moved = true;
            }
        }

        /// <summary>
        /// If the pointer moved, the final value is committed again and copied into the text box. A
        /// press without movement switches to text entry with focus on the turn box. The preview
        /// ends in both cases.
        /// </summary>
        private void label4_MouseUp(object sender, MouseEventArgs e)
        {
            move1 = false;
            if (moved)
            {
                SetProperty(new DoubleRadianProperty(n, int.Parse(label4.Text), clickAngle));
                this.textBox2.Text = label4.Text;
            }
            else
            {
                _MouseClick(sender, e);
                textBox2.Focus();
            }
            EndRealtimePreview();
        }

        /// <summary>
        /// A tenth of a degree per pixel. The turn count is captured as well so that the angle can
        /// carry into it.
        /// </summary>
        private void label5_MouseDown(object sender, MouseEventArgs e)
        {
            OnEnter(EventArgs.Empty);
            move2 = true;
            moved = false;
            clickRotate = int.Parse(label4.Text);
            clickAngle = double.Parse(label5.Text) - e.X * 0.1;
            StartRealtimePreview();
        }

        private void label5_MouseMove(object sender, MouseEventArgs e)
        {
            if (move2)
            {
                // Turns and angle are recombined and split again, so dragging past a full circle
                // changes the turn count. From 1 turn and 350 degrees, 150 pixels to the right
                // gives 725, shown as 2 turns and 5 degrees.
                double val = clickRotate * 360+clickAngle + e.X * 0.1;
                int quo = (int)val / 360;
                double rem = val - quo * 360;
                label4.Text = quo.ToString();
                label5.Text = rem.ToString();
                SetProperty(new DoubleRadianProperty(n, quo, rem));
                moved = true;
            }
        }

        /// <summary>
        /// Commits the values shown by the labels and copies both into the text boxes. A press
        /// without movement switches to text entry with focus on the angle box instead.
        /// </summary>
        private void label5_MouseUp(object sender, MouseEventArgs e)
        {
            move2 = false;
            if (moved)
            {
                SetProperty(new DoubleRadianProperty(n, int.Parse(label4.Text), double.Parse(label5.Text)));
                this.textBox1.Text = label5.Text;
                this.textBox2.Text = label4.Text;
            }
            else
            {
                _MouseClick(sender, e);
                textBox1.Focus();
            }
            EndRealtimePreview();
        }

        /// <summary>
        /// Runs only when Return is pressed and both boxes parse; otherwise the text stays in edit
        /// mode.
        /// </summary>
        private void _KeyUp(object sender, KeyEventArgs e)
        {
            int temp;
            double temp2;
            if (e.KeyCode == Keys.Return && int.TryParse(textBox2.Text, out temp) && double.TryParse(textBox1.Text, out temp2))
            {
                // Angles above 360 carry whole turns into the turn count. 2 turns and 725 degrees
                // become 4 turns and 5 degrees. Exactly 360 and negative angles are kept as typed.
                if (temp2 > 360)
                {
                    int quo = (int)temp2 / 360;
                    temp += quo;
                    temp2 -= quo * 360;
                    textBox2.Text = label4.Text = temp.ToString();
                    textBox1.Text = label5.Text = temp2.ToString();
                }
                label4.Text = temp.ToString();
                label5.Text = temp2.ToString();
                // After the value is stored, both parts go back to label display.
                SetProperty(new DoubleRadianProperty(n, temp, temp2));
                this.label4.Visible = true;
                this.textBox1.Visible = false;
                this.label5.Visible = true;
                this.textBox2.Visible = false;
            }
        }

        #region Designer

        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.label3);
            this.splitContainer1.Panel1.Controls.Add(this.label2);
            this.splitContainer1.Panel1.Controls.Add(this.label1);
            this.splitContainer1.Panel1.Controls.Add(this.label4);
            this.splitContainer1.Panel1.Controls.Add(this.textBox2);
            this.splitContainer1.Panel1.Controls.Add(this.label5);
            this.splitContainer1.Panel1.Controls.Add(this.textBox1);
            // 
            // textBox1
            // 
            this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox1.Font = new System.Drawing.Font("MS UI Gothic", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.textBox1.Location = new System.Drawing.Point(115, 3);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(54, 11);
            this.textBox1.TabIndex = 0;
            this.textBox1.KeyUp += new System.Windows.Forms.KeyEventHandler(this._KeyUp);
            // 
            // label1
            // 
            this.label1.Dock = System.Windows.Forms.DockStyle.Left;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(73, 17);
            this.label1.TabIndex = 1;
            this.label1.Click += new System.EventHandler(this.label1_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(96, 2);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(17, 12);
            this.label2.TabIndex = 2;
            this.label2.Text = "×";
            // 
            // textBox2
            // 
            this.textBox2.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox2.Font = new System.Drawing.Font("MS UI Gothic", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.textBox2.Location = new System.Drawing.Point(79, 3);
            this.textBox2.Name = "textBox2";
            this.textBox2.Size = new System.Drawing.Size(15, 11);
            this.textBox2.TabIndex = 3;
            this.textBox2.KeyUp += new System.Windows.Forms.KeyEventHandler(this._KeyUp);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(171, 2);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(8, 12);
            this.label3.TabIndex = 4;
            this.label3.Text = "ﾟ";
            // 
            // label4
            // 
            this.label4.Cursor = System.Windows.Forms.Cursors.SizeWE;
            this.label4.Font = new System.Drawing.Font("MS UI Gothic", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label4.Location = new System.Drawing.Point(79, 2);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(17, 12);
            this.label4.TabIndex = 5;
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
            this.label5.Location = new System.Drawing.Point(115, 2);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(56, 12);
            this.label5.TabIndex = 6;
            this.label5.Text = "0";
            this.label5.MouseDown += new System.Windows.Forms.MouseEventHandler(this.label5_MouseDown);
            this.label5.MouseMove += new System.Windows.Forms.MouseEventHandler(this.label5_MouseMove);
            this.label5.MouseClick += new System.Windows.Forms.MouseEventHandler(this._MouseClick);
            this.label5.MouseUp += new System.Windows.Forms.MouseEventHandler(this.label5_MouseUp);
            // 
            // DoubleRadianEditControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "DoubleRadianEditControl";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.TextBox textBox2;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;

        #endregion
    }
}
