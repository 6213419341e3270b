/*
 * Dialog that gathers the inputs for a terrain analysis run. The caller passes lists of feature
 * and raster layer names, and these fill the two combo boxes when the form loads. Clicking Run
 * copies the selections and options into the public p_ fields and sets DialogResult to OK, so the
 * caller should read those fields only after that result. Cancel returns Cancel through
 * CancelButton. The output folder is the one value stored at browse time rather than at Run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SkylineXLGIS
{
	//form to input data for processing
	public class DataInputForm : Form
	{

		/// <summary>
		/// These are SelectedIndex values, which are positions in the featureNames and rasterNames
		/// lists. They stay -1 when nothing is selected.
		/// </summary>
		public int p_profiles;
		public int p_terrain;
		public bool p_outputfeet;
		public bool p_meterunits;
		public bool p_fixed;
		public string p_skylinexl;
		/// <summary>
		/// Set only by the folder browser, never by Run, so it stays null if no folder is picked,
		/// even when textSaveTo was typed into.
		/// </summary>
		public string p_folder;
		public string p_filename;

		private List<string> p_featureNames;
		private List<string> p_rasterNames;
		private System.ComponentModel.IContainer components;
		private ComboBox comboProfiles;
		private ComboBox comboTerrain;
		private TextBox textSkylineXL;
		private Button buttonBrowse;
		private Label label1;
		private Label label2;
		private GroupBox groupBox1;
		private RadioButton radioFeet;
		private RadioButton radioMeters;
		private GroupBox groupBox2;
		private RadioButton radioFeetOut;
		private RadioButton radioMetersOut;
		private GroupBox groupBox3;
		private RadioButton radioSlopeBreaks;
		private RadioButton radioFixed;
		private Button buttonCancel;
		private Button buttonAbout;
		private Button buttonRun;
		private PictureBox pictureBox1;
        private PictureBox pictureBox2;
		private Button btn_SaveTo;
		private TextBox textSaveTo;
		private TextBox textFileName;
		private Label label3;

		public DataInputForm(List<string> featureNames, List<string> rasterNames)
		{
			p_featureNames = featureNames;
			p_rasterNames = rasterNames;

			// These defaults match the initial radio states: meters for the input units and feet
			// for the output. p_fixed is false because neither analysis radio starts checked.
			p_profiles = -1;
			p_terrain = -1;
			p_outputfeet = true;
			p_meterunits = true;
			p_fixed = false;

			InitializeComponent();
		}		
				
		private void DataInputForm_Load(object sender, EventArgs e)
		{
			// Items are added in list order, so a combo's SelectedIndex maps straight back to the
			// caller's list.
			comboProfiles.Items.AddRange(p_featureNames.ToArray());
			comboTerrain.Items.AddRange(p_rasterNames.ToArray());
		}

		//stores user input in the public fields
		private void buttonRun_Click(object sender, EventArgs e)
		{
			p_profiles = comboProfiles.SelectedIndex;
			p_terrain = comboTerrain.SelectedIndex;
			p_skylinexl = textSkylineXL.Text;
			p_outputfeet = radioFeetOut.Checked;
			p_meterunits = radioMeters.Checked;
			// If neither analysis radio is checked, this gives false, the same as choosing Slope
			// Breaks.
			p_fixed = radioFixed.Checked;
			p_filename = textFileName.Text;
			// On a modal form this closes the dialog. Nothing is checked first, so -1 indices,
			// empty names or the placeholder text in textSkylineXL pass through unchanged.
			DialogResult = DialogResult.OK;
		}

		private void buttonBrowse_Click(object sender, EventArgs e)
		{
			OpenFileDialog fileDialog = new OpenFileDialog();
			fileDialog.Filter = "ExcelSpreadsheet (*.xlsm)|*.xlsm";
			// Lets a path to a file that does not exist yet be accepted.
			fileDialog.CheckFileExists = false;
			DialogResult result = fileDialog.ShowDialog();
			if (result == DialogResult.OK)
			{
				textSkylineXL.Text = fileDialog.FileName;
			}
			fileDialog.Dispose();
		}

		private void buttonAbout_Click(object sender, EventArgs e)
		{
			AboutSkylineXLGIS about = new AboutSkylineXLGIS();
			about.ShowDialog();
			about.Dispose();
		}

		private void btn_SaveTo_Click(object sender, EventArgs e)
		{
			FolderBrowserDialog folderDialog = new FolderBrowserDialog();
			folderDialog.RootFolder = Environment.SpecialFolder.Personal;
			DialogResult result = folderDialog.ShowDialog();
			if (result == DialogResult.OK) {
				p_folder = folderDialog.SelectedPath;
				textSaveTo.Text = p_folder;
			}
			folderDialog.Dispose();


		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.comboProfiles = new ComboBox();
			this.comboTerrain = new ComboBox();
			this.textSkylineXL = new TextBox();
			this.buttonBrowse = new Button();
			this.label1 = new Label();
			this.label2 = new Label();
			this.groupBox1 = new GroupBox();
			this.radioFeet = new RadioButton();
			this.radioMeters = new RadioButton();
			this.groupBox2 = new GroupBox();
			this.radioFeetOut = new RadioButton();
			this.radioMetersOut = new RadioButton();
			this.groupBox3 = new GroupBox();
			this.radioSlopeBreaks = new RadioButton();
			this.radioFixed = new RadioButton();
			this.buttonCancel = new Button();
			this.buttonAbout = new Button();
			this.buttonRun = new Button();
			this.pictureBox2 = new PictureBox();
			this.pictureBox1 = new PictureBox();
			this.btn_SaveTo = new Button();
			this.textSaveTo = new TextBox();
			this.textFileName = new TextBox();
			this.label3 = new Label();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			((ISupportInitialize)(this.pictureBox2)).BeginInit();
			((ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// comboProfiles
			// 
			this.comboProfiles.FormattingEnabled = true;
			this.comboProfiles.Location = new Point(136, 32);
			this.comboProfiles.Name = "comboProfiles";
			this.comboProfiles.Size = new Size(163, 21);
			this.comboProfiles.TabIndex = 0;
			// 
			// comboTerrain
			// 
			this.comboTerrain.FormattingEnabled = true;
			this.comboTerrain.Location = new Point(136, 82);
			this.comboTerrain.Name = "comboTerrain";
			this.comboTerrain.Size = new Size(163, 21);
			this.comboTerrain.TabIndex = 1;
			// 
			// textSkylineXL
			// 
			this.textSkylineXL.Location = new Point(53, 121);
			this.textSkylineXL.Name = "textSkylineXL";
			this.textSkylineXL.Size = new Size(264, 20);
			this.textSkylineXL.TabIndex = 2;
			this.textSkylineXL.Text = "Browse to indicate the SkylineXL Application";
			// 
			// buttonBrowse
			// 
			this.buttonBrowse.Location = new Point(323, 121);
			this.buttonBrowse.Name = "buttonBrowse";
			this.buttonBrowse.Size = new Size(75, 23);
			this.buttonBrowse.TabIndex = 3;
			this.buttonBrowse.Text = "Browse";
			this.buttonBrowse.UseVisualStyleBackColor = true;
			this.buttonBrowse.Click += new EventHandler(this.buttonBrowse_Click);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new Point(146, 16);
			this.label1.Name = "label1";
			this.label1.Size = new Size(131, 13);
			this.label1.TabIndex = 4;
			this.label1.Text = "Select the Profile line layer";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new Point(154, 59);
			this.label2.Name = "label2";
			this.label2.Size = new Size(125, 13);
			this.label2.TabIndex = 5;
			this.label2.Text = "Select the Terrain Raster";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.radioFeet);
			this.groupBox1.Controls.Add(this.radioMeters);
			this.groupBox1.Location = new Point(31, 208);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new Size(140, 71);
			this.groupBox1.TabIndex = 6;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Raster Elevation Units";
			// 
			// radioFeet
			// 
			this.radioFeet.AutoSize = true;
			this.radioFeet.Location = new Point(30, 44);
			this.radioFeet.Name = "radioFeet";
			this.radioFeet.Size = new Size(46, 17);
			this.radioFeet.TabIndex = 1;
			this.radioFeet.Text = "Feet";
			this.radioFeet.UseVisualStyleBackColor = true;
			// 
			// radioMeters
			// 
			this.radioMeters.AutoSize = true;
			this.radioMeters.Checked = true;
			this.radioMeters.Location = new Point(30, 21);
			this.radioMeters.Name = "radioMeters";
			this.radioMeters.Size = new Size(57, 17);
			this.radioMeters.TabIndex = 0;
			this.radioMeters.TabStop = true;
			this.radioMeters.Text = "Meters";
			this.radioMeters.UseVisualStyleBackColor = true;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.radioFeetOut);
			this.groupBox2.Controls.Add(this.radioMetersOut);
			this.groupBox2.Location = new Point(177, 208);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new Size(102, 71);
			this.groupBox2.TabIndex = 7;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Output Units";
			// 
			// radioFeetOut
			// 
			this.radioFeetOut.AutoSize = true;
			this.radioFeetOut.Checked = true;
			this.radioFeetOut.Location = new Point(25, 42);
			this.radioFeetOut.Name = "radioFeetOut";
			this.radioFeetOut.Size = new Size(46, 17);
			this.radioFeetOut.TabIndex = 1;
			this.radioFeetOut.TabStop = true;
			this.radioFeetOut.Text = "Feet";
			this.radioFeetOut.UseVisualStyleBackColor = true;
			// 
			// radioMetersOut
			// 
			this.radioMetersOut.AutoSize = true;
			this.radioMetersOut.Location = new Point(25, 19);
			this.radioMetersOut.Name = "radioMetersOut";
			this.radioMetersOut.Size = new Size(57, 17);
			this.radioMetersOut.TabIndex = 0;
			this.radioMetersOut.Text = "Meters";
			this.radioMetersOut.UseVisualStyleBackColor = true;
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.radioSlopeBreaks);
			this.groupBox3.Controls.Add(this.radioFixed);
			this.groupBox3.Location = new Point(285, 208);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new Size(134, 71);
			this.groupBox3.TabIndex = 8;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Analysis Type";
			// 
			// radioSlopeBreaks
			// 
			this.radioSlopeBreaks.AutoSize = true;
			this.radioSlopeBreaks.Location = new Point(26, 45);
			this.radioSlopeBreaks.Name = "radioSlopeBreaks";
			this.radioSlopeBreaks.Size = new Size(88, 17);
			this.radioSlopeBreaks.TabIndex = 1;
			this.radioSlopeBreaks.TabStop = true;
			this.radioSlopeBreaks.Text = "Slope Breaks";
			this.radioSlopeBreaks.UseVisualStyleBackColor = true;
			// 
			// radioFixed
			// 
			this.radioFixed.AutoSize = true;
			this.radioFixed.Location = new Point(26, 21);
			this.radioFixed.Name = "radioFixed";
			this.radioFixed.Size = new Size(95, 17);
			this.radioFixed.TabIndex = 0;
			this.radioFixed.TabStop = true;
			this.radioFixed.Text = "Fixed Distance";
			this.radioFixed.UseVisualStyleBackColor = true;
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(31, 303);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(75, 23);
			this.buttonCancel.TabIndex = 9;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// buttonAbout
			// 
			this.buttonAbout.Location = new Point(202, 303);
			this.buttonAbout.Name = "buttonAbout";
			this.buttonAbout.Size = new Size(75, 23);
			this.buttonAbout.TabIndex = 10;
			this.buttonAbout.Text = "Info";
			this.buttonAbout.UseVisualStyleBackColor = true;
			this.buttonAbout.Click += new EventHandler(this.buttonAbout_Click);
			// 
			// buttonRun
			// 
			this.buttonRun.Location = new Point(351, 303);
			this.buttonRun.Name = "buttonRun";
			this.buttonRun.Size = new Size(86, 23);
			this.buttonRun.TabIndex = 11;
			this.buttonRun.Text = "Run Analysis";
			this.buttonRun.UseVisualStyleBackColor = true;
			this.buttonRun.Click += new EventHandler(this.buttonRun_Click);
			// 
			// pictureBox2
			// 
			this.pictureBox2.Image = SkylineXLGIS.Properties.Resources.TD_logo;
			this.pictureBox2.Location = new Point(12, 16);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new Size(68, 41);
			this.pictureBox2.TabIndex = 13;
			this.pictureBox2.TabStop = false;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = SkylineXLGIS.Properties.Resources.regulation_shield_small;
			this.pictureBox1.Location = new Point(393, 12);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new Size(70, 72);
			this.pictureBox1.TabIndex = 12;
			this.pictureBox1.TabStop = false;
			// 
			// btn_SaveTo
			// 
			this.btn_SaveTo.Location = new Point(323, 151);
			this.btn_SaveTo.Name = "btn_SaveTo";
			this.btn_SaveTo.Size = new Size(75, 23);
			this.btn_SaveTo.TabIndex = 14;
			this.btn_SaveTo.Text = "Folder";
			this.btn_SaveTo.UseVisualStyleBackColor = true;
			this.btn_SaveTo.Click += new EventHandler(this.btn_SaveTo_Click);
			// 
			// textSaveTo
			// 
			this.textSaveTo.Location = new Point(53, 153);
			this.textSaveTo.Name = "textSaveTo";
			this.textSaveTo.Size = new Size(264, 20);
			this.textSaveTo.TabIndex = 15;
			this.textSaveTo.Text = "Select the folder to save the outputs ";
			// 
			// textFileName
			// 
			this.textFileName.Location = new Point(53, 179);
			this.textFileName.Name = "textFileName";
			this.textFileName.Size = new Size(155, 20);
			this.textFileName.TabIndex = 16;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new Point(214, 182);
			this.label3.Name = "label3";
			this.label3.Size = new Size(230, 13);
			this.label3.TabIndex = 17;
			this.label3.Text = "Enter the naming convention for the output files";
			// 
			// DataInputForm
			// 
			this.AcceptButton = this.buttonRun;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(488, 338);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.textFileName);
			this.Controls.Add(this.textSaveTo);
			this.Controls.Add(this.btn_SaveTo);
			this.Controls.Add(this.pictureBox2);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.buttonRun);
			this.Controls.Add(this.buttonAbout);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.buttonBrowse);
			this.Controls.Add(this.textSkylineXL);
			this.Controls.Add(this.comboTerrain);
			this.Controls.Add(this.comboProfiles);
			this.Name = "DataInputForm";
			this.Text = "SkylineXL GIS Inputs";
			this.Load += new EventHandler(this.DataInputForm_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			((ISupportInitialize)(this.pictureBox2)).EndInit();
			((ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
