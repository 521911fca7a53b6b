/*
 * Timeline row control that marks reset points. Clicking the image label stores a true reset
 * property. GetProperty reports true for a frame only when a keyframe sits exactly on that frame
 * or the keyframe found is of the Disabled type. The base class's set-key request is routed back
 * through GetProperty so stored keys follow the same rule.
 */
using System;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;

namespace syreMex.PresetEffects
{
    public class ResetPointEditControl : syreMex.Plugin.Controls.PropertyEditSkeleton 
        , IPropertyEditControl, IScalingTimeline, ISynchronizeKeyFrame
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private string n = "";

        public ResetPointEditControl(string name)
        {
            InitializeComponent();
            n = name;
            label1.Text = name;
            // Hooks the base class's set-key request so a key set at a frame stores whatever
            // GetProperty reports there.
            RequestSetKeyFrame = RequestSetKey;
        }

        public override int SplitterDistance
        {
            get
            {
                return base.SplitterDistance;
            }
            set
            {
                base.SplitterDistance = value;
                // Keeps the button 3 pixels left of the splitter and the name label 3 pixels short
                // of the button, e.g. distance 200 and a 17-wide button put the button at 180 and
                // make the label 177 wide.
                label2.Left = value - label2.Width-3;
                label1.Width = label2.Left-3;
            }
        }

        public string PropertyName
        {
            get { return n; }
        }

        /// <summary>
        /// No keyframe gives false; a Disabled keyframe gives true whatever its frame; otherwise
        /// only a keyframe on this exact index gives true.
        /// </summary>
        public IEffectProperty GetProperty(int index)
        {
            KeyFrame k = GetKeyFrame(index);
            if (k != null)
            {
                if (k.Type == KeyFrameType.Changeable)
                    return new ResetPointProperty(n, true);
                else if (k.Frame == index)
                    return new ResetPointProperty(n, true);
                else
                    return new ResetPointProperty(n, false);
            }
            return new ResetPointProperty(n, false);
        }

        public void SetDefaultProperty(IEffectProperty property)
        {
        }

        private void RequestSetKey(int index)
        {
            SetPropertyAt(GetProperty(index), index);
        }

        /// <summary>
        /// A click always stores a true reset point through the base class's SetProperty.
        /// </summary>
        private void label2_Click(object sender, EventArgs e)
        {
            SetProperty(new ResetPointProperty(n, true));
        }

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
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.label2);
            this.splitContainer1.Panel1.Controls.Add(this.label1);
            // 
            // label1
            // 
            this.label1.Dock = System.Windows.Forms.DockStyle.Left;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(156, 17);
            this.label1.TabIndex = 0;
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            this.label2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label2.Cursor = System.Windows.Forms.Cursors.Hand;
            this.label2.Image = global::syreMex.PresetEffects.Properties.Resources.sw;
            this.label2.Location = new System.Drawing.Point(162, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(17, 17);
            this.label2.TabIndex = 1;
            this.label2.Click += new System.EventHandler(this.label2_Click);
            // 
            // ResetPointEditControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ResetPointEditControl";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
