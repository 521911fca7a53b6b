/*
 * Edit control for a single VertexColorProperty, made of a VertexEditControl and a
 * ColorEditControl. GetKeyFrames stores both children's keyframes in a KeyFrameContainer keyed by
 * the child names, and SetKeyFrames reads them back by the same keys. GetProperty combines both
 * children's values at a given index under this control's own name, and SetDefaultProperty splits
 * a VertexColorProperty back into the two children.
 */
using syreMex._3DUtils;
using syreMex.Plugin;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ExtendableEditControlTest
{
    public class VertexColorEditControl : ExtendableEditControl , IPropertyEditControl , IExtendEvent , IScalingTimeline , ISynchronizeKeyFrame
    {
        /// <summary>
        /// Child editor for the vertex position, keyed in keyframe containers by its PropertyName.
        /// </summary>
        VertexEditControl vertex;
        ColorEditControl color;


        string n = "";

        private System.ComponentModel.IContainer components;

        public VertexColorEditControl(string name)
        {
            InitializeComponent();

            PropertyName = name;

            // These fixed child names are the container keys used by GetKeyFrames and
            // SetKeyFrames.
            vertex = new VertexEditControl("頂点", "X座標", "Y座標", "Z座標");
            color = new ColorEditControl("頂点カラー");

            AddControl(vertex);
            AddControl(color);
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
                base.PropertyName = value;
            }
        }

        public KeyFrame[] GetKeyFrames()
        {
            // Each call builds a new container, so the keys only need to be unique within this
            // control.
            KeyFrameContainer mediaData = new KeyFrameContainer(n);

            mediaData.AddKeyFrames(vertex.PropertyName, vertex.GetKeyFrames());
            mediaData.AddKeyFrames(color.PropertyName, color.GetKeyFrames());

            KeyFrame MediaData = new KeyFrame();
            MediaData.Property = mediaData;
            return new KeyFrame[] { MediaData };
        }

        /// <summary>
        /// Both children are read at the same index, and the result carries this control's name.
        /// </summary>
        public IEffectProperty GetProperty(int index)
        {
            VertexProperty vertexProperty = (VertexProperty)vertex.GetProperty(index);
            ColorProperty colorProperty = (ColorProperty)color.GetProperty(index);

            return new VertexColorProperty(n, vertexProperty.TypeSafeValue, colorProperty.TypeSafeValue);
        }

        public void SetDefaultProperty(IEffectProperty property)
        {
            VertexColorProperty pro = (VertexColorProperty)property;
            // The incoming element name is ignored; the vertex child gets a VertexProperty bounded
            // by the double extremes, and the colour child gets only pro.Color.
            vertex.SetDefaultProperty(new VertexProperty(vertex.PropertyName, pro.Vertex, new Vertex(double.MaxValue, double.MaxValue, double.MaxValue), new Vertex(double.MinValue, double.MinValue, double.MinValue)));
            color.SetDefaultProperty(new ColorProperty(color.PropertyName, pro.Color));
        }

        /// <summary>
        /// Only frames[0] is used; a key missing from the container leaves that child unchanged.
        /// </summary>
        public void SetKeyFrames(KeyFrame[] frames)
        {
            if (frames.Length > 0)
            {
                KeyFrameContainer container = (KeyFrameContainer)frames[0].Property;
                if (container.ContainsKey(vertex.PropertyName))
                {
                    vertex.SetKeyFrames(container.GetKeyFrames(vertex.PropertyName));
                }
                if (container.ContainsKey(color.PropertyName))
                {
                    color.SetKeyFrames(container.GetKeyFrames(color.PropertyName));
                }
            }
        }

        #region Component Designer generated code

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
        #endregion
    }
}
