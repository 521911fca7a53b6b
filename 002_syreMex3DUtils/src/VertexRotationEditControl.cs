/*
 * Edits a 3D rotation by putting three per-axis DoubleRadianEditControl children (X, Y, Z) under
 * one extendable row. It reads each child at the same frame to build one VertexRotationProperty
 * that carries an angle and a rotate value per axis. For storage, all three children's keyframe
 * arrays are packed into a single wrapper keyframe, and SetKeyFrames unpacks them again.
 * SetDefaultProperty has to run before GetProperty so that every child has its default.
 */
using System;
using System.Windows.Forms;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;
using System.Drawing.Drawing2D;

namespace syreMex._3DUtils
{
    public partial class VertexRotationEditControl : ExtendableEditControl, IPropertyEditControl, IExtendEvent, IScalingTimeline, ISynchronizeKeyFrame
    {
        #region フィールド


        /// <summary>
        /// n backs PropertyName and names the combined property built by GetProperty. xn, yn and zn
        /// are the axis labels, used both to build the children and to name their default
        /// properties.
        /// </summary>
        private string n = "";
        private string xn = "";
        private string yn = "";
        private string zn = "";

        #endregion

        #region コンストラクタ
        

        public VertexRotationEditControl(string name, string xName, string yName, string zName)
        {
            InitializeComponent();

            PropertyName = name;

            xn = xName;
            yn = yName;
            zn = zName;
            // The axis names are stored first so each child is built with its own label.
            this.x = new DoubleRadianEditControl(xn);
            this.y = new DoubleRadianEditControl(yn);
            this.z = new DoubleRadianEditControl(zn);

            AddControl(x);
            AddControl(y);
            AddControl(z);
        }

        #endregion


        /// <summary>
        /// Keeps a local copy in n as well as passing the value to the base, because GetProperty
        /// names its result from n.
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
                
        public KeyFrame[] GetKeyFrames()
        {
            XYZKeyFrames keys = new XYZKeyFrames();
            keys.X = x.GetKeyFrames();
            keys.Y = y.GetKeyFrames();
            keys.Z = z.GetKeyFrames();

            KeyFramesProperty<XYZKeyFrames> framesProp = new KeyFramesProperty<XYZKeyFrames>(keys);


            // The wrapper frame's number and type carry nothing. The real per-axis timings and
            // interpolation types live inside the XYZKeyFrames it holds.
            KeyFrame frame = new KeyFrame();
            frame.Frame = 0;
            frame.Property = framesProp;
            frame.Type = KeyFrameType.Fixed;

            KeyFrame[] fs = { frame };

            return fs;

        }

        public syreMex.Plugin.Interface.IEffectProperty GetProperty(int index)
        {
            // The six zero arguments are all overwritten below from the three axis children.
            VertexRotationProperty buf = new VertexRotationProperty(n, 0, 0, 0, 0, 0, 0);

            DoubleRadianProperty prop = (DoubleRadianProperty)x.GetProperty(index);
            buf.XAngle = prop.Angle;
            buf.XRotate = prop.Rotate;

            prop = (DoubleRadianProperty)y.GetProperty(index);
            buf.YAngle = prop.Angle;
            buf.YRotate = prop.Rotate;

            prop = (DoubleRadianProperty)z.GetProperty(index);
            buf.ZAngle = prop.Angle;
            buf.ZRotate = prop.Rotate;
 
            return buf;

        }

        public void SetDefaultProperty(IEffectProperty property)
        {
            // The cast throws InvalidCastException for any other property type. Note that the
            // DoubleRadianProperty constructor takes Rotate before Angle.
            def = (VertexRotationProperty)property;
            x.SetDefaultProperty(new DoubleRadianProperty(xn, def.XRotate, def.XAngle));
            y.SetDefaultProperty(new DoubleRadianProperty(yn, def.YRotate, def.YAngle));
            z.SetDefaultProperty(new DoubleRadianProperty(zn, def.ZRotate, def.ZAngle));
        }

        VertexRotationProperty def;

        /// <summary>
        /// Expects the shape GetKeyFrames produces: the first element's Property is a
        /// KeyFramesProperty&lt;XYZKeyFrames&gt;. A null or empty array leaves the children
        /// unchanged, and elements after the first are ignored.
        /// </summary>
        public void SetKeyFrames(KeyFrame[] frames)
        {
            if (frames != null && frames.Length > 0)
            {
                XYZKeyFrames keyFrames = ((KeyFramesProperty<XYZKeyFrames>)frames[0].Property).TypeSafeValue;

                x.SetKeyFrames(keyFrames.X);
                y.SetKeyFrames(keyFrames.Y);
                z.SetKeyFrames(keyFrames.Z);
            }
        }
    }
}
