/*
 * Edits a camera setting as a group of two numeric sub-editors, one for the vertical field of view
 * and one for the aspect ratio. At any frame the value is rebuilt from both sub-editors. Their
 * keyframes are stored as a single constant keyframe at frame 0 that wraps both lists.
 * SetDefaultProperty must run before GetProperty, because GetProperty takes its name from the
 * stored default.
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
    public class CameraOptionEditControl : ExtendableEditControl, IPropertyEditControl, IExtendEvent, IScalingTimeline ,ISynchronizeKeyFrame
    {
        private string n;
        private CameraOptionProperty def;


        /// <summary>
        /// The base constructor has already built the header and panel; the sub-editors are then
        /// added in this order, which is also the order they are stacked in.
        /// </summary>
        public CameraOptionEditControl(string name)
    : base()
        {
            InitializeComponent();

            this.PropertyName = name;
            fov = new DoubleEditControl("縦視野角");
            aspect = new DoubleEditControl("アスペクト比");
            this.AddControl(fov);
            this.AddControl(aspect);
        }

        #region IPropertyEditControl メンバ
        /// <summary>
        /// Keeps its own copy of the name and also passes it to the base header label.
        /// </summary>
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

        /// <summary>
        /// Casts each sub-editor's value at index to DoubleProperty and combines the two numbers
        /// with the default's name.
        /// </summary>
        public IEffectProperty GetProperty(int index)
        {
            return new CameraOptionProperty(def.PropertyName, ((DoubleProperty)fov.GetProperty(index)).TypeSafeValue, ((DoubleProperty)aspect.GetProperty(index)).TypeSafeValue);
        }

        public void SetDefaultProperty(IEffectProperty property)
        {
            def = (CameraOptionProperty)property;
            // The field of view is given 180 and 0 along with its default value; the aspect ratio
            // gets double.MaxValue and 0.
            fov.SetDefaultProperty(new DoubleProperty("縦視野角", def.TypeSafeValue.Fov, 180, 0));
            aspect.SetDefaultProperty(new DoubleProperty("アスペクト比", def.TypeSafeValue.Aspect, double.MaxValue, 0));
        }

        /// <summary>
        /// Both keyframe lists are wrapped in one constant keyframe at frame 0, so to the caller
        /// the whole camera setting looks like one key.
        /// </summary>
        public KeyFrame[] GetKeyFrames()
        {
            CameraKeyFrame keyFrame = new CameraKeyFrame();
            keyFrame.Fov = fov.GetKeyFrames();
            keyFrame.Aspect = aspect.GetKeyFrames();
            KeyFrame k = new KeyFrame();
            k.Frame = 0;
            k.Property = new KeyFramesProperty<CameraKeyFrame>(keyFrame);
            k.Type = KeyFrameType.Fixed;
            return new KeyFrame[] { k };
        }


        /// <summary>
        /// Expects the shape GetKeyFrames produces: the first element must hold a
        /// KeyFramesProperty&lt;CameraKeyFrame&gt;, or the cast throws.
        /// </summary>
        public void SetKeyFrames(KeyFrame[] frames)
        {
            KeyFramesProperty<CameraKeyFrame> keys = (KeyFramesProperty<CameraKeyFrame>)frames[0].Property;
            fov.SetKeyFrames(keys.TypeSafeValue.Fov);
            aspect.SetKeyFrames(keys.TypeSafeValue.Aspect);
        }
        #endregion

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
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
        private DoubleEditControl fov;
        private DoubleEditControl aspect;

        #endregion
    }
}
