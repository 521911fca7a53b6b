/*
 * Edits a list of nine color-remap entries by hosting nine ColorRemapEditControl children and
 * passing every property and keyframe call on to them. GetProperty gathers each child's value at a
 * frame index into one PropertyListProperty, and SetDefaultProperty hands such a list back to the
 * children by position. All children's keyframes are packed by child name into one
 * MultiDataKeyFrame carried by a single fixed keyframe, which SetKeyFrames unpacks.
 */
using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;

namespace syreMex.PresetEffects
{
    public class ColorRemapListEditControl : _3DUtils.ExtendableEditControl, IPropertyEditControl, IExtendEvent, IScalingTimeline, ISynchronizeKeyFrame
    {
        private ColorRemapEditControl[] clist;
    
        public ColorRemapListEditControl(string name)
        {
            InitializeComponent();
            PropertyName = name;
            // The count of nine sets how many entries GetProperty returns and how many
            // SetDefaultProperty reads from the list it is given.
            clist = new ColorRemapEditControl[9];
            for (int i = 0; i < clist.Length; i++)
            {
                // Child names are numbered from 1 and also serve as the keys in the
                // MultiDataKeyFrame, so they must stay unique.
                clist[i] = new ColorRemapEditControl("リマップカラー " + (i + 1));
                AddControl(clist[i]);
            }
        }

        private string n = "";
        public override string PropertyName
        {
            get { return n; }
            // The name is also kept in n because GetProperty labels the returned list with it.
            set { n = value; base.PropertyName = value; }
        }

        public IEffectProperty GetProperty(int index)
        {
            ColorRamapProperty[] cprops = new ColorRamapProperty[clist.Length];
            for (int i = 0; i < clist.Length; i++)
            {
                cprops[i] = (ColorRamapProperty)clist[i].GetProperty(index);
            }
            return new PropertyListProperty<ColorRamapProperty>(n, cprops);
        }

        public void SetDefaultProperty(IEffectProperty property)
        {
            ColorRamapProperty[] cprops = ((PropertyListProperty<ColorRamapProperty>)property).ToArray();
            for (int i = 0; i < clist.Length; i++)
            {
                // Each default is rebuilt under the child's own name, so names stored in the
                // incoming list are ignored and entries match only by position.
                clist[i].SetDefaultProperty(new ColorRamapProperty(
                    clist[i].PropertyName, cprops[i].Color, cprops[i].Alpha, cprops[i].Phase, cprops[i].Enable));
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
            // One fixed keyframe at frame 0 carries every child's keyframes, so the timeline
            // treats the whole list as a single key.
            frame.Type = KeyFrameType.Fixed;
            frame.Property = new _3DUtils.KeyFramesProperty<MultiDataKeyFrame>(mdkf);
            return new KeyFrame[] { frame };
        }

        public void SetKeyFrames(KeyFrame[] frames)
        {
            MultiDataKeyFrame mdkf = ((_3DUtils.KeyFramesProperty<MultiDataKeyFrame>)frames[0].Property).TypeSafeValue;
            // The loop runs only as many times as mdkf holds entries; with 5 entries, only the
            // first five children are restored, each looked up by its name.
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
