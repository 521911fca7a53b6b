/*
 * Provides a timeline editor row for a FontProperty. One label shows the property name, and a
 * sample label is drawn in the font in effect at the cursor. Clicking the sample opens a font
 * dialog, and the chosen font is stored through the base class's SetProperty. GetProperty does not
 * blend fonts between keyframes; it picks whichever keyframe is nearer. When no keyframe applies,
 * it falls back to the default set by SetDefaultProperty.
 */
using System;
using syreMex.Plugin.Controls;
using System.Windows.Forms;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;

namespace syreMex.PresetEffects
{
    internal class FontEditControl : PropertyEditSkeleton, IPropertyEditControl, IScalingTimeline, ISynchronizeKeyFrame
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;

        private string n;
        /// <summary>
        /// Fallback from SetDefaultProperty, returned when GetKeyFrame finds no keyframe.
        /// </summary>
        private FontProperty def;

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナで生成されたコード

        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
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
            this.label1.Dock = System.Windows.Forms.DockStyle.Right;
            this.label1.Location = new System.Drawing.Point(113, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(69, 17);
            this.label1.TabIndex = 0;
            this.label1.Text = "aＡあア亜";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.label1.Click += new System.EventHandler(this.label1_Click);
            // 
            // label2
            // 
            this.label2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label2.Location = new System.Drawing.Point(0, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(113, 17);
            this.label2.TabIndex = 1;
            // 
            // FontEditControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.Name = "FontEditControl";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        public FontEditControl(string name)
        {
            InitializeComponent();

            n = name;
            label2.Text = n;
            // Lets the base class create a keyframe at a frame by storing the property currently
            // in effect there.
            RequestSetKeyFrame = RequestSetKey;
        }
        #region IPropertyEditControl メンバ

        public string PropertyName
        {
            get { return n; }
        }

        public override int CursorPoint
        {
            get
            {
                return base.CursorPoint;
            }
            set
            {
                base.CursorPoint = value;
                // Updates the sample label to the font in effect at the new cursor position. Each
                // read of TypeSafeValue builds a new Font.
                label1.Font = ((FontProperty)GetProperty(value)).TypeSafeValue;
            }
        }

        public IEffectProperty GetProperty(int index)
        {
            KeyFrame pro = GetKeyFrame(index);

            if (pro != null)
            {
                // Between a changeable keyframe and the next one, the nearer side wins. With
                // keyframes at 10 and 20, mid is 5, so frame 15 keeps the first and frame 16 takes
                // the second.
                if (pro.Type == KeyFrameType.Changeable && index != pro.Frame)
                {
                    KeyFrame next = GetNextKeyFrame(pro.Frame);

                    if (next != null)
                    {
                        int mid = (next.Frame - pro.Frame) / 2;
                        if (index - pro.Frame > mid)
                        {
                            return next.Property;
                        }
                        else
                        {
                            return pro.Property;
                        }
                    }
                    else
                    {
                        // There is no later keyframe, so this one holds.
                        return pro.Property;
                    }
                }
                else
                {
                    return pro.Property;
                }
            }
            else
            {
                return def;
            }
        }

        public void SetDefaultProperty(IEffectProperty property)
        {
            def = (FontProperty)property;
        }
        #endregion

        private void RequestSetKey(int index)
        {
            SetPropertyAt(GetProperty(index), index);
        }

        private void label1_Click(object sender, EventArgs e)
        {
            // The dialog opens on the current sample font. It is disposed whichever button closes
            // it, and nothing is stored on cancel.
            FontDialog dlg = new FontDialog();
            dlg.Font = label1.Font;
            dlg.AllowVectorFonts = true;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                SetProperty(new FontProperty(n, dlg.Font));
                label1.Font = dlg.Font;
            }
            dlg.Dispose();
        }
    }
}
