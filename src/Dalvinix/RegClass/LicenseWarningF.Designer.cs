namespace RegClass
{
    partial class LicenseWarningF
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.infoPanel = new System.Windows.Forms.Panel();
            this.infoTb = new System.Windows.Forms.RichTextBox();
            this.btnPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.btnYes = new System.Windows.Forms.Button();
            this.btnNo = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.landLbl = new System.Windows.Forms.Label();
            this.landLinkLbl = new System.Windows.Forms.LinkLabel();
            this.infoPanel.SuspendLayout();
            this.btnPanel.SuspendLayout();
            this.panel1.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // infoPanel
            // 
            this.infoPanel.Controls.Add(this.infoTb);
            this.infoPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.infoPanel.Location = new System.Drawing.Point(0, 0);
            this.infoPanel.Name = "infoPanel";
            this.infoPanel.Padding = new System.Windows.Forms.Padding(20, 5, 20, 20);
            this.infoPanel.Size = new System.Drawing.Size(694, 211);
            this.infoPanel.TabIndex = 0;
            // 
            // infoTb
            // 
            this.infoTb.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.infoTb.Dock = System.Windows.Forms.DockStyle.Fill;
            this.infoTb.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.infoTb.Location = new System.Drawing.Point(20, 5);
            this.infoTb.Margin = new System.Windows.Forms.Padding(0);
            this.infoTb.Name = "infoTb";
            this.infoTb.ReadOnly = true;
            this.infoTb.Size = new System.Drawing.Size(654, 186);
            this.infoTb.TabIndex = 0;
            this.infoTb.TabStop = false;
            this.infoTb.Text = "";
            // 
            // btnPanel
            // 
            this.btnPanel.Controls.Add(this.btnYes);
            this.btnPanel.Controls.Add(this.btnNo);
            this.btnPanel.Controls.Add(this.btnCancel);
            this.btnPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.btnPanel.Location = new System.Drawing.Point(0, 161);
            this.btnPanel.MaximumSize = new System.Drawing.Size(0, 50);
            this.btnPanel.Name = "btnPanel";
            this.btnPanel.Size = new System.Drawing.Size(694, 50);
            this.btnPanel.TabIndex = 1;
            // 
            // btnYes
            // 
            this.btnYes.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.btnYes.Dock = System.Windows.Forms.DockStyle.Top;
            this.btnYes.Location = new System.Drawing.Point(15, 15);
            this.btnYes.Margin = new System.Windows.Forms.Padding(15);
            this.btnYes.Name = "btnYes";
            this.btnYes.Size = new System.Drawing.Size(200, 23);
            this.btnYes.TabIndex = 0;
            this.btnYes.Text = "Yes";
            this.btnYes.UseVisualStyleBackColor = true;
            // 
            // btnNo
            // 
            this.btnNo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnNo.DialogResult = System.Windows.Forms.DialogResult.No;
            this.btnNo.Location = new System.Drawing.Point(245, 15);
            this.btnNo.Margin = new System.Windows.Forms.Padding(15);
            this.btnNo.Name = "btnNo";
            this.btnNo.Size = new System.Drawing.Size(200, 23);
            this.btnNo.TabIndex = 1;
            this.btnNo.Text = "No";
            this.btnNo.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Dock = System.Windows.Forms.DockStyle.Top;
            this.btnCancel.Location = new System.Drawing.Point(475, 15);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(15);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(200, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.flowLayoutPanel1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 141);
            this.panel1.Margin = new System.Windows.Forms.Padding(20, 10, 10, 10);
            this.panel1.MaximumSize = new System.Drawing.Size(0, 20);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(694, 20);
            this.panel1.TabIndex = 2;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.landLbl);
            this.flowLayoutPanel1.Controls.Add(this.landLinkLbl);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(694, 20);
            this.flowLayoutPanel1.TabIndex = 0;
            // 
            // landLbl
            // 
            this.landLbl.AutoSize = true;
            this.landLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.landLbl.Location = new System.Drawing.Point(3, 0);
            this.landLbl.Name = "landLbl";
            this.landLbl.Padding = new System.Windows.Forms.Padding(15, 0, 0, 0);
            this.landLbl.Size = new System.Drawing.Size(15, 16);
            this.landLbl.TabIndex = 0;
            // 
            // landLinkLbl
            // 
            this.landLinkLbl.AutoSize = true;
            this.landLinkLbl.Dock = System.Windows.Forms.DockStyle.Left;
            this.landLinkLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.landLinkLbl.Location = new System.Drawing.Point(21, 0);
            this.landLinkLbl.Margin = new System.Windows.Forms.Padding(0);
            this.landLinkLbl.Name = "landLinkLbl";
            this.landLinkLbl.Size = new System.Drawing.Size(132, 16);
            this.landLinkLbl.TabIndex = 1;
            this.landLinkLbl.TabStop = true;
            this.landLinkLbl.Text = "www.vendor.example";
            this.landLinkLbl.Click += new System.EventHandler(this.landLinkLbl_Click_1);
            // 
            // LicenseWarningF
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(694, 211);
            this.ControlBox = false;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.btnPanel);
            this.Controls.Add(this.infoPanel);
            this.Name = "LicenseWarningF";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Dalvinix Warning / Info";
            this.Shown += new System.EventHandler(this.LicenseWarningF_Shown);
            this.infoPanel.ResumeLayout(false);
            this.btnPanel.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel infoPanel;
        private System.Windows.Forms.RichTextBox infoTb;
        private System.Windows.Forms.FlowLayoutPanel btnPanel;
        private System.Windows.Forms.Button btnYes;
        private System.Windows.Forms.Button btnNo;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.LinkLabel landLinkLbl;
        private System.Windows.Forms.Label landLbl;
    }
}
