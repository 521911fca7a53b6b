/*
 * Edit control for a VertexColorArrayProperty, built from a fixed set of VertexColorEditControl
 * children, one per vertex. The constructor creates 3 + exVertex children named "name 1", "name 2"
 * and so on. GetKeyFrames nests each child's keyframes in a KeyFrameContainer under the child's
 * name, and SetKeyFrames unpacks the container by those same names. GetProperty and
 * SetDefaultProperty map the array position by position onto the children.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using syreMex._3DUtils;
using syreMex.Plugin;
using syreMex.Plugin.Controls;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Property;
using syreMex.Plugin.Utils;

namespace ExtendableEditControlTest
{
    public class VertexColorArrayEditControl : ExtendableEditControl, IPropertyEditControl, IExtendEvent, IScalingTimeline, ISynchronizeKeyFrame
    {
        private System.ComponentModel.IContainer components;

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

        /// <summary>
        /// Length is fixed at construction and is always at least 3.
        /// </summary>
        VertexColorEditControl[] vertexs;

        /// <summary>
        /// Backing field for PropertyName, also passed to the base class in the setter.
        /// </summary>
        string n = "";

        public VertexColorArrayEditControl(string name, int exVertex)
        {
            InitializeComponent();

            PropertyName = name;

            // Example: name "頂点" with exVertex 1 gives four children named "頂点 1" through "頂点 4".
            vertexs = new VertexColorEditControl[3 + exVertex];
            for (int i = 0; i < vertexs.Length; i++)
            {
                vertexs[i] = new VertexColorEditControl(name + " " + (i + 1).ToString());
                AddControl(vertexs[i]);
            }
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

        /// <summary>
        /// All children are packed into one container, returned as a single KeyFrame, which
        /// SetKeyFrames expects to find in frames[0].
        /// </summary>
        public KeyFrame[] GetKeyFrames()
        {
            KeyFrameContainer mediaData = new KeyFrameContainer(n);

            for (int i = 0; i < vertexs.Length; i++)
            {
                mediaData.AddKeyFrames(vertexs[i].PropertyName, vertexs[i].GetKeyFrames());
            }

            KeyFrame MediaData = new KeyFrame();
            MediaData.Property = mediaData;
            return new KeyFrame[] { MediaData };
        }

        /// <summary>
        /// Each child is read at the same index, and the result keeps the child order.
        /// </summary>
        public IEffectProperty GetProperty(int index)
        {
            VertexColorProperty[] properties = new VertexColorProperty[vertexs.Length];
            for (int i = 0; i < vertexs.Length; i++)
            {
                properties[i] = (VertexColorProperty)vertexs[i].GetProperty(index);
            }

            return new VertexColorArrayProperty(n, properties);
        }

        public void SetDefaultProperty(IEffectProperty property)
        {
            VertexColorArrayProperty pro = (VertexColorArrayProperty)property;
            // Fewer than 3 entries throws; extra entries are ignored, and missing ones are filled
            // with white at the origin. Example: with 4 children, 5 entries use only the first 4,
            // while 3 entries leave the fourth child at (0,0,0) white.
            if (pro.Vertexs.Length >= 3)
            {
                int length = Math.Min(pro.Vertexs.Length, vertexs.Length);

                for (int i = 0; i < length; i++)
                {
                    vertexs[i].SetDefaultProperty(pro.Vertexs[i]);
                }
                // One instance is shared by every padded child; its empty name is not read by the
                // child.
                VertexColorProperty insertOrigin = new VertexColorProperty("", new Vertex(), Color.White);

                for (int i = length; i < vertexs.Length; i++)
                {
                    vertexs[i].SetDefaultProperty(insertOrigin);
                }
            }
            else
            {
                throw new ArgumentException("Property length less than 3", "property");
            }
        }

        /// <summary>
        /// Only frames[0] is read; an empty array changes nothing, and a child whose name is
        /// missing from the container keeps its current keyframes.
        /// </summary>
        public void SetKeyFrames(KeyFrame[] frames)
        {
            if (frames.Length > 0)
            {
                KeyFrameContainer container = (KeyFrameContainer)frames[0].Property;

                for (int i = 0; i < vertexs.Length; i++)
                {
                    if (container.ContainsKey(vertexs[i].PropertyName))
                    {
                        vertexs[i].SetKeyFrames(container.GetKeyFrames(vertexs[i].PropertyName));
                    }
                }
            }
        }
    }
}
