namespace syreMex.Plugin.Controls {
	partial class RadianFEditControl {
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.label3 = new System.Windows.Forms.Label();
			this.textBox2 = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainer1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.label5);
			this.splitContainer1.Panel1.Controls.Add(this.label4);
			this.splitContainer1.Panel1.Controls.Add(this.label3);
			this.splitContainer1.Panel1.Controls.Add(this.textBox2);
			this.splitContainer1.Panel1.Controls.Add(this.label2);
			this.splitContainer1.Panel1.Controls.Add(this.textBox1);
			this.splitContainer1.Panel1.Controls.Add(this.label1);
			this.splitContainer1.Size = new System.Drawing.Size(554, 20);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(173, 2);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(8, 12);
			this.label3.TabIndex = 10;
			this.label3.Text = "ﾟ";
			// 
			// textBox2
			// 
			this.textBox2.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBox2.Font = new System.Drawing.Font("MS UI Gothic", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.textBox2.Location = new System.Drawing.Point(145, 3);
			this.textBox2.Name = "textBox2";
			this.textBox2.Size = new System.Drawing.Size(25, 11);
			this.textBox2.TabIndex = 9;
			this.textBox2.Visible = false;
			this.textBox2.KeyUp += new System.Windows.Forms.KeyEventHandler(this._KeyUp);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(125, 2);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(17, 12);
			this.label2.TabIndex = 8;
			this.label2.Text = "×";
			this.label2.Click += new System.EventHandler(this.label_Click);
			// 
			// textBox1
			// 
			this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBox1.Font = new System.Drawing.Font("MS UI Gothic", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.textBox1.Location = new System.Drawing.Point(103, 3);
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new System.Drawing.Size(18, 11);
			this.textBox1.TabIndex = 7;
			this.textBox1.Visible = false;
			this.textBox1.KeyUp += new System.Windows.Forms.KeyEventHandler(this._KeyUp);
			// 
			// label1
			// 
			this.label1.Dock = System.Windows.Forms.DockStyle.Left;
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(97, 16);
			this.label1.TabIndex = 6;
			this.label1.Click += new System.EventHandler(this.label_Click);
			// 
			// label4
			// 
			this.label4.Cursor = System.Windows.Forms.Cursors.SizeWE;
			this.label4.Font = new System.Drawing.Font("MS UI Gothic", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.label4.Location = new System.Drawing.Point(103, 2);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(23, 12);
			this.label4.TabIndex = 11;
			this.label4.Text = "0";
			this.label4.MouseDown += new System.Windows.Forms.MouseEventHandler(this.label4_MouseDown);
			this.label4.MouseMove += new System.Windows.Forms.MouseEventHandler(this.label4_MouseMove);
			this.label4.MouseClick += new System.Windows.Forms.MouseEventHandler(this._MouseClick);
			this.label4.MouseUp += new System.Windows.Forms.MouseEventHandler(this.label4_MouseUp);
			// 
			// label5
			// 
			this.label5.Cursor = System.Windows.Forms.Cursors.SizeWE;
			this.label5.Font = new System.Drawing.Font("MS UI Gothic", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.label5.Location = new System.Drawing.Point(145, 2);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(29, 12);
			this.label5.TabIndex = 12;
			this.label5.Text = "0";
			this.label5.MouseDown += new System.Windows.Forms.MouseEventHandler(this.label5_MouseDown);
			this.label5.MouseMove += new System.Windows.Forms.MouseEventHandler(this.label5_MouseMove);
			this.label5.MouseClick += new System.Windows.Forms.MouseEventHandler(this._MouseClick);
			this.label5.MouseUp += new System.Windows.Forms.MouseEventHandler(this.label5_MouseUp);
			// 
			// RadianFEditControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "RadianFEditControl";
			this.Size = new System.Drawing.Size(554, 20);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel1.PerformLayout();
			this.splitContainer1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox textBox2;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label4;
	}
}
