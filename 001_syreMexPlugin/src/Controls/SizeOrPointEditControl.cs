/*
 * Edits one timeline row whose value is either a Size or a Point, chosen once by the SoPEditType
 * passed to the constructor and checked again in every method. GetProperty works out the value at
 * any frame from the key frames held by the base class. CursorPoint and RequestSetKey read values
 * through GetProperty, while the drag and typing handlers write them through SetProperty. Every
 * path takes its limits from the default property, so SetDefaultProperty must run before any value
 * is read or written. Mouse-down on a value label starts a drag that ends on mouse-up, and a
 * release without movement swaps the labels for text boxes that commit on Enter.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;

namespace syreMex.Plugin.Controls
{
    public partial class SizeOrPointEditControl : PropertyEditSkeleton, IPropertyEditControl, IScalingTimeline, ISynchronizeKeyFrame
    {
        /// <summary>
        /// Property name, shown in label1 and passed to every property this row creates.
        /// </summary>
        string n = "";

        /// <summary>
        /// Drag offsets: the value shown at mouse-down minus the mouse position at that moment, so
        /// adding the current mouse position gives the new value.
        /// </summary>
        int clickPointX = 0;
        int clickPointY = 0;

        /// <summary>
        /// move1 and move2 mark whether the first value (width or X) and the second value (height
        /// or Y) follow the mouse. moved records whether any MouseMove changed a value since the
        /// last mouse-down.
        /// </summary>
        bool move1 = false;
        bool move2 = false;
        bool moved = false;

        /// <summary>
        /// When set, mouse-down on either value label drags both values together; toggled by
        /// double-clicking the name label.
        /// </summary>
        bool sync = false;

        /// <summary>
        /// Picks the Size or Point branch in every method; fixed at construction.
        /// </summary>
        SoPEditType type;

        /// <summary>
        /// Default value and limits for the row. Only the field matching type is ever assigned, and
        /// the other one stays null.
        /// </summary>
        SizeProperty sdef;
        PointProperty pdef;

        /// <summary>
        /// Hooks the base class up to this row: RequestSetKeyFrame points at RequestSetKey, and
        /// SetCopyMethod receives CheckProperty and TranslateProperty as the check and conversion
        /// callbacks. The three interpolation names are the labels for the linear, Catmull-Rom and
        /// spline branches of GetProperty.
        /// </summary>
        public SizeOrPointEditControl(string name, SoPEditType editType)
        {
            InitializeComponent();
            n = name;
            label1.Text = name;
            type = editType;
            RequestSetKeyFrame = new Action<int>(RequestSetKey);
            SetCopyMethod((x) => { return CheckProperty(x); }, (x) => { return TranslateProperty(x); });
            InterpolationMode = 3;
            InterpolationName1 = "リニア";
            InterpolationName2 = "CatmullRom";
            InterpolationName3 = "スプライン";
        }

        /// <summary>
        /// Setting this also colours the left panel, so the user can see that linked dragging is
        /// on.
        /// </summary>
        bool ValueSync { get { return sync; } set { sync = value; if (value) { splitContainer1.Panel1.BackColor = Color.Coral; } else { splitContainer1.Panel1.BackColor = SystemColors.Control; } } }

        public string PropertyName
        {
            get { return n; }
        }

        /// <summary>
        /// Lays the value controls out right-aligned against the splitter. With the designer widths
        /// (textBox1 33, label2 17, textBox2 33) and a value of 200: textBox1.Left =
        /// 200-33-17-33-11 = 106, label2 at 142, textBox2 at 162, ending at 195. label1 is then 101
        /// wide.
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
                textBox1.Left = value - textBox1.Width - label2.Width - textBox2.Width - 11;
                // Each label sits exactly on its text box, so only one of the pair is shown at a
                // time.
                label3.Left = textBox1.Left;
                label2.Left = textBox1.Left + textBox1.Width + 3;
                textBox2.Left = label2.Left + label2.Width + 3;
                label4.Left = textBox2.Left;
                label1.Width = textBox1.Left - 5;
            }
        }

        /// <summary>
        /// Moving the cursor shows the value at the new frame and puts both fields back into label
        /// mode, which drops any text being typed without committing it.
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
                Size s;
                Point p;
                if (type == SoPEditType.Size)
                {
                    s = ((SizeProperty)GetProperty(value)).TypeSafeValue;
                    textBox1.Text = label3.Text = s.Width.ToString();
                    textBox2.Text = label4.Text = s.Height.ToString();
                }
                else
                {
                    p = ((PointProperty)GetProperty(value)).TypeSafeValue;
                    textBox1.Text = label3.Text = p.X.ToString();
                    textBox2.Text = label4.Text = p.Y.ToString();
                }
                label3.Visible = true;
                textBox1.Visible = false;
                label4.Visible = true;
                textBox2.Visible = false;
            }
        }

        /// <summary>
        /// Returns the row's value at frame index. It starts from the key frame GetKeyFrame gives
        /// for index. An exact hit returns that key's value. Otherwise the key's Type picks linear,
        /// Catmull-Rom, spline or hold. With no key frame at all, it returns the default value.
        /// Every result carries the default limits, not the key's own limits.
        /// </summary>
        public IEffectProperty GetProperty(int index)
        {
            KeyFrame k = GetKeyFrame(index);
            if (k != null)
            {
                // Reaching the switch means index lies past the key frame's own frame, so a value
                // between keys has to be worked out.
                if (index != k.Frame)
                {
                    switch (k.Type)
                    {
                        // Linear branch: CalcParameter blends the values of k and the next key by
                        // where index falls between their frames. Without a next key, the value of
                        // k holds. This result is passed on as CalcParameter returns it, without
                        // the clamping the other modes apply.
                        case KeyFrameType.Changeable:
                            KeyFrame q = GetNextKeyFrame(k.Frame);
                            if (q != null)
                            {
                                if (type == SoPEditType.Point)
                                {
                                    return new PointProperty(n, PluginUtils.CalcParameter(k.Frame, ((PointProperty)k.Property).TypeSafeValue, q.Frame, ((PointProperty)q.Property).TypeSafeValue, index), pdef.XMax, pdef.XMin, pdef.YMax, pdef.YMin);
                                }
                                else
                                {
                                    return new SizeProperty(n, PluginUtils.CalcParameter(k.Frame, ((SizeProperty)k.Property).TypeSafeValue, q.Frame, ((SizeProperty)q.Property).TypeSafeValue, index), sdef.WidthMax, sdef.WidthMin, sdef.HeightMax, sdef.HeightMin);
                                }
                            }
                            if (type == SoPEditType.Point)
                            {
                                return new PointProperty(n, ((PointProperty)k.Property).TypeSafeValue, pdef.XMax, pdef.XMin, pdef.YMax, pdef.YMin);
                            }
                            else
                            {
                                return new SizeProperty(n, ((SizeProperty)k.Property).TypeSafeValue, sdef.WidthMax, sdef.WidthMin, sdef.HeightMax, sdef.HeightMin);
                            }
                        // Catmull-Rom needs four points. The key before k and the key after kt are
                        // used as outer control points. A missing neighbour is replaced by the
                        // endpoint itself, so the first and last segments still get four points.
                        // Catmull-Rom curves can overshoot their keys, so each component is then
                        // clamped to the default limits.
                        case KeyFrameType.InterpolationMode2:
                            KeyFrame kt = GetNextKeyFrame(k.Frame);
                            if (kt != null)
                            {
                                KeyFrame k2n = GetNextKeyFrame(kt.Frame);
                                KeyFrame k2p = GetPrevueKeyFrame(k.Frame);
                                if (k2n == null)
                                    k2n = kt;
                                if (k2p == null)
                                    k2p = k;
                                Point p;
                                if (type == SoPEditType.Point)
                                {
                                    p = PluginUtils.CatmullRom(((PointProperty)k2p.Property).TypeSafeValue, ((PointProperty)k.Property).TypeSafeValue, ((PointProperty)kt.Property).TypeSafeValue, ((PointProperty)k2n.Property).TypeSafeValue, k.Frame, kt.Frame, index);
                                    // Clamps one component at a time. An X below XMin becomes
                                    // XMin, and one above XMax becomes XMax.
                                    if (p.X < pdef.XMin) p.X = pdef.XMin;
                                    else if (p.X > pdef.XMax) p.X = pdef.XMax;
                                    if (p.Y < pdef.YMin) p.Y = pdef.YMin;
                                    else if (p.Y > pdef.YMax) p.Y = pdef.YMax;
                                    return new PointProperty(n, p, pdef.XMax, pdef.XMin, pdef.YMax, pdef.YMin);
                                }
                                else
                                {
                                    Size s = PluginUtils.CatmullRom(((SizeProperty)k2p.Property).TypeSafeValue, ((SizeProperty)k.Property).TypeSafeValue, ((SizeProperty)kt.Property).TypeSafeValue, ((SizeProperty)k2n.Property).TypeSafeValue, k.Frame, kt.Frame, index);
                                    if (s.Width < sdef.WidthMin) s.Width = sdef.WidthMin;
                                    else if (s.Width > sdef.WidthMax) s.Width = sdef.WidthMax;
                                    if (s.Height < sdef.HeightMin) s.Height = sdef.HeightMin;
                                    else if (s.Height > sdef.HeightMax) s.Height = sdef.HeightMax;
                                    return new SizeProperty(n, s, sdef.WidthMax, sdef.WidthMin, sdef.HeightMax, sdef.HeightMin);
                                }
                            }
                            // k is the last key frame, so its value holds for every later frame.
                            if (type == SoPEditType.Point)
                            {
                                return new PointProperty(n, ((PointProperty)k.Property).TypeSafeValue, pdef.XMax, pdef.XMin, pdef.YMax, pdef.YMin);
                            }
                            else
                            {
                                return new SizeProperty(n, ((SizeProperty)k.Property).TypeSafeValue, sdef.WidthMax, sdef.WidthMin, sdef.HeightMax, sdef.HeightMin);
                            }
                        // Spline mode fits one curve through every key frame of the row, not only
                        // the two around index. The keys' own interpolation types are not read
                        // here.
                        case KeyFrameType.InterpolationMode3:
                            {
                                KeyFrame[] ks = GetKeyFrames();
                                // The full spline is used only with three or more key frames. It
                                // receives ks.Length - 1 and parallel arrays of frame numbers and
                                // values. Its result is clamped like the Catmull-Rom one.
                                if (ks.Length > 2)
                                {
                                    if (type == SoPEditType.Point)
                                    {
                                        Point p = PluginUtils.Spline(ks.Length - 1, Array.ConvertAll(ks, x => x.Frame), Array.ConvertAll(ks, x => ((PointProperty)x.Property).TypeSafeValue), index);
                                        if (p.X < pdef.XMin) p.X = pdef.XMin;
                                        else if (p.X > pdef.XMax) p.X = pdef.XMax;
                                        if (p.Y < pdef.YMin) p.Y = pdef.YMin;
                                        else if (p.Y > pdef.YMax) p.Y = pdef.YMax;
                                        return new PointProperty(n, p, pdef.XMax, pdef.XMin, pdef.YMax, pdef.YMin);
                                    }
                                    else
                                    {
                                        Size s = PluginUtils.Spline(ks.Length - 1, Array.ConvertAll(ks, x => x.Frame), Array.ConvertAll(ks, x => ((SizeProperty)x.Property).TypeSafeValue), index);
                                        if (s.Width < sdef.WidthMin) s.Width = sdef.WidthMin;
                                        else if (s.Width > sdef.WidthMax) s.Width = sdef.WidthMax;
                                        if (s.Height < sdef.HeightMin) s.Height = sdef.HeightMin;
                                        else if (s.Height > sdef.HeightMax) s.Height = sdef.HeightMax;
                                        return new SizeProperty(n, s, sdef.WidthMax, sdef.WidthMin, sdef.HeightMax, sdef.HeightMin);
                                    }
                                }
                                else if (ks.Length > 1)
                                {
                                    // With exactly two key frames this falls back to the same
                                    // Catmull-Rom path as mode 2. The missing outer points are
                                    // replaced by the two keys themselves.
                                    KeyFrame kn = GetNextKeyFrame(k.Frame);
                                    if (kn != null)
                                    {
                                        KeyFrame k2n = GetNextKeyFrame(kn.Frame);
                                        KeyFrame k2p = GetPrevueKeyFrame(k.Frame);
                                        if (k2n == null)
                                            k2n = kn;
                                        if (k2p == null)
                                            k2p = k;
                                        Point p;
                                        if (type == SoPEditType.Point)
                                        {
                                            p = PluginUtils.CatmullRom(((PointProperty)k2p.Property).TypeSafeValue, ((PointProperty)k.Property).TypeSafeValue, ((PointProperty)kn.Property).TypeSafeValue, ((PointProperty)k2n.Property).TypeSafeValue, k.Frame, kn.Frame, index);
                                            if (p.X < pdef.XMin) p.X = pdef.XMin;
                                            else if (p.X > pdef.XMax) p.X = pdef.XMax;
                                            if (p.Y < pdef.YMin) p.Y = pdef.YMin;
                                            else if (p.Y > pdef.YMax) p.Y = pdef.YMax;
                                            return new PointProperty(n, p, pdef.XMax, pdef.XMin, pdef.YMax, pdef.YMin);
                                        }
                                        else
                                        {
                                            Size s = PluginUtils.CatmullRom(((SizeProperty)k2p.Property).TypeSafeValue, ((SizeProperty)k.Property).TypeSafeValue, ((SizeProperty)kn.Property).TypeSafeValue, ((SizeProperty)k2n.Property).TypeSafeValue, k.Frame, kn.Frame, index);
                                            if (s.Width < sdef.WidthMin) s.Width = sdef.WidthMin;
                                            else if (s.Width > sdef.WidthMax) s.Width = sdef.WidthMax;
                                            if (s.Height < sdef.HeightMin) s.Height = sdef.HeightMin;
                                            else if (s.Height > sdef.HeightMax) s.Height = sdef.HeightMax;
                                            return new SizeProperty(n, s, sdef.WidthMax, sdef.WidthMin, sdef.HeightMax, sdef.HeightMin);
                                        }
                                    }
                                    else
                                    {
                                        // k is the later of the two keys, so its value holds.
                                        if (type == SoPEditType.Point)
                                        {
                                            return new PointProperty(n, ((PointProperty)k.Property).TypeSafeValue, pdef.XMax, pdef.XMin, pdef.YMax, pdef.YMin);
                                        }
                                        else
                                        {
                                            return new SizeProperty(n, ((SizeProperty)k.Property).TypeSafeValue, sdef.WidthMax, sdef.WidthMin, sdef.HeightMax, sdef.HeightMin);
                                        }
                                    }
                                }
                                else
                                {
                                    // A single key frame holds its value on every frame after it.
                                    if (type == SoPEditType.Point)
                                    {
                                        return new PointProperty(n, ((PointProperty)k.Property).TypeSafeValue, pdef.XMax, pdef.XMin, pdef.YMax, pdef.YMin);
                                    }
                                    else
                                    {
                                        return new SizeProperty(n, ((SizeProperty)k.Property).TypeSafeValue, sdef.WidthMax, sdef.WidthMin, sdef.HeightMax, sdef.HeightMin);
                                    }
                                }
                            }
                        // Any other key type holds the key's value until the next key (step
                        // behaviour).
                        default:
                            if (type == SoPEditType.Point)
                            {
                                return new PointProperty(n, ((PointProperty)k.Property).TypeSafeValue, pdef.XMax, pdef.XMin, pdef.YMax, pdef.YMin);
                            }
                            else
                            {
                                return new SizeProperty(n, ((SizeProperty)k.Property).TypeSafeValue, sdef.WidthMax, sdef.WidthMin, sdef.HeightMax, sdef.HeightMin);
                            }
                    }
                }
                else
                {
                    if (type == SoPEditType.Point)
                    {
                        return new PointProperty(n, ((PointProperty)k.Property).TypeSafeValue, pdef.XMax, pdef.XMin, pdef.YMax, pdef.YMin);
                    }
                    else
                    {
                        return new SizeProperty(n, ((SizeProperty)k.Property).TypeSafeValue, sdef.WidthMax, sdef.WidthMin, sdef.HeightMax, sdef.HeightMin);
                    }
                }
            }
            // Reached only when GetKeyFrame returned null for this frame; the default value is
            // used.
            if (type == SoPEditType.Point)
            {
                return new PointProperty(n, pdef.TypeSafeValue, pdef.XMax, pdef.XMin, pdef.YMax, pdef.YMin);
            }
            else
            {
                return new SizeProperty(n, sdef.TypeSafeValue, sdef.WidthMax, sdef.WidthMin, sdef.HeightMax, sdef.HeightMin);
            }

        }

        /// <summary>
        /// Stores the default that supplies the row's limits and fallback value. Float-typed
        /// defaults go through their explicit conversion to the integer type. Any other property
        /// type makes the cast throw.
        /// </summary>
        public void SetDefaultProperty(IEffectProperty property)
        {
            if (type == SoPEditType.Point)
            {
                if (property is PointFProperty)
                    pdef = (PointProperty)(PointFProperty)property;
                else
                    pdef = (PointProperty)property;
            }
            else
            {
                if (property is SizeFProperty)
                    sdef = (SizeProperty)(SizeFProperty)property;
                else
                    sdef = (SizeProperty)property;
            }
        }

        /// <summary>
        /// Converts float-typed key properties to the integer types before the base class stores
        /// them. The conversion overwrites entries in the caller's array.
        /// </summary>
        public override void SetKeyFrames(KeyFrame[] frames)
        {
            for (int i = 0; i < frames.Length; i++)
            {
                if (frames[i].Property is PointFProperty)
                    frames[i].Property = (PointProperty)(PointFProperty)frames[i].Property;
                else if (frames[i].Property is SizeFProperty)
                    frames[i].Property = (SizeProperty)(SizeFProperty)frames[i].Property;
            }
            base.SetKeyFrames(frames);
        }

        /// <summary>
        /// Stores the value currently shown at index, interpolated if needed, as a key frame there,
        /// so adding a key does not change the curve at that frame.
        /// </summary>
        void RequestSetKey(int index)
        {
            base.SetPropertyAt(GetProperty(index), index);
        }

        /// <summary>
        /// Decides whether a copied property can be taken by this row. It accepts the integer or
        /// float property of the matching kind and returns false, silently, for anything else. A
        /// float source first shows a warning box. If the source's limits are wider than the
        /// defaults, a second warning box is shown, but the property is still accepted, because
        /// TranslateProperty clamps later.
        /// </summary>
        bool CheckProperty(IEffectProperty property)
        {
            if (type == SoPEditType.Point)
            {
                PointProperty p = null;
                if (property is PointFProperty)
                {
                    System.Windows.Forms.MessageBox.Show("浮動小数点型のため、小数点以下の値は切り捨てられます", "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    p = (PointProperty)(PointFProperty)property;
                }
                else if (property is PointProperty)
                {
                    p = (PointProperty)property;
                }
                if (p != null)
                {
                    // Compares the limits themselves, not the current value. For example, a source
                    // with XMax 5000 against a default XMax of 1920 triggers the warning.
                    if (pdef.XMax < p.XMax || pdef.XMin > p.XMin || pdef.YMax < p.YMax || pdef.YMin > p.YMin)
                    {
                        System.Windows.Forms.MessageBox.Show("最大値が規定の値より大きいか、最小値が小さいため、それ以上の値は既定値に合わせられます", "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    return true;
                }
                return false;
            }
            else
            {
                SizeProperty s = null;
                if (property is SizeFProperty)
                {
                    System.Windows.Forms.MessageBox.Show("浮動小数点型のため、小数点以下の値は切り捨てられます", "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    s = (SizeProperty)(SizeFProperty)property;
                }
                else if (property is SizeProperty)
                {
                    s = (SizeProperty)property;
                }
                if (s != null)
                {
                    if (sdef.WidthMax < s.WidthMax || sdef.WidthMin > s.WidthMin || sdef.HeightMax < s.HeightMax || sdef.HeightMin > s.HeightMin)
                    {
                        System.Windows.Forms.MessageBox.Show("最大値が規定の値より大きいか、最小値が小さいため、それ以上の値は既定値に合わせられます", "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Converts an accepted property into this row's type, clamped to the default limits. The
        /// casts assume CheckProperty returned true, since any other type throws here. The result
        /// always carries the default limits, not the source's.
        /// </summary>
        IEffectProperty TranslateProperty(IEffectProperty property)
        {
            int x = 0;
            int y = 0;
            if (type == SoPEditType.Point)
            {
                PointProperty p = null;
                if (property is PointFProperty)
                {
                    p = (PointProperty)(PointFProperty)property;
                }
                else
                {
                    p = (PointProperty)property;
                }
                x = p.X;
                y = p.Y;
                // Example: X = 3000 with XMax 1920 becomes 1920, and Y = -50 with YMin 0 becomes
                // 0.
                if (x > pdef.XMax)
                    x = pdef.XMax;
                else if (x < pdef.XMin)
                    x = pdef.XMin;
                if (y > pdef.YMax)
                    y = pdef.YMax;
                else if (y < pdef.YMin)
                    y = pdef.YMin;
                return new PointProperty(PropertyName, new Point(x, y), pdef.XMax, pdef.XMin, pdef.YMax, pdef.YMin);
            }
            else
            {
                SizeProperty s = null;
                if (property is SizeFProperty)
                {
                    s = (SizeProperty)(SizeFProperty)property;
                }
                else
                {
                    s = (SizeProperty)property;
                }
                x = s.Width;
                y = s.Height;
                if (x > sdef.WidthMax)
                    x = sdef.WidthMax;
                else if (x < sdef.WidthMin)
                    x = sdef.WidthMin;
                if (y > sdef.HeightMax)
                    y = sdef.HeightMax;
                else if (y < sdef.HeightMin)
                    y = sdef.HeightMin;
                return new SizeProperty(n, new Size(x, y), sdef.WidthMax, sdef.WidthMin, sdef.HeightMax, sdef.HeightMin);
            }
        }

        /// <summary>
        /// Shared by both text boxes, so Enter in either one commits both values. If either text
        /// fails to parse as an int, nothing happens and the boxes stay open.
        /// </summary>
        private void _KeyUp(object sender, KeyEventArgs e)
        {
            int pointx;
            int pointy;
            if (e.KeyCode == Keys.Return && int.TryParse(textBox1.Text, out pointx) && int.TryParse(textBox2.Text, out pointy))
            {
                if (type == SoPEditType.Point)
                {
                    // Out-of-range input is clamped and written back into the box, so the labels
                    // copied below show the value that was stored.
                    if (pointx > pdef.XMax)
                    {
                        pointx = pdef.XMax;
                        textBox1.Text = pointx.ToString();
                    }
                    else if (pointx < pdef.XMin)
                    {
                        pointx = pdef.XMin;
                        textBox1.Text = pointx.ToString();
                    }
                    if (pointy > pdef.YMax)
                    {
                        pointy = pdef.YMax;
                        textBox2.Text = pointy.ToString();
                    }
                    else if (pointy < pdef.YMin)
                    {
                        pointy = pdef.YMin;
                        textBox2.Text = pointy.ToString();
                    }
                    SetProperty(new PointProperty(n, new Point(pointx, pointy), pdef.XMax, pdef.XMin, pdef.YMax, pdef.YMin));
                }
                else
                {
                    if (pointx > sdef.WidthMax)
                    {
                        pointx = sdef.WidthMax;
                        textBox1.Text = pointx.ToString();
                    }
                    else if (pointx < sdef.WidthMin)
                    {
                        pointx = sdef.WidthMin;
                        textBox1.Text = pointx.ToString();
                    }
                    if (pointy > sdef.HeightMax)
                    {
                        pointy = sdef.HeightMax;
                        textBox2.Text = pointy.ToString();
                    }
                    else if (pointy < sdef.HeightMin)
                    {
                        pointy = sdef.HeightMin;
                        textBox2.Text = pointy.ToString();
                    }
                    SetProperty(new SizeProperty(n, new Size(pointx, pointy), sdef.WidthMax, sdef.WidthMin, sdef.HeightMax, sdef.HeightMin));
                }
                // Back to label mode once the value is stored.
                label3.Text = textBox1.Text;
                label4.Text = textBox2.Text;
                label3.Visible = true;
                textBox1.Visible = false;
                label4.Visible = true;
                textBox2.Visible = false;
            }
        }

        /// <summary>
        /// Clicking the name or the separator raises this control's Enter event, as if focus had
        /// entered it.
        /// </summary>
        private void label_Click(object sender, EventArgs e)
        {
            this.OnEnter(e);
        }

        /// <summary>
        /// Double-clicking the name toggles linked dragging.
        /// </summary>
        private void label1_DoubleClick(object sender, EventArgs e)
        {
            ValueSync = !sync;
        }

        /// <summary>
        /// Separator drag moves both values at once: horizontal movement drives the first value and
        /// vertical movement the second, whatever the sync setting. The labels always hold integers
        /// written by this code, so int.Parse is given valid text.
        /// </summary>
        private void label2_MouseDown(object sender, MouseEventArgs e)
        {
            this.OnEnter(EventArgs.Empty);
            move1 = true;
            move2 = true;
            moved = false;
            clickPointX = int.Parse(label3.Text) - e.X;
            clickPointY = int.Parse(label4.Text) - e.Y;
            // Realtime preview stays on until the matching mouse-up calls EndRealtimePreview.
            StartRealtimePreview();
        }

        private void label2_MouseMove(object sender, MouseEventArgs e)
        {
            // Both flags are set only by a separator mouse-down, so this handler stays idle during
            // single-value drags.
            if (move1 & move2)
            {
                // Example: mouse-down at e.X = 10 on a shown 100 gives clickPointX = 90; moving to
                // e.X = 25 gives p1 = 115 before clamping.
                int p1 = clickPointX + e.X;
                int p2 = clickPointY + e.Y;
                if (type == SoPEditType.Size)
                {
                    if (p1 > sdef.WidthMax)
                    {
                        p1 = sdef.WidthMax;
                    }
                    else if (p1 < sdef.WidthMin)
                    {
                        p1 = sdef.WidthMin;
                    }
                    if (p2 > sdef.HeightMax)
                    {
                        p2 = sdef.HeightMax;
                    }
                    else if (p2 < sdef.HeightMin)
                    {
                        p2 = sdef.HeightMin;
                    }
                    SetProperty(new SizeProperty(n, new Size(p1, p2), sdef.WidthMax, sdef.WidthMin, sdef.HeightMax, sdef.HeightMin));
                }
                else
                {
                    if (p1 > pdef.XMax)
                    {
                        p1 = pdef.XMax;
                    }
                    else if (p1 < pdef.XMin)
                    {
                        p1 = pdef.XMin;
                    }
                    if (p2 > pdef.YMax)
                    {
                        p2 = pdef.YMax;
                    }
                    else if (p2 < pdef.YMin)
                    {
                        p2 = pdef.YMin;
                    }
                    SetProperty(new PointProperty(n, new Point(p1, p2), pdef.XMax, pdef.XMin, pdef.YMax, pdef.YMin));
                }
                label3.Text = p1.ToString();
                label4.Text = p2.ToString();
                moved = true;
            }
        }

        /// <summary>
        /// Clears the drag flags before committing, so late MouseMove events cannot change the
        /// value. A drag that moved is stored once more from the final, already clamped label
        /// values, and the text boxes are synced to them.
        /// </summary>
        private void label2_MouseUp(object sender, MouseEventArgs e)
        {
            move1 = false;
            move2 = false;
            if (moved)
            {
                if (type == SoPEditType.Size)
                {
                    SetProperty(new SizeProperty(n, new Size(int.Parse(label3.Text), int.Parse(label4.Text)), sdef.WidthMax, sdef.WidthMin, sdef.HeightMax, sdef.HeightMin));
                }
                else
                {
                    SetProperty(new PointProperty(n, new Point(int.Parse(label3.Text), int.Parse(label4.Text)), pdef.XMax, pdef.XMin, pdef.YMax, pdef.YMin));
                }
                textBox1.Text = label3.Text;
                textBox2.Text = label4.Text;
            }
            EndRealtimePreview();
        }

        /// <summary>
        /// Dragging the first value label. With sync on, the second value is armed too and follows
        /// the same horizontal mouse offset, so both values change by the same amount.
        /// </summary>
        private void label3_MouseDown(object sender, MouseEventArgs e)
        {
            this.OnEnter(EventArgs.Empty);
            move1 = true;
            moved = false;
            clickPointX = int.Parse(label3.Text) - e.X;
            if (sync)
            {
                move2 = true;
                // Uses e.X on purpose: every value-label drag is horizontal, matching the SizeWE
                // cursor.
                clickPointY = int.Parse(label4.Text) - e.X;
            }
            StartRealtimePreview();
        }

        /// <summary>
        /// Mirror of label3_MouseDown for the second value; with sync on, the first value is armed
        /// as well.
        /// </summary>
        private void label4_MouseDown(object sender, MouseEventArgs e)
        {
            this.OnEnter(EventArgs.Empty);
            move2 = true;
            moved = false;
            clickPointY = int.Parse(label4.Text) - e.X;
            if (sync)
            {
                move1 = true;
                clickPointX = int.Parse(label3.Text) - e.X;
            }
            StartRealtimePreview();
        }

        /// <summary>
        /// Shared by both value labels. Each armed value is updated from horizontal movement only.
        /// With both armed, label3 is rewritten before the second block parses it, so the second
        /// SetProperty carries the new first value along with the new second value.
        /// </summary>
        private void label_MouseMove(object sender, MouseEventArgs e)
        {
            if (move1)
            {
                int p1 = clickPointX + e.X;
                if (type == SoPEditType.Size)
                {
                    if (p1 > sdef.WidthMax)
                    {
                        p1 = sdef.WidthMax;
                    }
                    else if (p1 < sdef.WidthMin)
                    {
                        p1 = sdef.WidthMin;
                    }
                    // The second component comes from label4's current text, so the part not being
                    // dragged keeps its shown value.
                    SetProperty(new SizeProperty(n, new Size(p1, int.Parse(label4.Text)), sdef.WidthMax, sdef.WidthMin, sdef.HeightMax, sdef.HeightMin));
                }
                else
                {
                    if (p1 > pdef.XMax)
                    {
                        p1 = pdef.XMax;
                    }
                    else if (p1 < pdef.XMin)
                    {
                        p1 = pdef.XMin;
                    }
                    SetProperty(new PointProperty(n, new Point(p1, int.Parse(label4.Text)), pdef.XMax, pdef.XMin, pdef.YMax, pdef.YMin));
                }
                label3.Text = p1.ToString();
                moved = true;
            }
            if (move2)
            {
                int p2 = clickPointY + e.X;
                if (type == SoPEditType.Size)
                {
                    if (p2 > sdef.HeightMax)
                    {
                        p2 = sdef.HeightMax;
                    }
                    else if (p2 < sdef.HeightMin)
                    {
                        p2 = sdef.HeightMin;
                    }
                    SetProperty(new SizeProperty(n, new Size(int.Parse(label3.Text), p2), sdef.WidthMax, sdef.WidthMin, sdef.HeightMax, sdef.HeightMin));
                }
                else
                {
                    if (p2 > pdef.YMax)
                    {
                        p2 = pdef.YMax;
                    }
                    else if (p2 < pdef.YMin)
                    {
                        p2 = pdef.YMin;
                    }
                    SetProperty(new PointProperty(n, new Point(int.Parse(label3.Text), p2), pdef.XMax, pdef.XMin, pdef.YMax, pdef.YMin));
                }
                label4.Text = p2.ToString();
                moved = true;
            }
        }

        /// <summary>
        /// Commits a real drag as label2_MouseUp does. A press and release without movement is
        /// treated as a click instead: both values open for typing and the first box gets focus.
        /// </summary>
        private void label_MouseUp(object sender, MouseEventArgs e)
        {
            move1 = false;
            move2 = false;
            if (moved)
            {
                if (type == SoPEditType.Size)
                {
                    SetProperty(new SizeProperty(n, new Size(int.Parse(label3.Text), int.Parse(label4.Text)), sdef.WidthMax, sdef.WidthMin, sdef.HeightMax, sdef.HeightMin));
                }
                else
                {
                    SetProperty(new PointProperty(n, new Point(int.Parse(label3.Text), int.Parse(label4.Text)), pdef.XMax, pdef.XMin, pdef.YMax, pdef.YMin));
                }
                textBox1.Text = label3.Text;
                textBox2.Text = label4.Text;
            }
            else
            {
                _MouseClick(sender, e);
                textBox1.Focus();
            }
            EndRealtimePreview();
        }

        /// <summary>
        /// Copies the shown values into the text boxes and swaps both fields to edit mode. The edit
        /// is committed by _KeyUp or dropped by the next CursorPoint change.
        /// </summary>
        private void _MouseClick(object sender, MouseEventArgs e)
        {
            if (moved)
            {
                return;
            }
            textBox1.Text = label3.Text;
            textBox2.Text = label4.Text;
            textBox1.Visible = true;
            label3.Visible = false;
            textBox2.Visible = true;
            label4.Visible = false;
        }
    }
}
