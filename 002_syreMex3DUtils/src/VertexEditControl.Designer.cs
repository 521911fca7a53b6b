namespace syreMex._3DUtils
{
    partial class VertexEditControl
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // VertexEditControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "VertexEditControl";
            this.ResumeLayout(false);

        }

        #endregion

        private DoubleEditControl x;
        private DoubleEditControl y;
        private DoubleEditControl z;
    }
}
