namespace TorvoMex
{
	partial class Form1 
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
			this.ofd = new System.Windows.Forms.OpenFileDialog();
			this.pbImage = new System.Windows.Forms.PictureBox();
			this.gbNorthWest = new System.Windows.Forms.GroupBox();
			this.txtNWLat = new System.Windows.Forms.TextBox();
			this.txtNWLong = new System.Windows.Forms.TextBox();
			this.lblNWLat = new System.Windows.Forms.Label();
			this.lblNWLong = new System.Windows.Forms.Label();
			this.btnSelectImage = new System.Windows.Forms.Button();
			this.txtImagePath = new System.Windows.Forms.TextBox();
			this.gbSouthEast = new System.Windows.Forms.GroupBox();
			this.txtSELat = new System.Windows.Forms.TextBox();
			this.txtSELong = new System.Windows.Forms.TextBox();
			this.lblSELat = new System.Windows.Forms.Label();
			this.lblSELong = new System.Windows.Forms.Label();
			this.btnCreateMap = new System.Windows.Forms.Button();
			this.llHelp = new System.Windows.Forms.LinkLabel();
			this.cboDatum = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.pbImage)).BeginInit();
			this.gbNorthWest.SuspendLayout();
			this.gbSouthEast.SuspendLayout();
			this.SuspendLayout();
			// 
			// ofd
			// 
			this.ofd.Filter = "Bitmap Images (*.bmp)|*.bmp";
			// 
			// pbImage
			// 
			this.pbImage.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.pbImage.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
			this.pbImage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pbImage.Location = new System.Drawing.Point(12, 12);
			this.pbImage.Name = "pbImage";
			this.pbImage.Size = new System.Drawing.Size(464, 246);
			this.pbImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.pbImage.TabIndex = 0;
			this.pbImage.TabStop = false;
			// 
			// gbNorthWest
			// 
			this.gbNorthWest.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.gbNorthWest.Controls.Add(this.txtNWLat);
			this.gbNorthWest.Controls.Add(this.txtNWLong);
			this.gbNorthWest.Controls.Add(this.lblNWLat);
			this.gbNorthWest.Controls.Add(this.lblNWLong);
			this.gbNorthWest.Location = new System.Drawing.Point(12, 330);
			this.gbNorthWest.Name = "gbNorthWest";
			this.gbNorthWest.Size = new System.Drawing.Size(226, 84);
			this.gbNorthWest.TabIndex = 1;
			this.gbNorthWest.TabStop = false;
			this.gbNorthWest.Text = "North West";
			// 
			// txtNWLat
			// 
			this.txtNWLat.Location = new System.Drawing.Point(69, 51);
			this.txtNWLat.Name = "txtNWLat";
			this.txtNWLat.Size = new System.Drawing.Size(147, 20);
			this.txtNWLat.TabIndex = 5;
			// 
			// txtNWLong
			// 
			this.txtNWLong.Location = new System.Drawing.Point(69, 20);
			this.txtNWLong.Name = "txtNWLong";
			this.txtNWLong.Size = new System.Drawing.Size(148, 20);
			this.txtNWLong.TabIndex = 4;
			// 
			// lblNWLat
			// 
			this.lblNWLat.AutoSize = true;
			this.lblNWLat.Location = new System.Drawing.Point(15, 54);
			this.lblNWLat.Name = "lblNWLat";
			this.lblNWLat.Size = new System.Drawing.Size(48, 13);
			this.lblNWLat.TabIndex = 1;
			this.lblNWLat.Text = "Latitude:";
			// 
			// lblNWLong
			// 
			this.lblNWLong.AutoSize = true;
			this.lblNWLong.Location = new System.Drawing.Point(6, 23);
			this.lblNWLong.Name = "lblNWLong";
			this.lblNWLong.Size = new System.Drawing.Size(57, 13);
			this.lblNWLong.TabIndex = 0;
			this.lblNWLong.Text = "Longitude:";
			// 
			// btnSelectImage
			// 
			this.btnSelectImage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnSelectImage.Location = new System.Drawing.Point(12, 263);
			this.btnSelectImage.Name = "btnSelectImage";
			this.btnSelectImage.Size = new System.Drawing.Size(107, 23);
			this.btnSelectImage.TabIndex = 4;
			this.btnSelectImage.Text = "Select Image";
			this.btnSelectImage.UseVisualStyleBackColor = true;
			this.btnSelectImage.Click += new System.EventHandler(this.btnSelectImage_Click);
			// 
			// txtImagePath
			// 
			this.txtImagePath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.txtImagePath.Location = new System.Drawing.Point(125, 265);
			this.txtImagePath.Name = "txtImagePath";
			this.txtImagePath.Size = new System.Drawing.Size(351, 20);
			this.txtImagePath.TabIndex = 5;
			// 
			// gbSouthEast
			// 
			this.gbSouthEast.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.gbSouthEast.Controls.Add(this.txtSELat);
			this.gbSouthEast.Controls.Add(this.txtSELong);
			this.gbSouthEast.Controls.Add(this.lblSELat);
			this.gbSouthEast.Controls.Add(this.lblSELong);
			this.gbSouthEast.Location = new System.Drawing.Point(250, 330);
			this.gbSouthEast.Name = "gbSouthEast";
			this.gbSouthEast.Size = new System.Drawing.Size(226, 84);
			this.gbSouthEast.TabIndex = 6;
			this.gbSouthEast.TabStop = false;
			this.gbSouthEast.Text = "South East";
			// 
			// txtSELat
			// 
			this.txtSELat.Location = new System.Drawing.Point(69, 51);
			this.txtSELat.Name = "txtSELat";
			this.txtSELat.Size = new System.Drawing.Size(147, 20);
			this.txtSELat.TabIndex = 5;
			// 
			// txtSELong
			// 
			this.txtSELong.Location = new System.Drawing.Point(69, 20);
			this.txtSELong.Name = "txtSELong";
			this.txtSELong.Size = new System.Drawing.Size(148, 20);
			this.txtSELong.TabIndex = 4;
			// 
			// lblSELat
			// 
			this.lblSELat.AutoSize = true;
			this.lblSELat.Location = new System.Drawing.Point(15, 54);
			this.lblSELat.Name = "lblSELat";
			this.lblSELat.Size = new System.Drawing.Size(48, 13);
			this.lblSELat.TabIndex = 1;
			this.lblSELat.Text = "Latitude:";
			// 
			// lblSELong
			// 
			this.lblSELong.AutoSize = true;
			this.lblSELong.Location = new System.Drawing.Point(6, 23);
			this.lblSELong.Name = "lblSELong";
			this.lblSELong.Size = new System.Drawing.Size(57, 13);
			this.lblSELong.TabIndex = 0;
			this.lblSELong.Text = "Longitude:";
			// 
			// btnCreateMap
			// 
			this.btnCreateMap.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnCreateMap.Location = new System.Drawing.Point(319, 421);
			this.btnCreateMap.Name = "btnCreateMap";
			this.btnCreateMap.Size = new System.Drawing.Size(157, 23);
			this.btnCreateMap.TabIndex = 7;
			this.btnCreateMap.Text = "Create ZenlaTo Map";
			this.btnCreateMap.UseVisualStyleBackColor = true;
			this.btnCreateMap.Click += new System.EventHandler(this.btnCreateMap_Click);
			// 
			// llHelp
			// 
			this.llHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.llHelp.AutoSize = true;
			this.llHelp.Location = new System.Drawing.Point(12, 426);
			this.llHelp.Name = "llHelp";
			this.llHelp.Size = new System.Drawing.Size(213, 13);
			this.llHelp.TabIndex = 8;
			this.llHelp.TabStop = true;
			this.llHelp.Text = "http://www.mapconverter.example/imageconverter";
			this.llHelp.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llHelp_LinkClicked);
			// 
			// cboDatum
			// 
			this.cboDatum.FormattingEnabled = true;
			this.cboDatum.Location = new System.Drawing.Point(66, 298);
			this.cboDatum.Name = "cboDatum";
			this.cboDatum.Size = new System.Drawing.Size(121, 21);
			this.cboDatum.TabIndex = 9;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(18, 301);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(41, 13);
			this.label1.TabIndex = 10;
			this.label1.Text = "Datum:";
			// 
			// Form1
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(488, 459);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.cboDatum);
			this.Controls.Add(this.llHelp);
			this.Controls.Add(this.btnCreateMap);
			this.Controls.Add(this.gbSouthEast);
			this.Controls.Add(this.txtImagePath);
			this.Controls.Add(this.btnSelectImage);
			this.Controls.Add(this.gbNorthWest);
			this.Controls.Add(this.pbImage);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "Form1";
			this.Text = "ZenlaTo Image Converter 1.0";
			this.Load += new System.EventHandler(this.Form1_Load);
			((System.ComponentModel.ISupportInitialize)(this.pbImage)).EndInit();
			this.gbNorthWest.ResumeLayout(false);
			this.gbNorthWest.PerformLayout();
			this.gbSouthEast.ResumeLayout(false);
			this.gbSouthEast.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.OpenFileDialog ofd;
		private System.Windows.Forms.PictureBox pbImage;
		private System.Windows.Forms.GroupBox gbNorthWest;
		private System.Windows.Forms.TextBox txtNWLat;
		private System.Windows.Forms.TextBox txtNWLong;
		private System.Windows.Forms.Label lblNWLat;
		private System.Windows.Forms.Label lblNWLong;
		private System.Windows.Forms.Button btnSelectImage;
		private System.Windows.Forms.TextBox txtImagePath;
		private System.Windows.Forms.GroupBox gbSouthEast;
		private System.Windows.Forms.TextBox txtSELat;
		private System.Windows.Forms.TextBox txtSELong;
		private System.Windows.Forms.Label lblSELat;
		private System.Windows.Forms.Label lblSELong;
		private System.Windows.Forms.Button btnCreateMap;
		private System.Windows.Forms.LinkLabel llHelp;
		private System.Windows.Forms.ComboBox cboDatum;
		private System.Windows.Forms.Label label1;
	}
}
