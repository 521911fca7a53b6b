/*
 * Edits a 3D position by putting three per-axis DoubleEditControl children (X, Y, Z) under one
 * extendable row, each with its own range. GetProperty reads every axis at the same frame and
 * combines the values with the default into a VertexProperty. All three keyframe arrays are packed
 * into a single wrapper keyframe for storage and unpacked by SetKeyFrames. SetDefaultProperty must
 * run before GetProperty, because both the children and the result depend on def.
 */
using System;
using System.Windows.Forms;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;
using syreMex.Plugin.Property;

namespace syreMex._3DUtils
{
    public partial class VertexEditControl : ExtendableEditControl, IPropertyEditControl, IExtendEvent, IScalingTimeline, ISynchronizeKeyFrame
    {
        #region コンストラクタ
        

        public VertexEditControl(string name, string xName, string yName, string zName)
        {
            InitializeComponent();

            PropertyName = name;

            // The axis names are stored before the children are built so each child gets its
            // label.
            xn = xName;
            yn = yName;
            zn = zName;
            this.x = new DoubleEditControl(xn);
            this.y = new DoubleEditControl(yn);
            this.z = new DoubleEditControl(zn);

            AddControl(x);
            AddControl(y);
            AddControl(z);
        }

        #endregion

        private string n = "";
        private string xn = "";
        private string yn = "";
        private string zn = "";

        /// <summary>
        /// n is kept locally as well as in the base.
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
        /// Only the XYZKeyFrames payload matters. The wrapper frame's number and type carry
        /// nothing.
        /// </summary>
        public KeyFrame[] GetKeyFrames()
        {
            XYZKeyFrames keys = new XYZKeyFrames();
            keys.X = x.GetKeyFrames();
            keys.Y = y.GetKeyFrames();
            keys.Z = z.GetKeyFrames();

            KeyFramesProperty<XYZKeyFrames> framesProp = new KeyFramesProperty<XYZKeyFrames>(keys);


            KeyFrame frame = new KeyFrame();
            frame.Frame = 0;
            frame.Property = framesProp;
            frame.Type = KeyFrameType.Fixed;

            KeyFrame[] fs = { frame };

            return fs;

        }

        public syreMex.Plugin.Interface.IEffectProperty GetProperty(int index)
        {
            // Vertex is filled field by field from the three axes, then combined with def into the
            // result.
            Vertex buf;
            buf.X = ((DoubleProperty)x.GetProperty(index)).TypeSafeValue;
            buf.Y = ((DoubleProperty)y.GetProperty(index)).TypeSafeValue;
            buf.Z = ((DoubleProperty)z.GetProperty(index)).TypeSafeValue;

            return new VertexProperty(def, buf);

        }

        public void SetDefaultProperty(IEffectProperty property)
        {
            def = (VertexProperty)property;
            // Each axis gets its own limits from the default vertex, so X, Y and Z are clamped
            // separately.
            x.SetDefaultProperty(new DoubleProperty(xn, def.X, def.XMax, def.XMin));
            y.SetDefaultProperty(new DoubleProperty(yn, def.Y, def.YMax, def.YMin));
            z.SetDefaultProperty(new DoubleProperty(zn, def.Z, def.ZMax, def.ZMin));
        }

        VertexProperty def;

        /// <summary>
        /// Takes the first element's XYZKeyFrames, as GetKeyFrames builds it. A null or empty array
        /// changes nothing.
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
