/*
 * Shows a dialog that edits one image layer: its buttons parse the number typed in a text box,
 * then move, rotate, scale or mirror the layer and ask the main window to redraw. The check boxes
 * write display flags into the layer and reload it. The Start button begins a four-click pick
 * mode. It installs the form as an application message filter so the form sees mouse moves and
 * double-clicks on the main window's render panel. PickPoint records source and target points in
 * turn, in world coordinates, and after the fourth click ApplyPointTransform scales and moves the
 * layer to fit them. The filter is removed after the fourth pick, on Escape, or when the form
 * closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing.Drawing2D;
using System.Resources;
using Geometry2;
using App.Imaging;
using Viewport;
using Utilities;

namespace CalibrationTools
{
	/// <summary>
	/// Dialog for moving, rotating, scaling and mirroring an image layer.
	/// </summary>
	public class CalibrationForm : System.Windows.Forms.Form, System.Windows.Forms.IMessageFilter
	{
		private MilPoint targetPoint1;
		private MilPoint targetPoint2;
		private MilPoint sourcePoint1;
		private MilPoint sourcePoint2;
		/// <summary>
		/// End point of the rubber-band line currently drawn on screen, in render panel client
		/// coordinates; Point.Empty means no line is drawn, so nothing needs erasing.
		/// </summary>
		private Point lastMousePoint;
		/// <summary>
		/// Pick state: -1 when idle, otherwise 0 to 3 for the next double-click to record (source
		/// 1, target 1, source 2, target 2).
		/// </summary>
		private int pickStep;
		private GroupBox displacementGroup;
		private Button moveUpButton;
		private Button moveRightButton;
		private Button moveDownButton;
		private Button moveLeftButton;
		private ImageList buttonImages;
		private System.Windows.Forms.TextBox displacementTextBox;
		private System.ComponentModel.IContainer components;
		private GroupBox rotationGroup;
		private System.Windows.Forms.TextBox rotationTextBox;
		private Button rotateClockwiseButton;
		private Button rotateCounterClockwiseButton;
		private GroupBox scaleGroup;
		private Label scaleXLabel;
		private Label scaleYLabel;
		private Button scaleButton;
		private System.Windows.Forms.TextBox scaleXTextBox;
		private System.Windows.Forms.TextBox scaleYTextBox;
		private GroupBox pointsGroup;
		private Button startButton;
		public Label statusLabel;
		private Button defaultsButton;
		private GroupBox mirrorGroup;
		private Button mirrorHorizontalButton;
		private Button mirrorVerticalButton;
		private Label scaleXPercentLabel;
		private Label scaleYPercentLabel;
		private CheckBox disableCheckBox;
		private CheckBox dataCheckBox;
		private CheckBox selectionCheckBox;
		private CheckBox targetCheckBox;
		private CheckBox arrowCheckBox;
		public ImageLayer document;
		private GroupBox visualGroup;

		public struct NativePoint
		{
			public int X;
			public int Y;
		}

		public CalibrationForm(ImageLayer layer)
		{
			//
			// Required for Windows Form Designer support
			//
			pickStep = -1;
			// pickStep starts at -1 so double-clicks are ignored until Start is pressed.
			InitializeComponent();
			// The check boxes are loaded from the layer after InitializeComponent, overriding the
			// designer defaults. The layer is assigned after them, so their change handler writes
			// nothing back while they load.
			disableCheckBox.Checked = layer.IsFlipped;
			dataCheckBox.Checked = layer.Smooth;
			selectionCheckBox.Checked = layer.Antialias;
			targetCheckBox.Checked = layer.Clip;
			arrowCheckBox.Checked = layer.UseSharpen;
			document = layer;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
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
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CalibrationForm));
			this.displacementGroup = new System.Windows.Forms.GroupBox();
			this.displacementTextBox = new System.Windows.Forms.TextBox();
			this.moveUpButton = new System.Windows.Forms.Button();
			this.buttonImages = new System.Windows.Forms.ImageList(this.components);
			this.moveRightButton = new System.Windows.Forms.Button();
			this.moveDownButton = new System.Windows.Forms.Button();
			this.moveLeftButton = new System.Windows.Forms.Button();
			this.rotationGroup = new System.Windows.Forms.GroupBox();
			this.rotationTextBox = new System.Windows.Forms.TextBox();
			this.rotateClockwiseButton = new System.Windows.Forms.Button();
			this.rotateCounterClockwiseButton = new System.Windows.Forms.Button();
			this.scaleGroup = new System.Windows.Forms.GroupBox();
			this.scaleXPercentLabel = new System.Windows.Forms.Label();
			this.scaleButton = new System.Windows.Forms.Button();
			this.scaleXLabel = new System.Windows.Forms.Label();
			this.scaleXTextBox = new System.Windows.Forms.TextBox();
			this.scaleYLabel = new System.Windows.Forms.Label();
			this.scaleYTextBox = new System.Windows.Forms.TextBox();
			this.scaleYPercentLabel = new System.Windows.Forms.Label();
			this.pointsGroup = new System.Windows.Forms.GroupBox();
			this.statusLabel = new System.Windows.Forms.Label();
			this.startButton = new System.Windows.Forms.Button();
			this.defaultsButton = new System.Windows.Forms.Button();
			this.mirrorGroup = new System.Windows.Forms.GroupBox();
			this.mirrorHorizontalButton = new System.Windows.Forms.Button();
			this.mirrorVerticalButton = new System.Windows.Forms.Button();
			this.disableCheckBox = new System.Windows.Forms.CheckBox();
			this.dataCheckBox = new System.Windows.Forms.CheckBox();
			this.selectionCheckBox = new System.Windows.Forms.CheckBox();
			this.targetCheckBox = new System.Windows.Forms.CheckBox();
			this.arrowCheckBox = new System.Windows.Forms.CheckBox();
			this.visualGroup = new System.Windows.Forms.GroupBox();
			this.displacementGroup.SuspendLayout();
			this.rotationGroup.SuspendLayout();
			this.scaleGroup.SuspendLayout();
			this.pointsGroup.SuspendLayout();
			this.mirrorGroup.SuspendLayout();
			this.visualGroup.SuspendLayout();
			this.SuspendLayout();
			// 
			// displacementGroup
			// 
			this.displacementGroup.Controls.Add(this.displacementTextBox);
			this.displacementGroup.Controls.Add(this.moveUpButton);
			this.displacementGroup.Controls.Add(this.moveRightButton);
			this.displacementGroup.Controls.Add(this.moveDownButton);
			this.displacementGroup.Controls.Add(this.moveLeftButton);
			this.displacementGroup.Location = new System.Drawing.Point(5, 6);
			this.displacementGroup.Name = "LnKWnoX11tgqtQIfe1";
			this.displacementGroup.Size = new System.Drawing.Size(120, 104);
			this.displacementGroup.TabIndex = 0;
			this.displacementGroup.TabStop = false;
			this.displacementGroup.Text = "Displacement (mm)";
			// 
			// displacementTextBox
			// 
			this.displacementTextBox.Location = new System.Drawing.Point(40, 44);
			this.displacementTextBox.Name = "NrFaEy6KoOG";
			this.displacementTextBox.Size = new System.Drawing.Size(40, 20);
			this.displacementTextBox.TabIndex = 1;
			this.displacementTextBox.Text = "0";
			this.displacementTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.displacementTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.NumericTextBox_KeyPress);
			// 
			// moveUpButton
			// 
			this.moveUpButton.ImageIndex = 0;
			this.moveUpButton.ImageList = this.buttonImages;
			this.moveUpButton.Location = new System.Drawing.Point(48, 16);
			this.moveUpButton.Name = "WrpaOATw5s2T2zlZOh";
			this.moveUpButton.Size = new System.Drawing.Size(24, 24);
			this.moveUpButton.TabIndex = 0;
			this.moveUpButton.Click += new System.EventHandler(this.MoveUpButton_Click);
			// 
			// buttonImages
			// 
			this.buttonImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("H6daRViHxQZT4xrO7j.ImageStream")));
			this.buttonImages.TransparentColor = System.Drawing.Color.Transparent;
			this.buttonImages.Images.SetKeyName(0, "");
			this.buttonImages.Images.SetKeyName(1, "");
			this.buttonImages.Images.SetKeyName(2, "");
			this.buttonImages.Images.SetKeyName(3, "");
			this.buttonImages.Images.SetKeyName(4, "");
			this.buttonImages.Images.SetKeyName(5, "");
			this.buttonImages.Images.SetKeyName(6, "");
			this.buttonImages.Images.SetKeyName(7, "");
			// 
			// moveRightButton
			// 
			this.moveRightButton.ImageIndex = 1;
			this.moveRightButton.ImageList = this.buttonImages;
			this.moveRightButton.Location = new System.Drawing.Point(84, 44);
			this.moveRightButton.Name = "DwUHpbNXuYgXnwRfpf";
			this.moveRightButton.Size = new System.Drawing.Size(24, 24);
			this.moveRightButton.TabIndex = 0;
			this.moveRightButton.Click += new System.EventHandler(this.MoveRightButton_Click);
			// 
			// moveDownButton
			// 
			this.moveDownButton.ImageIndex = 3;
			this.moveDownButton.ImageList = this.buttonImages;
			this.moveDownButton.Location = new System.Drawing.Point(48, 68);
			this.moveDownButton.Name = "RfSwuWjwHUoJvMjafX";
			this.moveDownButton.Size = new System.Drawing.Size(24, 24);
			this.moveDownButton.TabIndex = 0;
			this.moveDownButton.Click += new System.EventHandler(this.MoveDownButton_Click);
			// 
			// moveLeftButton
			// 
			this.moveLeftButton.ImageIndex = 2;
			this.moveLeftButton.ImageList = this.buttonImages;
			this.moveLeftButton.Location = new System.Drawing.Point(12, 44);
			this.moveLeftButton.Name = "rsHf6396TaU16dLS7j";
			this.moveLeftButton.Size = new System.Drawing.Size(24, 24);
			this.moveLeftButton.TabIndex = 0;
			this.moveLeftButton.Click += new System.EventHandler(this.MoveLeftButton_Click);
			// 
			// rotationGroup
			// 
			this.rotationGroup.Controls.Add(this.rotationTextBox);
			this.rotationGroup.Controls.Add(this.rotateClockwiseButton);
			this.rotationGroup.Controls.Add(this.rotateCounterClockwiseButton);
			this.rotationGroup.Location = new System.Drawing.Point(131, 6);
			this.rotationGroup.Name = "ZCCdoqe3oDrzeqdOA3";
			this.rotationGroup.Size = new System.Drawing.Size(120, 56);
			this.rotationGroup.TabIndex = 1;
			this.rotationGroup.TabStop = false;
			this.rotationGroup.Text = "Rotation (deg)";
			// 
			// rotationTextBox
			// 
			this.rotationTextBox.Location = new System.Drawing.Point(40, 24);
			this.rotationTextBox.Name = "FYxkTBqBgrCwLUUTun";
			this.rotationTextBox.Size = new System.Drawing.Size(40, 20);
			this.rotationTextBox.TabIndex = 0;
			this.rotationTextBox.Text = "45";
			this.rotationTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.rotationTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.NumericTextBox_KeyPress);
			// 
			// rotateClockwiseButton
			// 
			this.rotateClockwiseButton.ImageIndex = 5;
			this.rotateClockwiseButton.ImageList = this.buttonImages;
			this.rotateClockwiseButton.Location = new System.Drawing.Point(88, 24);
			this.rotateClockwiseButton.Name = "LrPmUUaoOsL6SE3Lc3";
			this.rotateClockwiseButton.Size = new System.Drawing.Size(24, 24);
			this.rotateClockwiseButton.TabIndex = 0;
			this.rotateClockwiseButton.Click += new System.EventHandler(this.RotateClockwiseButton_Click);
			// 
			// rotateCounterClockwiseButton
			// 
			this.rotateCounterClockwiseButton.ImageIndex = 4;
			this.rotateCounterClockwiseButton.ImageList = this.buttonImages;
			this.rotateCounterClockwiseButton.Location = new System.Drawing.Point(8, 24);
			this.rotateCounterClockwiseButton.Name = "kcVfOk2hRYssn3ddJA";
			this.rotateCounterClockwiseButton.Size = new System.Drawing.Size(24, 24);
			this.rotateCounterClockwiseButton.TabIndex = 0;
			this.rotateCounterClockwiseButton.Click += new System.EventHandler(this.RotateCounterClockwiseButton_Click);
			// 
			// scaleGroup
			// 
			this.scaleGroup.Controls.Add(this.scaleXPercentLabel);
			this.scaleGroup.Controls.Add(this.scaleButton);
			this.scaleGroup.Controls.Add(this.scaleXLabel);
			this.scaleGroup.Controls.Add(this.scaleXTextBox);
			this.scaleGroup.Controls.Add(this.scaleYLabel);
			this.scaleGroup.Controls.Add(this.scaleYTextBox);
			this.scaleGroup.Controls.Add(this.scaleYPercentLabel);
			this.scaleGroup.Location = new System.Drawing.Point(256, 6);
			this.scaleGroup.Name = "dNxE1wRFIEyvnBgwWE";
			this.scaleGroup.Size = new System.Drawing.Size(125, 68);
			this.scaleGroup.TabIndex = 2;
			this.scaleGroup.TabStop = false;
			this.scaleGroup.Text = "Scale";
			// 
			// scaleXPercentLabel
			// 
			this.scaleXPercentLabel.Location = new System.Drawing.Point(52, 19);
			this.scaleXPercentLabel.Name = "mbMVu7QlLXJt2pcr0n";
			this.scaleXPercentLabel.Size = new System.Drawing.Size(16, 23);
			this.scaleXPercentLabel.TabIndex = 3;
			this.scaleXPercentLabel.Text = "%";
			// 
			// scaleButton
			// 
			this.scaleButton.Location = new System.Drawing.Point(72, 27);
			this.scaleButton.Name = "XOobEMaTNjRI7SFsb1";
			this.scaleButton.Size = new System.Drawing.Size(44, 20);
			this.scaleButton.TabIndex = 2;
			this.scaleButton.Text = "Scale";
			this.scaleButton.Click += new System.EventHandler(this.ScaleButton_Click);
			// 
			// scaleXLabel
			// 
			this.scaleXLabel.Location = new System.Drawing.Point(4, 19);
			this.scaleXLabel.Name = "BvcXZYaozEusxMlpTk";
			this.scaleXLabel.Size = new System.Drawing.Size(16, 16);
			this.scaleXLabel.TabIndex = 1;
			this.scaleXLabel.Text = "X";
			// 
			// scaleXTextBox
			// 
			this.scaleXTextBox.Location = new System.Drawing.Point(20, 15);
			this.scaleXTextBox.Name = "OMAILkXT0eAdJGSZuO";
			this.scaleXTextBox.Size = new System.Drawing.Size(32, 20);
			this.scaleXTextBox.TabIndex = 0;
			this.scaleXTextBox.Text = "100";
			this.scaleXTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.NumericTextBox_KeyPress);
			// 
			// scaleYLabel
			// 
			this.scaleYLabel.Location = new System.Drawing.Point(4, 43);
			this.scaleYLabel.Name = "UQMoQJItiDJLtd1xxM";
			this.scaleYLabel.Size = new System.Drawing.Size(16, 16);
			this.scaleYLabel.TabIndex = 1;
			this.scaleYLabel.Text = "Y";
			// 
			// scaleYTextBox
			// 
			this.scaleYTextBox.Location = new System.Drawing.Point(20, 39);
			this.scaleYTextBox.Name = "SjoaaPauatricrhc0n";
			this.scaleYTextBox.Size = new System.Drawing.Size(32, 20);
			this.scaleYTextBox.TabIndex = 0;
			this.scaleYTextBox.Text = "100";
			this.scaleYTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.NumericTextBox_KeyPress);
			// 
			// scaleYPercentLabel
			// 
			this.scaleYPercentLabel.Location = new System.Drawing.Point(52, 43);
			this.scaleYPercentLabel.Name = "JdvrY5SWggEJn8NxiE";
			this.scaleYPercentLabel.Size = new System.Drawing.Size(16, 23);
			this.scaleYPercentLabel.TabIndex = 3;
			this.scaleYPercentLabel.Text = "%";
			// 
			// pointsGroup
			// 
			this.pointsGroup.Controls.Add(this.statusLabel);
			this.pointsGroup.Controls.Add(this.startButton);
			this.pointsGroup.Location = new System.Drawing.Point(5, 116);
			this.pointsGroup.Name = "QZiQKGoK3F0j7w4gv4";
			this.pointsGroup.Size = new System.Drawing.Size(246, 81);
			this.pointsGroup.TabIndex = 3;
			this.pointsGroup.TabStop = false;
			this.pointsGroup.Text = "Mirror points *";
			// 
			// statusLabel
			// 
			this.statusLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.statusLabel.Location = new System.Drawing.Point(88, 16);
			this.statusLabel.Name = "pLIqNjOB6Xd6hE0uK9";
			this.statusLabel.Size = new System.Drawing.Size(150, 52);
			this.statusLabel.TabIndex = 1;
			this.statusLabel.Text = "Press here to start the selection process...";
			// 
			// startButton
			// 
			this.startButton.Location = new System.Drawing.Point(6, 19);
			this.startButton.Name = "dKvhfXaltbdwvbs4hK";
			this.startButton.Size = new System.Drawing.Size(74, 24);
			this.startButton.TabIndex = 0;
			this.startButton.Text = "Start";
			this.startButton.Click += new System.EventHandler(this.StartButton_Click);
			// 
			// defaultsButton
			// 
			this.defaultsButton.Location = new System.Drawing.Point(255, 173);
			this.defaultsButton.Name = "NIBzFhkNILYFn8vcZo";
			this.defaultsButton.Size = new System.Drawing.Size(126, 24);
			this.defaultsButton.TabIndex = 4;
			this.defaultsButton.Text = "Default values";
			this.defaultsButton.Click += new System.EventHandler(this.DefaultsButton_Click);
			// 
			// mirrorGroup
			// 
			this.mirrorGroup.Controls.Add(this.mirrorHorizontalButton);
			this.mirrorGroup.Controls.Add(this.mirrorVerticalButton);
			this.mirrorGroup.Location = new System.Drawing.Point(130, 62);
			this.mirrorGroup.Name = "vjgctwoyZ8tZ3eeC7I";
			this.mirrorGroup.Size = new System.Drawing.Size(120, 48);
			this.mirrorGroup.TabIndex = 5;
			this.mirrorGroup.TabStop = false;
			this.mirrorGroup.Text = "Mirror";
			// 
			// mirrorHorizontalButton
			// 
			this.mirrorHorizontalButton.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.mirrorHorizontalButton.ImageIndex = 6;
			this.mirrorHorizontalButton.ImageList = this.buttonImages;
			this.mirrorHorizontalButton.Location = new System.Drawing.Point(28, 17);
			this.mirrorHorizontalButton.Name = "dFpkU4owGB0qeeQzvl";
			this.mirrorHorizontalButton.Size = new System.Drawing.Size(24, 24);
			this.mirrorHorizontalButton.TabIndex = 0;
			this.mirrorHorizontalButton.Click += new System.EventHandler(this.MirrorHorizontalButton_Click);
			// 
			// mirrorVerticalButton
			// 
			this.mirrorVerticalButton.ImageIndex = 7;
			this.mirrorVerticalButton.ImageList = this.buttonImages;
			this.mirrorVerticalButton.Location = new System.Drawing.Point(68, 17);
			this.mirrorVerticalButton.Name = "dCGZv7FCd2Y9JKgAqE";
			this.mirrorVerticalButton.Size = new System.Drawing.Size(24, 24);
			this.mirrorVerticalButton.TabIndex = 0;
			this.mirrorVerticalButton.Click += new System.EventHandler(this.MirrorVerticalButton_Click);
			// 
			// disableCheckBox
			// 
			this.disableCheckBox.BackColor = System.Drawing.SystemColors.Control;
			this.disableCheckBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.disableCheckBox.ForeColor = System.Drawing.Color.Gray;
			this.disableCheckBox.Location = new System.Drawing.Point(69, 40);
			this.disableCheckBox.Name = "bv5Myrg7e91nxa0Lt3";
			this.disableCheckBox.Size = new System.Drawing.Size(56, 22);
			this.disableCheckBox.TabIndex = 6;
			this.disableCheckBox.Text = "Disable";
			this.disableCheckBox.UseVisualStyleBackColor = false;
			this.disableCheckBox.CheckedChanged += new System.EventHandler(this.VisualCheckBox_CheckedChanged);
			// 
			// dataCheckBox
			// 
			this.dataCheckBox.BackColor = System.Drawing.SystemColors.Control;
			this.dataCheckBox.Checked = true;
			this.dataCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.dataCheckBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.dataCheckBox.ForeColor = System.Drawing.Color.Red;
			this.dataCheckBox.Location = new System.Drawing.Point(6, 18);
			this.dataCheckBox.Name = "PsyM8F0raTRN5eYGCl";
			this.dataCheckBox.Size = new System.Drawing.Size(56, 22);
			this.dataCheckBox.TabIndex = 6;
			this.dataCheckBox.Text = "Data";
			this.dataCheckBox.UseVisualStyleBackColor = false;
			this.dataCheckBox.CheckedChanged += new System.EventHandler(this.VisualCheckBox_CheckedChanged);
			// 
			// selectionCheckBox
			// 
			this.selectionCheckBox.BackColor = System.Drawing.SystemColors.Control;
			this.selectionCheckBox.Checked = true;
			this.selectionCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.selectionCheckBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.selectionCheckBox.ForeColor = System.Drawing.Color.Lime;
			this.selectionCheckBox.Location = new System.Drawing.Point(6, 40);
			this.selectionCheckBox.Name = "CLLJljOZQ8QtEulmjw";
			this.selectionCheckBox.Size = new System.Drawing.Size(63, 22);
			this.selectionCheckBox.TabIndex = 6;
			this.selectionCheckBox.Text = "Selection";
			this.selectionCheckBox.UseVisualStyleBackColor = false;
			this.selectionCheckBox.CheckedChanged += new System.EventHandler(this.VisualCheckBox_CheckedChanged);
			// 
			// targetCheckBox
			// 
			this.targetCheckBox.BackColor = System.Drawing.SystemColors.Control;
			this.targetCheckBox.Checked = true;
			this.targetCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.targetCheckBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.targetCheckBox.ForeColor = System.Drawing.Color.Blue;
			this.targetCheckBox.Location = new System.Drawing.Point(6, 62);
			this.targetCheckBox.Name = "XEebRJti9PCohnqkiK";
			this.targetCheckBox.Size = new System.Drawing.Size(56, 22);
			this.targetCheckBox.TabIndex = 6;
			this.targetCheckBox.Text = "Target";
			this.targetCheckBox.UseVisualStyleBackColor = false;
			this.targetCheckBox.CheckedChanged += new System.EventHandler(this.VisualCheckBox_CheckedChanged);
			// 
			// arrowCheckBox
			// 
			this.arrowCheckBox.Location = new System.Drawing.Point(69, 19);
			this.arrowCheckBox.Name = "yIgEFgHoM3EJTNXZcd";
			this.arrowCheckBox.Size = new System.Drawing.Size(56, 22);
			this.arrowCheckBox.TabIndex = 7;
			this.arrowCheckBox.Text = "Arrow";
			this.arrowCheckBox.CheckedChanged += new System.EventHandler(this.VisualCheckBox_CheckedChanged);
			// 
			// visualGroup
			// 
			this.visualGroup.Controls.Add(this.selectionCheckBox);
			this.visualGroup.Controls.Add(this.arrowCheckBox);
			this.visualGroup.Controls.Add(this.targetCheckBox);
			this.visualGroup.Controls.Add(this.disableCheckBox);
			this.visualGroup.Controls.Add(this.dataCheckBox);
			this.visualGroup.Location = new System.Drawing.Point(255, 76);
			this.visualGroup.Name = "uOdAbw2nuLb7irjLow";
			this.visualGroup.Size = new System.Drawing.Size(127, 91);
			this.visualGroup.TabIndex = 8;
			this.visualGroup.TabStop = false;
			this.visualGroup.Text = "Visual";
			// 
			// CalibrationForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(387, 203);
			this.Controls.Add(this.visualGroup);
			this.Controls.Add(this.mirrorGroup);
			this.Controls.Add(this.defaultsButton);
			this.Controls.Add(this.pointsGroup);
			this.Controls.Add(this.scaleGroup);
			this.Controls.Add(this.rotationGroup);
			this.Controls.Add(this.displacementGroup);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("sZ1LT0zceiaLKPV88Y.Icon")));
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "xM2ZAA2NKcXBUASqRA";
			this.Text = "Transform";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.CalibrationForm_Closing);
			this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.CalibrationForm_KeyPress);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CalibrationForm_FormClosing);
			this.displacementGroup.ResumeLayout(false);
			this.displacementGroup.PerformLayout();
			this.rotationGroup.ResumeLayout(false);
			this.rotationGroup.PerformLayout();
			this.scaleGroup.ResumeLayout(false);
			this.scaleGroup.PerformLayout();
			this.pointsGroup.ResumeLayout(false);
			this.mirrorGroup.ResumeLayout(false);
			this.visualGroup.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void NumericTextBox_KeyPress(object sender,System.Windows.Forms.KeyPressEventArgs e)
		{
			// Lets through digits, backspace (8), '.', '-' and ','; any other key is marked
			// handled, so it is not typed, and a beep plays. Malformed text such as "1..2" can
			// still be entered; the click handlers then fail to parse it and change nothing.
			if(e.KeyChar<'0' || e.KeyChar>'9') 
			{
				if(e.KeyChar!=8 && e.KeyChar!='.' && e.KeyChar!='-' && e.KeyChar!=',') 
				{ 
					e.Handled=true;
					System.Media.SystemSounds.Beep.Play();
				}
			}
		}

		private void MoveUpButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				// A comma is turned into a dot before parsing, so "2,5" moves by 2.5. Any
				// exception, including a parse failure, is caught below and leaves the layer
				// unchanged. Up passes the value as a positive Y offset.
				document.TranslateBy(0.0,(double) Double.Parse(displacementTextBox.Text.Replace(',', '.'),AppHelper.NumberFormat));
				AppHelper.MainWindow.RefreshView(true, true);

			}
			catch(Exception)
			{
			}
		}
		
		private void MoveRightButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				document.TranslateBy((double) Double.Parse(displacementTextBox.Text.Replace(',', '.'),AppHelper.NumberFormat), 0.0);
				AppHelper.MainWindow.RefreshView(true, true);

			}
			catch(Exception)
			{
			}
		}
		
		private void MoveDownButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Down is the same offset as Up, negated on Y.
				document.TranslateBy(0.0, -1.0 * (double) Double.Parse(displacementTextBox.Text.Replace(',', '.'),AppHelper.NumberFormat));
				AppHelper.MainWindow.RefreshView(true, true);

			}
			catch(Exception)
			{
			}
		}
		
		private void MoveLeftButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Left negates the value on X, mirroring the Right button.
				document.TranslateBy(-1.0 * (double) Double.Parse(displacementTextBox.Text.Replace(',', '.'),AppHelper.NumberFormat), 0.0);
				AppHelper.MainWindow.RefreshView(true, true);

			}
			catch(Exception)
			{
			}
		}
		
		private void RotateClockwiseButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				// The clockwise button passes the typed angle negated, so a positive Rotate
				// argument is the counter-clockwise direction.
				document.Rotate(-1.0 * (double) Double.Parse(rotationTextBox.Text.Replace(',', '.'),AppHelper.NumberFormat));
				AppHelper.MainWindow.RefreshView(true, true);

			}
			catch(Exception)
			{
			}
		}
		
		private void RotateCounterClockwiseButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				document.Rotate((double) Double.Parse(rotationTextBox.Text.Replace(',', '.'),AppHelper.NumberFormat));
				AppHelper.MainWindow.RefreshView(true, true);

			}
			catch(Exception)
			{
			}
		}

		private void ScaleButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Percent fields become factors: 150 gives 1.5 and 100 gives 1.0, which leaves
				// that axis unchanged.
				document.Scale((double) Double.Parse(scaleXTextBox.Text.Replace(',', '.'),AppHelper.NumberFormat) / 100.0, (double) Double.Parse(scaleYTextBox.Text.Replace(',', '.'), AppHelper.NumberFormat) / 100.0);
				AppHelper.MainWindow.RefreshView(true, true);

			}
			catch(Exception)
			{
			}
		}
		
		private void StartButton_Click(object sender, System.EventArgs e)
		{
			statusLabel.Text="Press on the first point of the mirroring axis...";
			// The picking starts here; the status text guides the user through each of the four
			// double-clicks.
			pickStep=0;
			// From now until the fourth pick, Escape or closing, every application message passes
			// through PreFilterMessage.
			Application.AddMessageFilter(this);
		}

		private void CalibrationForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Sets pickStep back to idle, so the filter ignores any double-click that still
			// arrives.
			pickStep=-1;
		}

		/// <summary>
		/// Scales the layer so the distance between the two picked points matches the distance
		/// between the two targets on each axis, then moves it so the first point lands on its
		/// target. Example: targets 20 apart in X and sources 10 apart give an X factor of 2. If
		/// the two source points share an X or Y, that axis keeps its scale.
		/// </summary>
		private void ApplyPointTransform()
		{
			double a1=(targetPoint1.X-targetPoint2.X);
			double b1=(targetPoint1.Y-targetPoint2.Y);
			double a2=(sourcePoint1.X-sourcePoint2.X);
			double b2=(sourcePoint1.Y-sourcePoint2.Y);
			double scaleX=(a2!=0) ? a1/a2 : 1.0;
			double scaleY=(b2!=0) ? b1/b2 : 1.0;

			document.Scale(scaleX,scaleY);

			// The source points are scaled about the origin with the same factors, giving where
			// point 1 lies after scaling. For example, source 1 at X = 5 with a factor of 2 lands
			// at 10; a target at 12 then needs a move of 2.
			Matrix matrix = new Matrix();
			matrix.Scale((float)scaleX,(float)scaleY);
			PointF[] points = new PointF[2];
			points[0]=sourcePoint1.ToPointF();
			points[1]=sourcePoint2.ToPointF();
			matrix.TransformPoints(points);
			sourcePoint1.SetFromPointF(points[0]);
			sourcePoint2.SetFromPointF(points[1]);

			document.TranslateBy(targetPoint1.X-sourcePoint1.X,targetPoint1.Y-sourcePoint1.Y);

			AppHelper.MainWindow.RefreshView(true, true);
		}

		private void PickPoint(int x, int y)
		{
			ViewTransform transform=AppHelper.MainWindow.Document.CoordinatesForRendering;
			if(pickStep==0) 
			{
				// Clicks are in render panel client pixels and are converted to world coordinates
				// through the main document's current view transform.
				sourcePoint1=new MilPoint(transform.ScreenToWorldX(x),transform.ScreenToWorldY( y));
				pickStep++;
				// Clearing the stored end point stops PreFilterMessage from XOR-erasing a line
				// that was never drawn from the new anchor.
				lastMousePoint=Point.Empty;
				statusLabel.Text="Press on the second point of the mirroring axis...";
				AppHelper.MainWindow.RefreshView(false,false);
				return;
			}
			if(pickStep==1) 
			{
				targetPoint1=new MilPoint(transform.ScreenToWorldX(x),transform.ScreenToWorldY( y));
				pickStep++;
				statusLabel.Text="Press on the reference point of the mirrored shape...";
				AppHelper.MainWindow.RefreshView(false,false);
				return;
			}
			if(pickStep==2) 
			{
				sourcePoint2=new MilPoint(transform.ScreenToWorldX(x),transform.ScreenToWorldY( y));
				pickStep++;
				lastMousePoint=Point.Empty;
				statusLabel.Text="Press on the mirrored reference point...";
				AppHelper.MainWindow.RefreshView(false,false);
				return;
			}
			if(pickStep==3) 
			{
				targetPoint2=new MilPoint(transform.ScreenToWorldX(x),transform.ScreenToWorldY( y));
				// All four points are set at this step, so the transform works from a complete
				// set.
				ApplyPointTransform();

				pickStep=-1;
				AppHelper.MainWindow.RefreshView(false,false);
				// The points are cleared and the filter is removed so the next Start begins a new
				// pick.
				sourcePoint1=MilPoint.Origin;
				sourcePoint2=MilPoint.Origin;
				targetPoint1=MilPoint.Origin;
				targetPoint2=MilPoint.Origin;
				statusLabel.Text="Press here to start the selection process...";

				Application.RemoveMessageFilter(this);
				return;
			}
		}

		private void DefaultsButton_Click(object sender, System.EventArgs e)
		{
			// The check box changes below each fire VisualCheckBox_CheckedChanged, which writes
			// the flags into the layer and reloads it. Setting a box to its current value does not
			// fire the event.
			document.Reset();
			disableCheckBox.Checked=false;
			dataCheckBox.Checked=true;
			selectionCheckBox.Checked=true;
			targetCheckBox.Checked=true;

			AppHelper.MainWindow.RefreshView(true, true);
		}

		private void MirrorHorizontalButton_Click(object sender, System.EventArgs e)
		{
			document.Scale(-1.0, 1.0);
			AppHelper.MainWindow.RefreshView(true, true);
		}

		private void MirrorVerticalButton_Click(object sender, System.EventArgs e)
		{
			document.Scale(1.0, -1.0);
			AppHelper.MainWindow.RefreshView(true, true);
		}

		private void VisualCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			// While Disable is checked, the Data, Selection and Target boxes are greyed out; Arrow
			// stays editable.
			if(disableCheckBox.Checked) 
			{
				dataCheckBox.Enabled=false;
				selectionCheckBox.Enabled=false;
				targetCheckBox.Enabled=false;
			}
			else
			{
				dataCheckBox.Enabled=true;
				selectionCheckBox.Enabled=true;
				targetCheckBox.Enabled=true;
			}
			// This handler also fires while the constructor sets the check boxes; the layer is
			// not assigned yet there, so only the enabled states follow.
			if(document!=null)
			{
				// All five flags are written together and the layer is reloaded under a wait
				// cursor, because Reload can take visible time.
				this.Cursor=Cursors.WaitCursor;
				document.IsFlipped=disableCheckBox.Checked;
				document.Smooth=dataCheckBox.Checked;
				document.Antialias=selectionCheckBox.Checked;
				document.Clip=targetCheckBox.Checked;
				document.UseSharpen=arrowCheckBox.Checked;
				document.Reload();
				AppHelper.MainWindow.RefreshView(true, true);
				this.Cursor=Cursors.Default;
			}
		}

		public bool PreFilterMessage(ref Message m)
		{
			// Only messages sent to the render panel are examined; the method always returns
			// false, so the panel still handles every message itself.
			if(m.HWnd==AppHelper.MainWindow.RenderPanel.Handle)
			{
				// 0x0200 is the Win32 mouse-move message; the rubber band is drawn only while
				// waiting for a target point (steps 1 and 3), anchored at the matching source
				// point.
				if(m.Msg==0x0200)
				{
					if(pickStep==1 || pickStep==3)
					{
						ViewTransform transform=AppHelper.MainWindow.Document.CoordinatesForRendering;
						MilPoint anchor;
						if(pickStep==1) anchor=sourcePoint1;
						else anchor=sourcePoint2;
						Control canvas=AppHelper.MainWindow.RenderPanel;
						// A reversible line XORs with the screen, so drawing the same line a
						// second time erases it; this lets the rubber band be moved without
						// redrawing the canvas.
						Point from=canvas.PointToScreen(new Point((int) transform.WorldToScreenX(anchor.X),(int) transform.WorldToScreenY(anchor.Y)));
						if(lastMousePoint!=Point.Empty)
						{
							ControlPaint.DrawReversibleLine(from,canvas.PointToScreen(lastMousePoint),Color.Black);
						}
						// LParam packs the cursor position in client coordinates: X in the low 16
						// bits and Y in the high bits.
						int X=(int)m.LParam & 0xffff;
						int Y=(int)m.LParam >> 16;
						ControlPaint.DrawReversibleLine(from,canvas.PointToScreen(new Point(X,Y)),Color.Black);
						lastMousePoint=new Point(X,Y);
					}
					return false;
				}
				// 0x0203 is the Win32 left-button double-click message; it records the next point
				// while a pick is in progress.
				if(m.Msg==0x0203)
				{
					int X=(int)m.LParam & 0xffff;
					int Y=(int)m.LParam >> 16;
					if(pickStep>=0)  PickPoint(X,Y);
					return false;
				}
				// 0x000F is the Win32 paint message; a repaint clears the XOR line, so the stored
				// end point is dropped to avoid XOR-ing it back on.
				if(m.Msg==0x000F)
				{
					lastMousePoint=Point.Empty;
					return false;

				}
				return false;
			}
			return false;
		}

		private void CalibrationForm_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// KeyPreview is on, so the form gets key presses before its controls; 27 is Escape,
			// which ends picking and closes the dialog.
			if(e.KeyChar==27)
			{
				Application.RemoveMessageFilter(this);
				Close();
			}
		}

		private void CalibrationForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			// Removes the filter so the render panel's messages stop reaching a closed form.
			Application.RemoveMessageFilter(this);
		}
	}
}
