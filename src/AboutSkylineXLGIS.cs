using System;
using System.Drawing;
using System.Windows.Forms;

namespace SkylineXLGIS
{
	//form that tells what the add-in is
	public class AboutSkylineXLGIS : Form
	{
		private Label labelName;
		private Label labelDescription;
		private Button buttonOK;

		public AboutSkylineXLGIS()
		{
			InitializeComponent();
			labelName.Text = "SkylineXL GIS " + typeof(AboutSkylineXLGIS).Assembly.GetName().Version;
		}

		private void InitializeComponent()
		{
			this.labelName = new Label();
			this.labelDescription = new Label();
			this.buttonOK = new Button();
			this.SuspendLayout();
			// 
			// labelName
			// 
			this.labelName.AutoSize = true;
			this.labelName.Location = new Point(12, 15);
			this.labelName.Name = "labelName";
			this.labelName.Size = new Size(100, 13);
			this.labelName.TabIndex = 0;
			// 
			// labelDescription
			// 
			this.labelDescription.Location = new Point(12, 40);
			this.labelDescription.Name = "labelDescription";
			this.labelDescription.Size = new Size(300, 30);
			this.labelDescription.TabIndex = 1;
			this.labelDescription.Text = "Samples a terrain raster along profile lines and writes each line into a copy of the SkylineXL workbook.";
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = DialogResult.OK;
			this.buttonOK.Location = new Point(237, 80);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new Size(75, 23);
			this.buttonOK.TabIndex = 2;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// AboutSkylineXLGIS
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(324, 115);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.labelDescription);
			this.Controls.Add(this.labelName);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutSkylineXLGIS";
			this.Text = "About SkylineXL GIS";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
