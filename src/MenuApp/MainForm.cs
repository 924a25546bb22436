/*
 * Builds a fixed-size dialog with left, right and bottom group boxes that pair picture boxes with
 * bold labels. Every name, caption, tooltip, font family and image key comes from
 * Resources2.StringTable by number, and the images come from the form's embedded resources. The
 * constructor builds the layout, mouse entry focuses the form, and Escape closes it.
 */
using System;
using System.Windows.Forms;

namespace MenuApp
{
	public class MainForm : Form
	{
		private GroupBox leftGroupBox;

		private PictureBox leftPictureBox1;

		private Label leftLabel1;
		/// <summary>
		/// Created with the components container, so disposing the form also disposes the tooltip.
		/// </summary>
		private ToolTip toolTip;

		private Label leftLabel2;

		private PictureBox leftPictureBox2;

		private PictureBox leftPictureBox3;

		private Label leftLabel3;

		private PictureBox leftPictureBox4;

		private Label leftLabel4;

		private GroupBox bottomGroupBox;

		private Label bottomLabel1;

		private Label bottomLabel2;


		private PictureBox bottomPictureBox2;


		private GroupBox rightGroupBox;

		private Label rightLabel1;

		private PictureBox rightPictureBox1;

		private Label rightLabel2;

		private PictureBox rightPictureBox2;

		private PictureBox rightPictureBox7;

		private Label rightLabel7;

		private PictureBox rightPictureBox6;

		private Label rightLabel6;

		private PictureBox rightPictureBox5;

		private Label rightLabel5;

		private PictureBox rightPictureBox3;

		private Label rightLabel3;

		private PictureBox rightPictureBox4;

		private Label rightLabel4;

		private PictureBox bottomPictureBox1;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.leftGroupBox = new System.Windows.Forms.GroupBox();
			this.leftLabel1 = new System.Windows.Forms.Label();
			this.leftPictureBox1 = new System.Windows.Forms.PictureBox();
			this.leftLabel2 = new System.Windows.Forms.Label();
			this.leftPictureBox2 = new System.Windows.Forms.PictureBox();
			this.leftPictureBox3 = new System.Windows.Forms.PictureBox();
			this.leftLabel3 = new System.Windows.Forms.Label();
			this.leftPictureBox4 = new System.Windows.Forms.PictureBox();
			this.leftLabel4 = new System.Windows.Forms.Label();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.bottomPictureBox2 = new System.Windows.Forms.PictureBox();
			this.rightPictureBox1 = new System.Windows.Forms.PictureBox();
			this.rightPictureBox2 = new System.Windows.Forms.PictureBox();
			this.rightPictureBox7 = new System.Windows.Forms.PictureBox();
			this.rightPictureBox6 = new System.Windows.Forms.PictureBox();
			this.rightPictureBox5 = new System.Windows.Forms.PictureBox();
			this.rightPictureBox3 = new System.Windows.Forms.PictureBox();
			this.rightPictureBox4 = new System.Windows.Forms.PictureBox();
			this.bottomGroupBox = new System.Windows.Forms.GroupBox();
			this.bottomPictureBox1 = new System.Windows.Forms.PictureBox();
			this.bottomLabel1 = new System.Windows.Forms.Label();
			this.bottomLabel2 = new System.Windows.Forms.Label();
			this.rightGroupBox = new System.Windows.Forms.GroupBox();
			this.rightLabel6 = new System.Windows.Forms.Label();
			this.rightLabel1 = new System.Windows.Forms.Label();
			this.rightLabel5 = new System.Windows.Forms.Label();
			this.rightLabel2 = new System.Windows.Forms.Label();
			this.rightLabel7 = new System.Windows.Forms.Label();
			this.rightLabel4 = new System.Windows.Forms.Label();
			this.rightLabel3 = new System.Windows.Forms.Label();

			this.leftGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)this.leftPictureBox1).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.leftPictureBox2).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.leftPictureBox3).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.leftPictureBox4).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.bottomPictureBox2).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.rightPictureBox1).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.rightPictureBox2).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.rightPictureBox7).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.rightPictureBox6).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.rightPictureBox5).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.rightPictureBox3).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.rightPictureBox4).BeginInit();
			this.bottomGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)this.bottomPictureBox1).BeginInit();
			this.rightGroupBox.SuspendLayout();
			base.SuspendLayout();
			this.leftGroupBox.BackColor = System.Drawing.SystemColors.Control;
			this.leftGroupBox.Controls.Add(this.leftLabel1);
			this.leftGroupBox.Controls.Add(this.leftPictureBox1);
			this.leftGroupBox.Controls.Add(this.leftLabel2);
			this.leftGroupBox.Controls.Add(this.leftPictureBox2);
			this.leftGroupBox.Controls.Add(this.leftPictureBox3);
			this.leftGroupBox.Controls.Add(this.leftLabel3);
			this.leftGroupBox.Controls.Add(this.leftPictureBox4);
			this.leftGroupBox.Controls.Add(this.leftLabel4);

			this.leftGroupBox.Font = new System.Drawing.Font(Resources2.StringTable.Get(9808), 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			this.leftGroupBox.ForeColor = System.Drawing.SystemColors.ControlText;
			this.leftGroupBox.Location = new System.Drawing.Point(6, 7);
			this.leftGroupBox.Name = Resources2.StringTable.Get(9852);
			this.leftGroupBox.Size = new System.Drawing.Size(227, 316);
			this.leftGroupBox.TabIndex = 0;
			this.leftGroupBox.TabStop = false;
			this.leftGroupBox.Text = Resources2.StringTable.Get(9874);

			this.leftLabel1.Font = new System.Drawing.Font(Resources2.StringTable.Get(9808), 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			this.leftLabel1.ForeColor = System.Drawing.SystemColors.ControlText;
			this.leftLabel1.Location = new System.Drawing.Point(99, 50);
			this.leftLabel1.Name = Resources2.StringTable.Get(9902);
			this.leftLabel1.Size = new System.Drawing.Size(111, 16);
			this.leftLabel1.TabIndex = 1;
			this.leftLabel1.Text = Resources2.StringTable.Get(9918);
			this.leftPictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.leftPictureBox1.Image = (System.Drawing.Image)(resources.GetObject(Resources2.StringTable.Get(9940)));
			this.leftPictureBox1.Location = new System.Drawing.Point(16, 24);
			this.leftPictureBox1.Name = Resources2.StringTable.Get(9978);
			this.leftPictureBox1.Size = new System.Drawing.Size(67, 64);
			this.leftPictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.leftPictureBox1.TabIndex = 0;
			this.leftPictureBox1.TabStop = false;
			this.toolTip.SetToolTip(this.leftPictureBox1, Resources2.StringTable.Get(10004));
			this.leftLabel2.Font = new System.Drawing.Font(Resources2.StringTable.Get(9808), 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			this.leftLabel2.ForeColor = System.Drawing.SystemColors.ControlText;
			this.leftLabel2.Location = new System.Drawing.Point(99, 117);
			this.leftLabel2.Name = Resources2.StringTable.Get(10032);
			this.leftLabel2.Size = new System.Drawing.Size(122, 42);
			this.leftLabel2.TabIndex = 1;
			this.leftLabel2.Text = Resources2.StringTable.Get(10048);
			this.leftPictureBox2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.leftPictureBox2.Image = (System.Drawing.Image)(resources.GetObject(Resources2.StringTable.Get(10070)));
			this.leftPictureBox2.Location = new System.Drawing.Point(16, 94);
			this.leftPictureBox2.Name = Resources2.StringTable.Get(10108);
			this.leftPictureBox2.Size = new System.Drawing.Size(67, 64);
			this.leftPictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.leftPictureBox2.TabIndex = 0;
			this.leftPictureBox2.TabStop = false;
			this.toolTip.SetToolTip(this.leftPictureBox2, Resources2.StringTable.Get(10134));
			this.leftPictureBox3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.leftPictureBox3.Image = (System.Drawing.Image)(resources.GetObject(Resources2.StringTable.Get(10162)));
			this.leftPictureBox3.Location = new System.Drawing.Point(16, 164);
			this.leftPictureBox3.Name = Resources2.StringTable.Get(10200);
			this.leftPictureBox3.Size = new System.Drawing.Size(67, 64);
			this.leftPictureBox3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.leftPictureBox3.TabIndex = 0;
			this.leftPictureBox3.TabStop = false;
			this.toolTip.SetToolTip(this.leftPictureBox3, Resources2.StringTable.Get(10226));
			this.leftLabel3.Font = new System.Drawing.Font(Resources2.StringTable.Get(9808), 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			this.leftLabel3.ForeColor = System.Drawing.SystemColors.ControlText;
			this.leftLabel3.Location = new System.Drawing.Point(99, 183);
			this.leftLabel3.Name = Resources2.StringTable.Get(10254);
			this.leftLabel3.Size = new System.Drawing.Size(100, 24);
			this.leftLabel3.TabIndex = 1;
			this.leftLabel3.Text = Resources2.StringTable.Get(10270);
			this.leftPictureBox4.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.leftPictureBox4.Image = (System.Drawing.Image)(resources.GetObject(Resources2.StringTable.Get(10288)));
			this.leftPictureBox4.Location = new System.Drawing.Point(16, 234);
			this.leftPictureBox4.Name = Resources2.StringTable.Get(10326);
			this.leftPictureBox4.Size = new System.Drawing.Size(67, 64);
			this.leftPictureBox4.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.leftPictureBox4.TabIndex = 0;
			this.leftPictureBox4.TabStop = false;
			this.toolTip.SetToolTip(this.leftPictureBox4, Resources2.StringTable.Get(10352));
			this.leftLabel4.Font = new System.Drawing.Font(Resources2.StringTable.Get(9808), 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			this.leftLabel4.ForeColor = System.Drawing.SystemColors.ControlText;
			this.leftLabel4.Location = new System.Drawing.Point(99, 258);
			this.leftLabel4.Name = Resources2.StringTable.Get(10380);
			this.leftLabel4.Size = new System.Drawing.Size(111, 22);
			this.leftLabel4.TabIndex = 1;
			this.leftLabel4.Text = Resources2.StringTable.Get(10396);
			this.bottomPictureBox2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.bottomPictureBox2.Image = (System.Drawing.Image)(resources.GetObject(Resources2.StringTable.Get(10416)));
			this.bottomPictureBox2.Location = new System.Drawing.Point(16, 98);
			this.bottomPictureBox2.Name = Resources2.StringTable.Get(10454);
			this.bottomPictureBox2.Size = new System.Drawing.Size(67, 64);
			this.bottomPictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.bottomPictureBox2.TabIndex = 0;
			this.bottomPictureBox2.TabStop = false;
			this.toolTip.SetToolTip(this.bottomPictureBox2, Resources2.StringTable.Get(10480));
			this.rightPictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.rightPictureBox1.Image = (System.Drawing.Image)(resources.GetObject(Resources2.StringTable.Get(10508)));
			this.rightPictureBox1.Location = new System.Drawing.Point(16, 24);
			this.rightPictureBox1.Name = Resources2.StringTable.Get(10546);
			this.rightPictureBox1.Size = new System.Drawing.Size(67, 64);
			this.rightPictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.rightPictureBox1.TabIndex = 0;
			this.rightPictureBox1.TabStop = false;
			this.toolTip.SetToolTip(this.rightPictureBox1, Resources2.StringTable.Get(10572));
			this.rightPictureBox2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.rightPictureBox2.Image = (System.Drawing.Image)(resources.GetObject(Resources2.StringTable.Get(10604)));
			this.rightPictureBox2.Location = new System.Drawing.Point(16, 94);
			this.rightPictureBox2.Name = Resources2.StringTable.Get(10642);
			this.rightPictureBox2.Size = new System.Drawing.Size(67, 64);
			this.rightPictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.rightPictureBox2.TabIndex = 0;
			this.rightPictureBox2.TabStop = false;
			this.toolTip.SetToolTip(this.rightPictureBox2, Resources2.StringTable.Get(10668));
			this.rightPictureBox7.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.rightPictureBox7.Image = (System.Drawing.Image)(resources.GetObject(Resources2.StringTable.Get(10700)));
			this.rightPictureBox7.Location = new System.Drawing.Point(16, 444);
			this.rightPictureBox7.Name = Resources2.StringTable.Get(10740);
			this.rightPictureBox7.Size = new System.Drawing.Size(67, 64);
			this.rightPictureBox7.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.rightPictureBox7.TabIndex = 0;
			this.rightPictureBox7.TabStop = false;
			this.toolTip.SetToolTip(this.rightPictureBox7, Resources2.StringTable.Get(10768));
			this.rightPictureBox6.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.rightPictureBox6.Image = (System.Drawing.Image)(resources.GetObject(Resources2.StringTable.Get(10802)));
			this.rightPictureBox6.Location = new System.Drawing.Point(16, 374);
			this.rightPictureBox6.Name = Resources2.StringTable.Get(10842);
			this.rightPictureBox6.Size = new System.Drawing.Size(67, 64);
			this.rightPictureBox6.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.rightPictureBox6.TabIndex = 0;
			this.rightPictureBox6.TabStop = false;
			this.toolTip.SetToolTip(this.rightPictureBox6, Resources2.StringTable.Get(10870));
			this.rightPictureBox5.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.rightPictureBox5.Image = (System.Drawing.Image)(resources.GetObject(Resources2.StringTable.Get(10902)));
			this.rightPictureBox5.Location = new System.Drawing.Point(16, 304);
			this.rightPictureBox5.Name = Resources2.StringTable.Get(10942);
			this.rightPictureBox5.Size = new System.Drawing.Size(67, 64);
			this.rightPictureBox5.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.rightPictureBox5.TabIndex = 0;
			this.rightPictureBox5.TabStop = false;
			this.toolTip.SetToolTip(this.rightPictureBox5, Resources2.StringTable.Get(10970));
			this.rightPictureBox3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.rightPictureBox3.Image = (System.Drawing.Image)(resources.GetObject(Resources2.StringTable.Get(11002)));
			this.rightPictureBox3.Location = new System.Drawing.Point(16, 164);
			this.rightPictureBox3.Name = Resources2.StringTable.Get(11042);
			this.rightPictureBox3.Size = new System.Drawing.Size(67, 64);
			this.rightPictureBox3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.rightPictureBox3.TabIndex = 0;
			this.rightPictureBox3.TabStop = false;
			this.toolTip.SetToolTip(this.rightPictureBox3, Resources2.StringTable.Get(11070));
			this.rightPictureBox4.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.rightPictureBox4.Image = (System.Drawing.Image)(resources.GetObject(Resources2.StringTable.Get(11110)));
			this.rightPictureBox4.Location = new System.Drawing.Point(16, 234);
			this.rightPictureBox4.Name = Resources2.StringTable.Get(11150);
			this.rightPictureBox4.Size = new System.Drawing.Size(67, 64);
			this.rightPictureBox4.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.rightPictureBox4.TabIndex = 0;
			this.rightPictureBox4.TabStop = false;
			this.toolTip.SetToolTip(this.rightPictureBox4, Resources2.StringTable.Get(11178));
			this.bottomGroupBox.BackColor = System.Drawing.SystemColors.Control;
			this.bottomGroupBox.Controls.Add(this.bottomPictureBox1);
			this.bottomGroupBox.Controls.Add(this.bottomLabel1);
			this.bottomGroupBox.Controls.Add(this.bottomLabel2);
			this.bottomGroupBox.Controls.Add(this.bottomPictureBox2);
			this.bottomGroupBox.Font = new System.Drawing.Font(Resources2.StringTable.Get(9808), 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			this.bottomGroupBox.ForeColor = System.Drawing.SystemColors.ControlText;
			this.bottomGroupBox.Location = new System.Drawing.Point(6, 353);
			this.bottomGroupBox.Name = Resources2.StringTable.Get(11214);
			this.bottomGroupBox.Size = new System.Drawing.Size(227, 178);
			this.bottomGroupBox.TabIndex = 0;
			this.bottomGroupBox.TabStop = false;
			this.bottomGroupBox.Text = Resources2.StringTable.Get(11236);
			this.bottomPictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.bottomPictureBox1.Image = (System.Drawing.Image)(resources.GetObject(Resources2.StringTable.Get(11268)));
			this.bottomPictureBox1.Location = new System.Drawing.Point(16, 28);
			this.bottomPictureBox1.Name = Resources2.StringTable.Get(11306);
			this.bottomPictureBox1.Size = new System.Drawing.Size(67, 64);
			this.bottomPictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.bottomPictureBox1.TabIndex = 2;
			this.bottomPictureBox1.TabStop = false;
			this.bottomLabel1.Font = new System.Drawing.Font(Resources2.StringTable.Get(9808), 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			this.bottomLabel1.ForeColor = System.Drawing.SystemColors.ControlText;
			this.bottomLabel1.Location = new System.Drawing.Point(99, 50);
			this.bottomLabel1.Name = Resources2.StringTable.Get(11332);
			this.bottomLabel1.Size = new System.Drawing.Size(100, 28);
			this.bottomLabel1.TabIndex = 1;
			this.bottomLabel1.Text = Resources2.StringTable.Get(11348);
			this.bottomLabel2.Font = new System.Drawing.Font(Resources2.StringTable.Get(9808), 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			this.bottomLabel2.ForeColor = System.Drawing.SystemColors.ControlText;
			this.bottomLabel2.Location = new System.Drawing.Point(99, 117);
			this.bottomLabel2.Name = Resources2.StringTable.Get(11356);
			this.bottomLabel2.Size = new System.Drawing.Size(122, 16);
			this.bottomLabel2.TabIndex = 1;
			this.bottomLabel2.Text = Resources2.StringTable.Get(11372);
			this.rightGroupBox.BackColor = System.Drawing.SystemColors.Control;
			this.rightGroupBox.Controls.Add(this.rightPictureBox6);
			this.rightGroupBox.Controls.Add(this.rightLabel6);
			this.rightGroupBox.Controls.Add(this.rightLabel1);
			this.rightGroupBox.Controls.Add(this.rightPictureBox1);
			this.rightGroupBox.Controls.Add(this.rightPictureBox5);
			this.rightGroupBox.Controls.Add(this.rightLabel5);
			this.rightGroupBox.Controls.Add(this.rightLabel2);
			this.rightGroupBox.Controls.Add(this.rightPictureBox2);
			this.rightGroupBox.Controls.Add(this.rightPictureBox7);
			this.rightGroupBox.Controls.Add(this.rightLabel7);
			this.rightGroupBox.Controls.Add(this.rightPictureBox4);
			this.rightGroupBox.Controls.Add(this.rightPictureBox3);
			this.rightGroupBox.Controls.Add(this.rightLabel4);
			this.rightGroupBox.Controls.Add(this.rightLabel3);

			this.rightGroupBox.Font = new System.Drawing.Font(Resources2.StringTable.Get(9808), 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			this.rightGroupBox.ForeColor = System.Drawing.SystemColors.ControlText;
			this.rightGroupBox.Location = new System.Drawing.Point(248, 7);
			this.rightGroupBox.Name = Resources2.StringTable.Get(11400);
			this.rightGroupBox.Size = new System.Drawing.Size(276, 524);
			this.rightGroupBox.TabIndex = 0;
			this.rightGroupBox.TabStop = false;
			this.rightGroupBox.Text = Resources2.StringTable.Get(11422);
			this.rightLabel6.Font = new System.Drawing.Font(Resources2.StringTable.Get(9808), 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			this.rightLabel6.ForeColor = System.Drawing.SystemColors.ControlText;
			this.rightLabel6.Location = new System.Drawing.Point(109, 396);
			this.rightLabel6.Name = Resources2.StringTable.Get(11452);
			this.rightLabel6.Size = new System.Drawing.Size(148, 28);
			this.rightLabel6.TabIndex = 1;
			this.rightLabel6.Text = Resources2.StringTable.Get(11470);
			this.rightLabel1.Font = new System.Drawing.Font(Resources2.StringTable.Get(9808), 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			this.rightLabel1.ForeColor = System.Drawing.SystemColors.ControlText;
			this.rightLabel1.Location = new System.Drawing.Point(108, 50);
			this.rightLabel1.Name = Resources2.StringTable.Get(11504);
			this.rightLabel1.Size = new System.Drawing.Size(139, 16);
			this.rightLabel1.TabIndex = 1;
			this.rightLabel1.Text = Resources2.StringTable.Get(11520);
			this.rightLabel5.Font = new System.Drawing.Font(Resources2.StringTable.Get(9808), 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			this.rightLabel5.ForeColor = System.Drawing.SystemColors.ControlText;
			this.rightLabel5.Location = new System.Drawing.Point(108, 323);
			this.rightLabel5.Name = Resources2.StringTable.Get(11560);
			this.rightLabel5.Size = new System.Drawing.Size(148, 27);
			this.rightLabel5.TabIndex = 1;
			this.rightLabel5.Text = Resources2.StringTable.Get(11578);
			this.rightLabel2.Font = new System.Drawing.Font(Resources2.StringTable.Get(9808), 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			this.rightLabel2.ForeColor = System.Drawing.SystemColors.ControlText;
			this.rightLabel2.Location = new System.Drawing.Point(108, 117);
			this.rightLabel2.Name = Resources2.StringTable.Get(11612);
			this.rightLabel2.Size = new System.Drawing.Size(148, 25);
			this.rightLabel2.TabIndex = 1;
			this.rightLabel2.Text = Resources2.StringTable.Get(11628);
			this.rightLabel7.Font = new System.Drawing.Font(Resources2.StringTable.Get(9808), 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			this.rightLabel7.ForeColor = System.Drawing.SystemColors.ControlText;
			this.rightLabel7.Location = new System.Drawing.Point(108, 463);
			this.rightLabel7.Name = Resources2.StringTable.Get(11660);
			this.rightLabel7.Size = new System.Drawing.Size(158, 28);
			this.rightLabel7.TabIndex = 1;
			this.rightLabel7.Text = Resources2.StringTable.Get(11678);
			this.rightLabel4.Font = new System.Drawing.Font(Resources2.StringTable.Get(9808), 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			this.rightLabel4.ForeColor = System.Drawing.SystemColors.ControlText;
			this.rightLabel4.Location = new System.Drawing.Point(107, 258);
			this.rightLabel4.Name = Resources2.StringTable.Get(11712);
			this.rightLabel4.Size = new System.Drawing.Size(159, 22);
			this.rightLabel4.TabIndex = 1;
			this.rightLabel4.Text = Resources2.StringTable.Get(11730);
			this.rightLabel3.Font = new System.Drawing.Font(Resources2.StringTable.Get(9808), 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			this.rightLabel3.ForeColor = System.Drawing.SystemColors.ControlText;
			this.rightLabel3.Location = new System.Drawing.Point(108, 188);
			this.rightLabel3.Name = Resources2.StringTable.Get(11770);
			this.rightLabel3.Size = new System.Drawing.Size(148, 24);
			this.rightLabel3.TabIndex = 1;
			this.rightLabel3.Text = Resources2.StringTable.Get(11788);

			base.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.Control;
			base.ClientSize = new System.Drawing.Size(530, 537);
			base.Controls.Add(this.leftGroupBox);
			base.Controls.Add(this.rightGroupBox);
			base.Controls.Add(this.bottomGroupBox);
			base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			base.KeyPreview = true;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = Resources2.StringTable.Get(11828);
			this.Text = Resources2.StringTable.Get(11858);
			base.MouseEnter += new System.EventHandler(MainForm_MouseEnter);
			base.KeyPress += new System.Windows.Forms.KeyPressEventHandler(MainForm_KeyPress);
			this.leftGroupBox.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)this.leftPictureBox1).EndInit();
			((System.ComponentModel.ISupportInitialize)this.leftPictureBox2).EndInit();
			((System.ComponentModel.ISupportInitialize)this.leftPictureBox3).EndInit();
			((System.ComponentModel.ISupportInitialize)this.leftPictureBox4).EndInit();
			((System.ComponentModel.ISupportInitialize)this.bottomPictureBox2).EndInit();
			((System.ComponentModel.ISupportInitialize)this.rightPictureBox1).EndInit();
			((System.ComponentModel.ISupportInitialize)this.rightPictureBox2).EndInit();
			((System.ComponentModel.ISupportInitialize)this.rightPictureBox7).EndInit();
			((System.ComponentModel.ISupportInitialize)this.rightPictureBox6).EndInit();
			((System.ComponentModel.ISupportInitialize)this.rightPictureBox5).EndInit();
			((System.ComponentModel.ISupportInitialize)this.rightPictureBox3).EndInit();
			((System.ComponentModel.ISupportInitialize)this.rightPictureBox4).EndInit();
			this.bottomGroupBox.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)this.bottomPictureBox1).EndInit();
			this.rightGroupBox.ResumeLayout(false);
			base.ResumeLayout(false);
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			// Only the managed path disposes the container; a finalizer call skips it.
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public MainForm()
		{
			this.InitializeComponent();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void MainForm_MouseEnter(object sender, System.EventArgs e)
		{
			// Taking focus makes key presses, previewed by the form because KeyPreview is on,
			// reach MainForm_KeyPress.
			this.Focus();
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void MainForm_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if (e.KeyChar == '\u001b')
			{
				this.Close();
			}
		}
	}
}
