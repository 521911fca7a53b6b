/*
 * Edits one tone-curve point as a pair of float editors, "入力" and "出力", together with the base
 * control's enable flag, all bounded by the max and min given at construction. SetDefaultProperty
 * and GetProperty convert between a ColorCurveProperty and the two child editors. GetKeyFrames and
 * SetKeyFrames pack and unpack both editors' keyframes and the enable flag as a single fixed
 * keyframe at frame 0.
 */
using System;
using System.Windows.Forms;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;
using syreMex._3DUtils;
using syreMex.Plugin;

namespace syreMex.PresetEffects
{
    internal partial class ColorCurveEditControl : SelectableExtendEditControl, IPropertyEditControl, IExtendEvent, IScalingTimeline, ISynchronizeKeyFrame
    {
        /// <summary>
        /// Upper and lower bounds applied to both child editors each time SetDefaultProperty
        /// supplies new defaults.
        /// </summary>
        private float max, min;
        private SingleEditControl input, output;

        private ColorCurveProperty def;

        public ColorCurveEditControl(string name, float maxValue, float minValue)
        {
            InitializeComponent();
            PropertyName = name;

            max = maxValue;
            min = minValue;

            input = new SingleEditControl("入力");
            output = new SingleEditControl("出力");

            AddControl(input);
            AddControl(output);
        }

        /// <summary>
        /// Backing store for PropertyName. GetProperty labels its result with this value rather
        /// than reading the base property.
        /// </summary>
        private string n = "";

        public override string PropertyName
        {
            get
            {
                return n;
            }
            set
            {
                n = value;

                base.PropertyName = value;
            }
        }

        public IEffectProperty GetProperty(int index)
        {
            // Builds the point from both children's values at the same index. For example, input
            // 51 and output 80 become a point mapping 51 to 80, carrying the current
            // EnableProperty.
            return new ColorCurveProperty(n, ((SingleProperty)input.GetProperty(index)).TypeSafeValue, ((SingleProperty)output.GetProperty(index)).TypeSafeValue, EnableProperty);
        }

        public void SetDefaultProperty(IEffectProperty property)
        {
            def = (ColorCurveProperty)property;

            input.SetDefaultProperty(new SingleProperty("入力", def.Input, max, min));
            output.SetDefaultProperty(new SingleProperty("出力", def.Output, max, min));

            LoadStart();
            this.EnableProperty = def.Enable;
            LoadEnd();
        }

        /// <summary>
        /// Each child's keyframes are stored under that child's PropertyName, the same keys
        /// SetKeyFrames uses to look them up again.
        /// </summary>
        public KeyFrame[] GetKeyFrames()
        {
            SelectableMultiDataKeyFrame v = new SelectableMultiDataKeyFrame(this.EnableProperty);
            v.Add(input.PropertyName, input.GetKeyFrames());
            v.Add(output.PropertyName, output.GetKeyFrames());

            KeyFrame f = new KeyFrame();
            f.Frame = 0;
            f.Type = KeyFrameType.Fixed;
            f.Property = new KeyFramesProperty<SelectableMultiDataKeyFrame>(v);

            return new[] { f };
        }


        public void SetKeyFrames(KeyFrame[] frames)
        {
            // Only frames[0] is read. Its Property must be the
            // KeyFramesProperty<SelectableMultiDataKeyFrame> shape that GetKeyFrames produces,
            // otherwise the cast throws InvalidCastException.
            SelectableMultiDataKeyFrame p = ((KeyFramesProperty<SelectableMultiDataKeyFrame>)frames[0].Property).TypeSafeValue;
            input.SetKeyFrames(p.GetKeyFrame(input.PropertyName));
            output.SetKeyFrames(p.GetKeyFrame(output.PropertyName));

            LoadStart();
            this.EnableProperty = p.Enable;
            LoadEnd();
        }

    }
}
