/*
 * Timeline row that edits a tone curve through four child point editors and presents them to the
 * host as one property. GetProperty gathers each child's ColorCurveProperty at a frame into one
 * PropertyListProperty, and SetDefaultProperty spreads such a list back to the children by
 * position. The key frames of all the children are packed into a single fixed key frame at frame 0
 * and unpacked again by child name.
 */
using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;

namespace syreMex.PresetEffects
{
    /// <summary>
    /// トーンカーブの点の一覧を編集します。点ごとに<see cref="ColorCurveEditControl"/>を並べます。
    /// </summary>
    public class ColorCurveListEditControl : _3DUtils.ExtendableEditControl, IPropertyEditControl, IExtendEvent, IScalingTimeline, ISynchronizeKeyFrame
    {
        private ColorCurveEditControl[] clist;

        public ColorCurveListEditControl(string name, float max, float min)
        {
            InitializeComponent();
            PropertyName = name;
            clist = new ColorCurveEditControl[4];
            for (int i = 0; i < clist.Length; i++)
            {
                // The child names, ポイント1 to ポイント4, are the keys that GetKeyFrames and SetKeyFrames
                // use to store and find each child's frames.
                clist[i] = new ColorCurveEditControl("ポイント" + (i + 1), max, min);
                AddControl(clist[i]);
            }
        }

        private string n = "";
        public override string PropertyName
        {
            get { return n; }
            // The name is kept in n for this row's own properties and is also passed to the base
            // class.
            set { n = value; base.PropertyName = value; }
        }

        public IEffectProperty GetProperty(int index)
        {
            ColorCurveProperty[] cprops = new ColorCurveProperty[clist.Length];
            for (int i = 0; i < clist.Length; i++)
            {
                cprops[i] = (ColorCurveProperty)clist[i].GetProperty(index);
            }
            return new PropertyListProperty<ColorCurveProperty>(n, cprops);
        }

        public void SetDefaultProperty(IEffectProperty property)
        {
            // Values are taken by position, so the list needs at least as many entries as there
            // are children. Each child keeps its own name rather than the one stored in the list.
            ColorCurveProperty[] cprops = ((PropertyListProperty<ColorCurveProperty>)property).ToArray();
            for (int i = 0; i < clist.Length; i++)
            {
                clist[i].SetDefaultProperty(new ColorCurveProperty(
                    clist[i].PropertyName, cprops[i].Input, cprops[i].Output, cprops[i].Enable));
            }
        }

        public KeyFrame[] GetKeyFrames()
        {
            MultiDataKeyFrame mdkf = new MultiDataKeyFrame();
            for (int i = 0; i < clist.Length; i++)
            {
                mdkf.Add(clist[i].PropertyName, clist[i].GetKeyFrames());
            }
            KeyFrame frame = new KeyFrame();
            frame.Frame = 0;
            frame.Type = KeyFrameType.Fixed;
            // The children's frames travel inside this one frame's property, keyed by child name.
            frame.Property = new _3DUtils.KeyFramesProperty<MultiDataKeyFrame>(mdkf);
            return new KeyFrame[] { frame };
        }

        public void SetKeyFrames(KeyFrame[] frames)
        {
            // Only the first frame is read, and its property must be the KeyFramesProperty that
            // GetKeyFrames builds.
            MultiDataKeyFrame mdkf = ((_3DUtils.KeyFramesProperty<MultiDataKeyFrame>)frames[0].Property).TypeSafeValue;
            // Stops at the smaller of the child count and the stored entry count; each child's
            // frames are looked up by its own name.
            for (int i = 0; i < System.Math.Min(clist.Length, mdkf.Count); i++)
            {
                clist[i].SetKeyFrames(mdkf.GetKeyFrame(clist[i].PropertyName));
            }
        }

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
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
    }
}
