/*
 * Edits one colour-remap entry as three child editors (a colour, an opacity and a phase) plus the
 * enable state of the selectable base control. SetDefaultProperty unpacks a ColorRamapProperty
 * into the three children. GetProperty reads the children back at a given index and repacks them
 * with the current enable state. For keyframes, GetKeyFrames bundles the children's keyframe
 * arrays into one SelectableMultiDataKeyFrame keyed by each child's PropertyName and stores it in
 * a single key, and SetKeyFrames unpacks that same shape.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using syreMex.Plugin.Utils;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;

namespace syreMex.PresetEffects
{
    class ColorRemapEditControl:SelectableExtendEditControl, IPropertyEditControl, IExtendEvent, IScalingTimeline, ISynchronizeKeyFrame
    {
        private IContainer components = null;
        private ColorEditControl color;
        private SingleEditControl alpha;
        private SingleEditControl phase;
        /// <summary>
        /// Last ColorRamapProperty passed to SetDefaultProperty; the three children are seeded from
        /// it.
        /// </summary>
        private ColorRamapProperty def;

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

        /// <summary>
        /// Backing copy of PropertyName; GetProperty stamps this name on every ColorRamapProperty
        /// it builds.
        /// </summary>
        private string n = string.Empty;
        public ColorRemapEditControl(string name)
        {
            InitializeComponent();
            this.PropertyName = name;

            // Each label string is also that child's PropertyName, which GetKeyFrames and
            // SetKeyFrames use as the dictionary key. A label must therefore match between saving
            // and loading; if it changes, SetKeyFrames finds no entry and hands that child an
            // empty array.
            this.color = new ColorEditControl("色");
            this.alpha = new SingleEditControl("不透明度");
            this.phase = new SingleEditControl("位相");

            this.AddControl(color);
            this.AddControl(alpha);
            this.AddControl(phase);
        }

        public override string PropertyName
        {
            get
            {
                return n;
            }
            set
            {
                n = value;
                // Forwarded to the base as well, so the local copy and the base property hold the
                // same name.
                base.PropertyName = value;
            }
        }

        public IEffectProperty GetProperty(int index)
        {
            // Reads each child's value at index by casting its property to the concrete
            // ColorProperty or SingleProperty type; a child returning another property type throws
            // InvalidCastException here.
            return new ColorRamapProperty(n, ((ColorProperty)color.GetProperty(index)).TypeSafeValue, ((SingleProperty)alpha.GetProperty(index)).TypeSafeValue, ((SingleProperty)phase.GetProperty(index)).TypeSafeValue, this.EnableProperty);
        }

        public void SetDefaultProperty(IEffectProperty property)
        {
            def = (ColorRamapProperty)property;
            color.SetDefaultProperty(new ColorProperty("色", def.Color));
            // Opacity gets 100 and 0 as its limits, the range that ColorRamapProperty.Color later
            // scales by 2.55 to a byte alpha. Phase gets the full float range.
            alpha.SetDefaultProperty(new SingleProperty("不透明度", def.Alpha, 100, 0));
            phase.SetDefaultProperty(new SingleProperty("位相", def.Phase, float.MaxValue, float.MinValue));
            // The enable flag is assigned between LoadStart and LoadEnd, the same bracketing that
            // SetKeyFrames uses.
            this.LoadStart();
            this.EnableProperty = def.Enable;
            this.LoadEnd();
        }

        public KeyFrame[] GetKeyFrames()
        {
            SelectableMultiDataKeyFrame keyframes = new SelectableMultiDataKeyFrame(EnableProperty);
            keyframes.Add(color.PropertyName, color.GetKeyFrames());
            keyframes.Add(alpha.PropertyName, alpha.GetKeyFrames());
            keyframes.Add(phase.PropertyName, phase.GetKeyFrames());

            // The whole bundle rides in one Fixed keyframe at frame 0, so the host sees a single
            // key while each child keeps its own keyframes inside it.
            KeyFrame frame = new KeyFrame();
            frame.Frame = 0;
            frame.Type = KeyFrameType.Fixed;
            frame.Property = new syreMex._3DUtils.KeyFramesProperty<SelectableMultiDataKeyFrame>(keyframes);
            return new KeyFrame[] { frame };
        }

        public void SetKeyFrames(KeyFrame[] frames)
        {
            // Expects exactly the shape GetKeyFrames produces: frames[0] must hold a
            // KeyFramesProperty of SelectableMultiDataKeyFrame or the cast throws, and an empty
            // array throws IndexOutOfRangeException.
            syreMex._3DUtils.KeyFramesProperty<SelectableMultiDataKeyFrame> datas = (syreMex._3DUtils.KeyFramesProperty<SelectableMultiDataKeyFrame>)frames[0].Property;
            SelectableMultiDataKeyFrame keyframes = datas.TypeSafeValue;
            color.SetKeyFrames(keyframes.GetKeyFrame(this.color.PropertyName));
            alpha.SetKeyFrames(keyframes.GetKeyFrame(this.alpha.PropertyName));
            phase.SetKeyFrames(keyframes.GetKeyFrame(this.phase.PropertyName));
            this.LoadStart();
            this.EnableProperty = keyframes.Enable;
            this.LoadEnd();
        }
    }
}
