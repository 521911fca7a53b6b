/*
 * Edits one integer effect property over time, showing its name and its value at the timeline
 * cursor; the value can be typed or dragged and is clamped to the default property's limits.
 * GetProperty works out the value at any frame from the stored key frames, choosing the
 * interpolation by the Type of the key frame that GetKeyFrame returns. SetDefaultProperty must run
 * before the cursor moves or the user edits, because nearly every path reads def. Key frames and
 * copied values of SingleProperty type are converted to Int32Property on the way in, so the
 * interpolation code can read them through as Int32Property.
 */
using System;
using System.Windows.Forms;

using syreMex.History;

using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;
using syreMex.Plugin.Property;

namespace syreMex.Plugin.Controls
{
    public partial class Int32EditControl : PropertyEditSkeleton, IPropertyEditControl, IScalingTimeline, ISynchronizeKeyFrame
    {
        /// <summary>
        /// Hands RequestSetKey and the copy check and conversion hooks to the base class. The
        /// control starts in interpolation mode 3, and the three modes are named linear,
        /// Catmull-Rom and spline.
        /// </summary>
        public Int32EditControl(string name)
        {
            InitializeComponent();

            n = name;
            label1.Text = n;

            this.RequestSetKeyFrame = new Action<int>(this.RequestSetKey);
            this.SetCopyMethod(this.CheckProperty, this.TranslateProperty);

            this.InterpolationMode = 3;
            this.InterpolationName1 = "リニア";
            this.InterpolationName2 = "CatmullRom";
            this.InterpolationName3 = "スプライン";
        }

        private string n = "";
        public string PropertyName
        {
            get
            {
                return n;
            }
        }
        /// <summary>
        /// Keeps the value box against the right edge of the left pane with a 3-pixel margin and
        /// lets the name label fill the rest. label2 shares the box's Left, so the two swap in
        /// place. With 180 and a 43-pixel box, the box starts at 134 and label1 is 133 wide.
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
                this.label1.Width = value - 4 - this.textBox1.Width;
                this.textBox1.Left = (value - this.textBox1.Width) - 3;
                this.label2.Left = this.textBox1.Left;
            }
        }

        /// <summary>
        /// Moving the cursor shows the value at that frame in both the label and the box, and
        /// closes any open text edit, dropping text that was never committed.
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
                this.textBox1.Text = this.label2.Text = (GetProperty(value) as Int32Property).TypeSafeValue.ToString();
                this.label2.Visible = true;
                this.textBox1.Visible = false;
            }
        }

        /// <summary>
        /// When GetKeyFrame returns null the result is def's value, and when the key frame sits
        /// exactly at index its stored value is returned. Otherwise the key frame's Type picks the
        /// method. Changeable results are returned as CalcParameter gives them, while Catmull-Rom
        /// and spline results are clamped to def.Min..def.Max.
        /// </summary>
        public IEffectProperty GetProperty(int index)
        {
            KeyFrame frame = GetKeyFrame(index);
            if (frame != null)
            {
                if (index != frame.Frame)
                {
                    switch (frame.Type)
                    {
                        case KeyFrameType.Changeable:
                            {
                                // With no later key frame the value stays flat at this key frame's
                                // value.
                                KeyFrame next = GetNextKeyFrame(frame.Frame);
                                if (next != null)
                                {
                                    return new Int32Property(
                                        n,
                                        PluginUtils.CalcParameter(frame.Frame, (int)(frame.Property as Int32Property).TypeSafeValue, next.Frame, (int)(next.Property as Int32Property).TypeSafeValue, index),
                                        def.Max, def.Min);
                                }
                                else
                                {
                                    return new Int32Property(
                                        n,
                                        (int)(frame.Property as Int32Property).TypeSafeValue,
                                        def.Max, def.Min);
                                }
                            }
                        case KeyFrameType.InterpolationMode2:
                            {
                                KeyFrame next = GetNextKeyFrame(frame.Frame);
                                if (next != null)
                                {
                                    // Catmull-Rom needs a neighbour on each side. At the ends the
                                    // missing neighbour is replaced by the nearest key frame, so
                                    // the first span uses frame twice and the last span uses next
                                    // twice.
                                    KeyFrame next2 = GetNextKeyFrame(next.Frame);
                                    KeyFrame prev = GetPrevueKeyFrame(frame.Frame);
                                    if (next2 == null) next2 = next;
                                    if (prev == null) prev = frame;

                                    int res = PluginUtils.CatmullRom(
                                        (int)(prev.Property as Int32Property).TypeSafeValue,
                                        (int)(frame.Property as Int32Property).TypeSafeValue,
                                        (int)(next.Property as Int32Property).TypeSafeValue,
                                        (int)(next2.Property as Int32Property).TypeSafeValue,
                                        frame.Frame,
                                        next.Frame,
                                        index
                                        );

                                    // The curve may leave the allowed range between key frames;
                                    // with Max 100 a result of 104 becomes 100.
                                    if (res < def.Min)
                                    {
                                        res = def.Min;
                                    }
                                    else if (res > def.Max)
                                    {
                                        res = def.Max;
                                    }

                                    return new Int32Property(
                                        n,
                                        res,
                                        def.Max, def.Min);
                                }
                                else
                                {
                                    return new Int32Property(
                                        n,
                                        (int)(frame.Property as Int32Property).TypeSafeValue,
                                        def.Max, def.Min);
                                }
                            }
                        case KeyFrameType.InterpolationMode3:
                            {
                                // Spline mode fits one curve through all key frames, with the last
                                // index as its count argument. With exactly two key frames it uses
                                // the Catmull-Rom path instead, and with one it holds that key
                                // frame's value.
                                KeyFrame[] frames = this.GetKeyFrames();

                                if (frames.Length > 2)
                                {
                                    int res = PluginUtils.Spline(
                                        frames.Length - 1,
                                        Array.ConvertAll(frames, (KeyFrame x) => { return x.Frame; }),
                                        Array.ConvertAll(frames, (KeyFrame x) => { return (x.Property as Int32Property).TypeSafeValue; }),
                                        index
                                        );

                                    if (res < def.Min)
                                    {
                                        res = def.Min;
                                    }
                                    else if (res > def.Max)
                                    {
                                        res = def.Max;
                                    }

                                    return new Int32Property(
                                        n,
                                        res,
                                        def.Max, def.Min);
                                }
                                else if (frames.Length > 1)
                                {
                                    KeyFrame next = GetNextKeyFrame(frame.Frame);
                                    if (next != null)
                                    {
                                        KeyFrame next2 = GetNextKeyFrame(next.Frame);
                                        KeyFrame prev = GetPrevueKeyFrame(frame.Frame);
                                        if (next2 == null) next2 = next;
                                        if (prev == null) prev = frame;

                                        int res = PluginUtils.CatmullRom(
                                            (int)(prev.Property as Int32Property).TypeSafeValue,
                                            (int)(frame.Property as Int32Property).TypeSafeValue,
                                            (int)(next.Property as Int32Property).TypeSafeValue,
                                            (int)(next2.Property as Int32Property).TypeSafeValue,
                                            frame.Frame,
                                            next.Frame,
                                            index
                                            );

                                        if (res < def.Min)
                                        {
                                            res = def.Min;
                                        }
                                        else if (res > def.Max)
                                        {
                                            res = def.Max;
                                        }

                                        return new Int32Property(
                                            n,
                                            res,
                                            def.Max, def.Min);
                                    }
                                    else
                                    {
                                        return new Int32Property(
                                            n,
                                            (int)(frame.Property as Int32Property).TypeSafeValue,
                                            def.Max, def.Min);
                                    }
                                }
                                else
                                {
                                    return new Int32Property(
                                        n,
                                        (int)(frame.Property as Int32Property).TypeSafeValue,
                                        def.Max, def.Min);
                                }
                            }
                        default:
                            return new Int32Property(
                                n,
                                (int)(frame.Property as Int32Property).TypeSafeValue,
                                def.Max, def.Min);
                    }
                }
                else
                {
                    return new Int32Property(
                        n,
                        (int)(frame.Property as Int32Property).TypeSafeValue,
                        def.Max, def.Min);
                }
            }
            else
            {
                return new Int32Property(
                    n,
                    (int)def.TypeSafeValue,
                    def.Max, def.Min);
            }
        }

        /// <summary>
        /// Its value applies where no key frame exists, and its Max and Min bound typed, dragged,
        /// copied and curve values.
        /// </summary>
        private Int32Property def;

        /// <summary>
        /// The direct cast throws InvalidCastException for any argument that is not an
        /// Int32Property.
        /// </summary>
        public void SetDefaultProperty(IEffectProperty property)
        {
            def = (Int32Property)property;
            this.textBox1.Text = this.label2.Text = def.TypeSafeValue.ToString();
        }

        #region フレーム間演算
        /// <summary>
        /// Converts float key frames to Int32Property before storing them, so the as Int32Property
        /// reads in GetProperty get a value rather than null. The KeyFrame objects in the caller's
        /// array are changed in place.
        /// </summary>
        public override void SetKeyFrames(KeyFrame[] frames)
        {
            for (int i = 0; i < frames.Length; i++)
            {
                if (frames[i].Property is SingleProperty)
                {
                    frames[i].Property = (Int32Property)(SingleProperty)frames[i].Property;
                }
            }
            base.SetKeyFrames(frames);
        }
        #endregion

        #region キーフレーム生成時の処理
        /// <summary>
        /// Runs through RequestSetKeyFrame and stores the value computed for index, so a new key
        /// frame keeps the value the curve already had there.
        /// </summary>
        private void RequestSetKey(int index)
        {
            base.SetPropertyAt(GetProperty(index), index);
        }
        #endregion

        #region キーフレーム複写時の処理
        /// <summary>
        /// Copy check: it accepts SingleProperty, warning that the fraction is dropped, and
        /// Int32Property. It also warns when the source's range is wider than def's, since
        /// TranslateProperty will clamp. Any other type returns false and the copy is refused.
        /// </summary>
        private bool CheckProperty(IEffectProperty property)
        {
            Int32Property value = null;
            if (property is SingleProperty)
            {
                MessageBox.Show("浮動小数点型のため、小数点以下の値は切り捨てられます", "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                value = (Int32Property)(SingleProperty)property;
            }
            else if (property is Int32Property)
            {
                value = (Int32Property)property;
            }

            if (value != null)
            {
                if (def.Max < value.Max || def.Min > value.Min)
                {
                    MessageBox.Show("最大値が規定の値より大きいか、最小値が小さいため、それ以上の値は既定値に合わせられます", "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

                return true;
            }
            return false;
        }
        /// <summary>
        /// Depends on CheckProperty having accepted the property first, because any type other than
        /// SingleProperty goes through a direct cast. The value is clamped and renamed, so 700
        /// copied from a property limited to 0..1000 arrives as 255 when def.Max is 255.
        /// </summary>
        private IEffectProperty TranslateProperty(IEffectProperty property)
        {
            Int32Property p = null;
            if (property is SingleProperty)
            {
                p = (Int32Property)(SingleProperty)property;
            }
            else
            {
                p = (Int32Property)property;
            }

            int prop = p.TypeSafeValue;
            if (prop > def.Max)
            {
                prop = (int)def.Max;
            }
            else if (prop < def.Min)
            {
                prop = (int)def.Min;
            }

            return new Int32Property(this.PropertyName, prop, def.Max, def.Min);

        }
        #endregion

        #region UI
        /// <summary>
        /// Only Enter commits, and text that does not parse leaves the box open for correction.
        /// Out-of-range input is clamped and the box is rewritten, so typing 250 with Max 100
        /// stores and shows 100.
        /// </summary>
        private void textBox1_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                int val;
                if (int.TryParse(this.textBox1.Text, out val))
                {
                    if (val >= def.Max)
                    {
                        val = def.Max;
                        this.textBox1.Text = ((int)def.Max).ToString();
                    }
                    else if (val <= def.Min)
                    {
                        val = def.Min;
                        this.textBox1.Text = ((int)def.Min).ToString();
                    }

                    this.SetProperty(new Int32Property(this.n, val, def.Max, def.Min));

                    this.label2.Text = this.textBox1.Text;
                    this.label2.Visible = true;
                    this.textBox1.Visible = false;
                }
            }
        }
        /// <summary>
        /// Offset that makes the dragged value clickPoint + mouse X, one unit per pixel.
        /// </summary>
        private int clickPoint;
        /// <summary>
        /// move is true between MouseDown and MouseUp; moved records whether any MouseMove came in
        /// between, which tells a drag from a click.
        /// </summary>
        private bool move = false;
        private bool moved = false;
        private void label1_Click(object sender, EventArgs e)
        {
            this.OnEnter(e);
        }

        private void label2_MouseClick(object sender, MouseEventArgs e)
        {
            if (moved)
            {
                return;
            }
            this.textBox1.Visible = true;
            this.label2.Visible = false;
        }

        private void label2_MouseDown(object sender, MouseEventArgs e)
        {
            this.OnEnter(EventArgs.Empty);
            this.move = true;
            this.moved = false;
            // Pressing at X 10 on a label that shows 50 gives clickPoint 40, and moving to X 25
            // then yields 65.
            this.clickPoint = int.Parse(this.label2.Text) - e.X;

            // Live preview runs until MouseUp, which always ends it.
            StartRealtimePreview();
        }
        private void label2_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.move)
            {
                int v = this.clickPoint + e.X;
                if (v > def.Max)
                {
                    v = (int)def.Max;
                }
                else if (v < def.Min)
                {
                    v = (int)def.Min;
                }

                this.label2.Text = v.ToString();
                this.moved = true;

                // Each move writes the property at once, so the preview follows the drag.
                this.SetProperty(new Int32Property(n, v, def.Max, def.Min));
            }
        }
        private void label2_MouseUp(object sender, MouseEventArgs e)
        {
            this.move = false;
            // After a drag the final value is written again and copied to the box; a press with no
            // movement opens the box for typing instead.
            if (this.moved)
            {
                this.SetProperty(new Int32Property(n, int.Parse(this.label2.Text), def.Max, def.Min));
                this.textBox1.Text = this.label2.Text;
            }
            else
            {
                this.label2_MouseClick(sender, e);
                this.textBox1.Focus();
            }

            EndRealtimePreview();
        }
        #endregion
    }
}
