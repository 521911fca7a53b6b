/*
 * 画像のプロパティ (ImageProperty) を編集するタイムラインの行です。名前の横に現在の画像の
 * サムネイルを出し、クリックすると画像ファイルを選ぶダイアログを開いて、選んだ画像を
 * カーソル位置に設定します。画像は補間できないので、次のキーフレームまで前の画像を保ちます。
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;

namespace syreMex.PresetEffects
{
    public class ImageEditControl : syreMex.Plugin.Controls.PropertyEditSkeleton
        , IPropertyEditControl, IScalingTimeline, ISynchronizeKeyFrame
    {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private string n = "";
        private IEffectProperty def;

        public ImageEditControl(string name, Size thumbnailSize)
        {
            InitializeComponent();
            n = name;
            label1.Text = name;
            pictureBox1.Size = thumbnailSize;
            // The timeline's key requests go to RequestSetKey, which stores the image in effect at
            // that index as a key frame there.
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
                // Right-aligns the thumbnail 3 pixels before the splitter and fits the label into
                // the space to its left.
                pictureBox1.Left = value - pictureBox1.Width - 3;
                label1.Width = pictureBox1.Left - 3;
            }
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
                // Moving the cursor refreshes the thumbnail to the image in effect at the new
                // position.
                ShowThumbnail();
            }
        }

        public string PropertyName
        {
            get { return n; }
        }

        /// <summary>
        /// 前のキーフレームの画像を返します。キーフレームがなければデフォルトを返します。
        /// </summary>
        public IEffectProperty GetProperty(int index)
        {
            KeyFrame k = GetKeyFrame(index);
            return k != null ? k.Property : def;
        }

        public void SetDefaultProperty(IEffectProperty property)
        {
            def = property;
            ShowThumbnail();
        }

        private void RequestSetKey(int index)
        {
            SetPropertyAt(GetProperty(index), index);
        }

        private void ShowThumbnail()
        {
            // The previous thumbnail is disposed only after the new one has been assigned, so the
            // PictureBox never shows a disposed image.
            Image old = pictureBox1.Image;
            using (Bitmap image = ((ImageProperty)GetProperty(CursorPoint)).TypeSafeValue)
            {
                // A resized copy the size of the box is shown, so the thumbnail does not depend on
                // the bitmap disposed at the end of the using block. A null image empties the box.
                pictureBox1.Image = image == null ? null : new Bitmap(image, pictureBox1.Size);
            }
            if (old != null)
                old.Dispose();
        }

        private void pictureBox1_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                // The filter offers common image extensions plus an all-files choice; a file that
                // is not an image makes the Bitmap constructor throw.
                dialog.Filter = "画像ファイル|*.png;*.bmp;*.jpg;*.jpeg;*.gif;*.tif;*.tiff|すべてのファイル|*.*";
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    using (Bitmap image = new Bitmap(dialog.FileName))
                    {
                        // The loaded bitmap is disposed as soon as SetProperty returns.
                        SetProperty(new ImageProperty(n, image));
                    }
                    // The thumbnail is redrawn from the property at the cursor, not from the
                    // loaded file.
                    ShowThumbnail();
                }
            }
        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.pictureBox1);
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
            // pictureBox1
            // 
            this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pictureBox1.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBox1.Location = new System.Drawing.Point(162, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabIndex = 1;
            this.pictureBox1.Click += new System.EventHandler(this.pictureBox1_Click);
            // 
            // ImageEditControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ImageEditControl";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
