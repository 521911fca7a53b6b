/*
 * Edits one numeric axis. The value is shown in an underlined label that can be dragged sideways
 * at 0.1 per pixel, or clicked to open a text box for typing. Every edit is clamped to the Min and
 * Max of the default property def. GetProperty computes the value at a frame from the keyframes
 * held by the base class, using the interpolation type of the key found for that frame, and falls
 * back to def when there is none. Int32 and Single values pasted from elsewhere are widened to
 * double by the copy handlers. def is read by nearly every member, so SetDefaultProperty must be
 * called first.
 */
using System;
using System.Windows.Forms;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;
using syreMex.Plugin.Property;
using syreMex.Plugin.Controls;

namespace syreMex._3DUtils
{
    public partial class DoubleEditControl : PropertyEditSkeleton, IPropertyEditControl, IScalingTimeline, ISynchronizeKeyFrame
    {
        /// <summary>
        /// Used for label1 and as the name of every DoubleProperty this control produces.
        /// </summary>
        string n = "";
        public DoubleEditControl(string name)
        {
            InitializeComponent();

            this.n = name;

            label1.Text = name;

            // When the host asks for a key at a frame, the value currently evaluated there is
            // stored, so adding a key does not move the curve.
            this.RequestSetKeyFrame = RequestSetKey;


            SetCopyMethod(CheckProperty, TranslateProperty);

            // Set together with the three interpolation names below, which line up with the Liner,
            // CatmullRom and Spline cases in GetProperty.
            InterpolationMode = 3;

            InterpolationName1 = "リニア";
            InterpolationName2 = "CatmullRom";
            InterpolationName3 = "スプライン";
        }

        public string PropertyName
        {
            get
            {
                return n;
            }
        }

        /// <summary>
        /// After moving the cursor, label2 and textBox1 are both refreshed with the value at the
        /// new frame. The view switches back to the label, so any unfinished typing in the box is
        /// dropped.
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
                textBox1.Text = label2.Text = ((DoubleProperty)GetProperty(value)).TypeSafeValue.ToString();
                label2.Visible = true;
                textBox1.Visible = false;
            }
        }

        /// <summary>
        /// Places the value box 3 px left of the splitter and ends label1 3 px before the box.
        /// Example: splitter 200 and box width 74 give Left 123 and label1 width 120.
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

                label2.Left = textBox1.Left = value - 3 - textBox1.Width;
                label1.Width = textBox1.Left - 3;
                
            }
        }

        public IEffectProperty GetProperty(int index)
        {
            KeyFrame frame = GetKeyFrame(index);

            // With no key, the default value is returned. A key lying exactly on index returns its
            // stored value without interpolation.
            if (frame != null)
                if (index != frame.Frame)
                    switch (frame.Type)
                    {
                        // Interpolates from this key toward the next one through CalcParameter.
                        // After the last key, the last value is held.
                        case KeyFrameType.Changeable:
                            {
                                KeyFrame nFrame = GetNextKeyFrame(frame.Frame);

                                if (nFrame != null)
                                    return new DoubleProperty(n, PluginUtils.CalcParameter(frame.Frame, ((DoubleProperty)frame.Property).TypeSafeValue, nFrame.Frame, ((DoubleProperty)nFrame.Property).TypeSafeValue, index), def.Max, def.Min);
                                return new DoubleProperty(n, ((DoubleProperty)frame.Property).TypeSafeValue, def.Max, def.Min);
                            }
                        // Catmull-Rom needs four points. At either end, the missing neighbour is
                        // replaced by the endpoint itself, so the first and last segments still
                        // work. The result is clamped because the curve can overshoot its control
                        // values.
                        case KeyFrameType.InterpolationMode2:
                            {
                                KeyFrame nFrame = GetNextKeyFrame(frame.Frame);

                                if (nFrame != null)
                                {
                                    KeyFrame nnFrame = GetNextKeyFrame(nFrame.Frame);

                                    KeyFrame pnFrame = GetPrevueKeyFrame(frame.Frame);

                                    if (nnFrame == null)
                                        nnFrame = nFrame;
                                    if (pnFrame == null)
                                        pnFrame = frame;

                                    double buf = PluginUtils.CatmullRom(((DoubleProperty)pnFrame.Property).TypeSafeValue, ((DoubleProperty)frame.Property).TypeSafeValue, ((DoubleProperty)nFrame.Property).TypeSafeValue, ((DoubleProperty)nnFrame.Property).TypeSafeValue, frame.Frame, nFrame.Frame, index);


                                    if (buf < def.Min)
                                        buf = def.Min;
                                    else if (buf > def.Max)
                                        buf = def.Max;

                                    return new DoubleProperty(n, buf, def.Max, def.Min);
                                }
                                return new DoubleProperty(n, ((DoubleProperty)frame.Property).TypeSafeValue, def.Max, def.Min);
                            }
                        // With three or more keys, a spline is fitted through all of them: the
                        // segment count (key count minus one), the frame numbers and the values.
                        // With exactly two keys, the Catmull-Rom path is used with duplicated
                        // endpoints. With one key, its value is held.
                        case KeyFrameType.InterpolationMode3:
                            {
                                KeyFrame[] frames = GetKeyFrames();
                                double buf;

                                if (frames.Length > 2)
                                {
                                    buf = PluginUtils.Spline(frames.Length - 1, Array.ConvertAll<KeyFrame, int>(frames, (x) => { return x.Frame; }), Array.ConvertAll<KeyFrame, double>(frames, (x) => { return ((DoubleProperty)x.Property).TypeSafeValue; }), index);

                                    if (buf < def.Min)
                                        buf = def.Min;
                                    else if (buf > def.Max)
                                        buf = def.Max;

                                    return new DoubleProperty(n, buf, def.Max, def.Min);
                                }
                                else if (frames.Length > 1)
                                {
                                    KeyFrame nFrame = GetNextKeyFrame(frame.Frame);

                                    if (nFrame != null)
                                    {
                                        KeyFrame nnFrame = GetNextKeyFrame(nFrame.Frame);

                                        KeyFrame pnFrame = GetPrevueKeyFrame(frame.Frame);

                                        if (nnFrame == null)
                                            nnFrame = nFrame;
                                        if (pnFrame == null)
                                            pnFrame = frame;

                                        buf = PluginUtils.CatmullRom(((DoubleProperty)pnFrame.Property).TypeSafeValue, ((DoubleProperty)frame.Property).TypeSafeValue, ((DoubleProperty)nFrame.Property).TypeSafeValue, ((DoubleProperty)nnFrame.Property).TypeSafeValue, frame.Frame, nFrame.Frame, index);


                                        if (buf < def.Min)
                                            buf = def.Min;
                                        else if (buf > def.Max)
                                            buf = def.Max;

                                        return new DoubleProperty(n, buf, def.Max, def.Min);
                                    }
                                    else
                                        return new DoubleProperty(n, ((DoubleProperty)frame.Property).TypeSafeValue, def.Max, def.Min);
                                }
                                else
                                    return new DoubleProperty(n, ((DoubleProperty)frame.Property).TypeSafeValue, def.Max, def.Min);
                            }
                        // Any other key type holds its stored value until the next key, giving a
                        // step.
                        default:
                            return new DoubleProperty(n, ((DoubleProperty)frame.Property).TypeSafeValue, def.Max, def.Min);

                    }
                else
                    return new DoubleProperty(n, ((DoubleProperty)frame.Property).TypeSafeValue, def.Max, def.Min);

            // No key exists at or before index, so the default value applies.
            return new DoubleProperty(n, def.TypeSafeValue, def.Max, def.Min);
        }

        /// <summary>
        /// Supplies the fallback value and the Min and Max used by every clamp in this control.
        /// </summary>
        public void SetDefaultProperty(IEffectProperty property)
        {
            def = (DoubleProperty)property;
        }

        DoubleProperty def;

        void RequestSetKey(int index)
        {
            SetPropertyAt(GetProperty(index), index);
        }

        /// <summary>
        /// Widens Int32 or Single to double and casts anything else directly, which throws for
        /// other types. A null property gives a null buf and so returns false. A source range wider
        /// than def only brings up a warning; the paste is still accepted, and TranslateProperty
        /// clamps the value later.
        /// </summary>
        bool CheckProperty(IEffectProperty property)
        {
            DoubleProperty buf = null;

            if (property is Int32Property)
            {
                Int32Property prop = (Int32Property)property;
                buf = new DoubleProperty(prop.PropertyName, prop.TypeSafeValue, prop.Max, prop.Min);
            }
            else if (property is SingleProperty)
            {
                SingleProperty prop = (SingleProperty)property;
                buf = new DoubleProperty(prop.PropertyName, prop.TypeSafeValue, prop.Max, prop.Min);
            }
            else
                buf = (DoubleProperty)property;

            if (buf != null)
            {
                if ((def.Max < buf.Max || def.Min > buf.Min))
                {
                    MessageBox.Show("最大値が規定の値より大きいか、最小値が小さいため、それ以上の値は既定値に合わせられます", "警告", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Applies the same widening, then clamps the value into def's range. The result carries
        /// this control's name and def's limits, and the source's limits are dropped. Example: with
        /// def at −10..10, a pasted Int32 of 25 becomes 10.
        /// </summary>
        IEffectProperty TranslateProperty(IEffectProperty property)
        {
            DoubleProperty buf = null;

            if (property is Int32Property)
            {
                Int32Property prop = (Int32Property)property;
                buf = new DoubleProperty(prop.PropertyName, prop.TypeSafeValue, prop.Max, prop.Min);
            }
            else if (property is SingleProperty)
            {
                SingleProperty prop = (SingleProperty)property;
                buf = new DoubleProperty(prop.PropertyName, prop.TypeSafeValue, prop.Max, prop.Min);
            }
            else
                buf = (DoubleProperty)property;


            double target = buf.TypeSafeValue;

            if (target > def.Max)
                target = def.Max;
            else if (target < def.Min)
                target = def.Min;

            return new DoubleProperty(PropertyName, target, def.Max, def.Min);
        }

        private void label1_Click(object sender, EventArgs e)
        {
            // Clicking the name label raises Enter, as if the control had received focus.
            OnEnter(e);
        }

        /// <summary>
        /// move is true while the button is held on label2. moved records whether any MouseMove
        /// happened, which tells a drag from a click. clickPoint is chosen so that the value equals
        /// clickPoint + 0.1 × X.
        /// </summary>
        bool move = false;
        bool moved = false;
        double clickPoint;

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
            // Example: with the label showing 5 and the press at X = 20, clickPoint is 3. Moving
            // to X = 50 then gives 3 + 5 = 8.
            clickPoint = double.Parse(label2.Text) - (e.X * 0.1);

            // Paired with EndRealtimePreview in label2_MouseUp, which runs in both the drag and
            // the click case.
            StartRealtimePreview();
        }

        private void label2_MouseMove(object sender, MouseEventArgs e)
        {
            if (move)
            {
                // Each move clamps the value and pushes it with SetProperty, so the preview
                // follows the drag.
                double buf = clickPoint + (e.X * 0.1);

                if (buf > def.Max)
                    buf = def.Max;
                else if (buf < def.Min)
                    buf = def.Min;

                label2.Text = buf.ToString();
                moved = true;

                SetProperty(new DoubleProperty(n, buf, def.Max, def.Min));
            }
        }

        private void label2_MouseUp(object sender, MouseEventArgs e)
        {
            move = false;

            // After a drag, the value last shown is committed and copied into the text box. A
            // press with no movement is treated as a click: the text box opens and takes focus.
            if (moved)
            {
                SetProperty(new DoubleProperty(n, double.Parse(label2.Text), def.Max, def.Min));
                textBox1.Text = label2.Text;
            }
            else
            {
                label2_MouseClick(sender, e);
                textBox1.Focus();
            }

            EndRealtimePreview();
        }

        private void textBox1_KeyUp(object sender, KeyEventArgs e)
        {
            double buf;
            // Acts only on Return with text that parses. Otherwise nothing changes and the box
            // stays open.
            if (e.KeyCode == Keys.Return && double.TryParse(textBox1.Text, out buf))
            {
                // Values at or beyond a limit are replaced by that limit, and the text is
                // rewritten to match. Example: with Max 10, typing 12 commits 10 and shows "10".
                if (buf >= def.Max)
                {
                    buf = def.Max;
                    textBox1.Text = def.Max.ToString();
                }
                else if (buf <= def.Min)
                {
                    buf = def.Min;
                    textBox1.Text = def.Min.ToString();
                }

                SetProperty(new DoubleProperty(n, buf, def.Max, def.Min));
                label2.Text = textBox1.Text;

                label2.Visible = true;
                textBox1.Visible = false;
            }
        }

    }
}
