namespace syreMex.Plugin.Controls
{
    partial class TimelinePanel
    {
        private System.ComponentModel.IContainer components = null;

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
            this.SuspendLayout();
            // 
            // TimelinePanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.DoubleBuffered = true;
            this.Name = "TimelinePanel";
            this.Size = new System.Drawing.Size(349, 18);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.TimelinePanel_Paint);
            this.ResumeLayout(false);
        }
    }
}
