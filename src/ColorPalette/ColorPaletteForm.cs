/*
 * Shows a dialog for editing two 256-entry colour palettes taken from the drawing document, plus
 * the drawing background colour and background style. The layer list edits document.UserLayers and
 * the aperture list edits document.DefaultLayers; in each list the row index is the palette index.
 * A radio pair picks which list is active and writes the choice to AppHelper.Selection as a
 * ColorMode. Colour edits go straight into the palette objects as they happen, with no separate
 * apply step in this form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DrawingLayers;
using Palettes;
using Utilities;
namespace ColorPalette
{
	public class ColorPaletteForm : Form
	{
		/// <summary>
		/// Edited by the layer list; row i shows GetColor(i).
		/// </summary>
		private ColorPalette2 layerColors;
		/// <summary>
		/// Edited by the aperture list; row i shows GetColor(i).
		/// </summary>
		private ColorPalette2 apertureColors;
		private DrawingDocument document;
		private IContainer components;
		private System.Windows.Forms.ListView layerListView;
		private ColumnHeader layerNameColumn;
		private ColumnHeader layerColorColumn;
		private Button layerColorButton;
		private ColorDialog colorDialog;
		private Button defaultsButton;
		private GroupBox layerSelectedGroupBox;
		private Button layerDefaultButton;
		private GroupBox backgroundGroupBox;
		private Panel backgroundPanel;
		private Button backgroundResetButton;
		private Button backgroundPickButton;
		private Panel layerDefaultPanel;
		private Panel layerColorPanel;
		private System.Windows.Forms.ListView apertureListView;
		private ColumnHeader apertureColorColumn;
		private ColumnHeader apertureNameColumn;
		private ToolTip toolTip;
		private RadioButton cleanBackgroundRadioButton;
		private RadioButton draftBackgroundRadioButton;
		private GroupBox layersGroupBox;
		private GroupBox aperturesGroupBox;
		private GroupBox apertureSelectedGroupBox;
		private Panel apertureDefaultPanel;
		private Panel apertureColorPanel;
		private Button apertureDefaultButton;
		private Button apertureColorButton;
		private RadioButton applyToLayersRadioButton;
		private RadioButton applyToAperturesRadioButton;
		public ColorPaletteForm(DrawingDocument document)
		{
			this.document = document;
			layerColors = document.UserLayers;
			apertureColors = document.DefaultLayers;
			// The colorDialog assigned next replaces the one built in InitializeComponent and
			// opens with the custom-colour section expanded.
			InitializeComponent();
			colorDialog = new ColorDialog();
			colorDialog.AnyColor = true;
			colorDialog.AllowFullOpen = true;
			colorDialog.FullOpen = true;
			// The designer already checks the layers button before its handler is attached, so in
			// Default mode nothing fires. Otherwise, checking the apertures button unchecks the
			// layers button, which raises ApplyToLayersRadioButton_CheckedChanged. That swaps
			// which group box is enabled and writes ColorMode.Layer back.
			if (AppHelper.Selection.GetColorMode() == ColorPalette2.ColorMode.Default)
			{
				applyToLayersRadioButton.Checked = true;
			}
			else
			{
				applyToAperturesRadioButton.Checked = true;
			}
			FillLayerList();
			FillApertureList();
		}

		private void ColorPaletteForm_Load(object sender, EventArgs e)
		{
			backgroundPanel.BackColor = AppHelper.BackColor;
			// Setting these raises CleanBackgroundRadioButton_CheckedChanged, which only writes
			// the same stored value back.
			cleanBackgroundRadioButton.Checked = AppHelper.Selection.GetCleanBackground();
			draftBackgroundRadioButton.Checked = !AppHelper.Selection.GetCleanBackground();
		}

		/// <summary>
		/// Rebuilds all 256 rows, so any selection is lost. Every row's background is
		/// AppHelper.TextColor and its text is drawn in the palette colour. The first column has
		/// width 0, so only the name column is seen. Labels are 1-based: index 0 shows the resource
		/// prefix followed by 1.
		/// </summary>
		private void FillLayerList()
		{
			layerListView.Items.Clear();
			for (int i = 0; i < 256; i++)
			{
				Color color = layerColors.GetColor(i);
				ListViewItem listViewItem = new ListViewItem("");
				listViewItem.SubItems.Add(Resources2.StringTable.Get(36986) + (i + 1));
				listViewItem.BackColor = AppHelper.TextColor;
				listViewItem.ForeColor = color;
				layerListView.Items.Add(listViewItem);
			}
		}

		private void FillApertureList()
		{
			apertureListView.Items.Clear();
			for (int i = 0; i < 256; i++)
			{
				Color color = apertureColors.GetColor(i);
				ListViewItem listViewItem = new ListViewItem("");
				// An empty document name falls back to the same numbered label used for layers.
				string text = document.GetNameAt(i);
				if (text == "")
				{
					text = Resources2.StringTable.Get(36986) + (i + 1);
				}
				listViewItem.SubItems.Add(text);
				listViewItem.BackColor = AppHelper.TextColor;
				listViewItem.ForeColor = color;
				apertureListView.Items.Add(listViewItem);
			}
		}

		private void LayerListView_SelectedIndexChanged(object sender, EventArgs e)
		{
			// MultiSelect is off, so the count is 0 or 1. The top swatch shows the current colour.
			// The lower swatch shows GenerateColor for that index, the colour the Default button
			// would restore.
			if (layerListView.SelectedItems.Count == 1)
			{
				layerColorButton.Enabled = true;
				layerDefaultButton.Enabled = true;
				layerColorPanel.BackColor = layerListView.SelectedItems[0].ForeColor;
				layerDefaultPanel.BackColor = layerColors.GenerateColor(layerListView.SelectedIndices[0]);
			}
			else
			{
				layerColorButton.Enabled = false;
				layerDefaultButton.Enabled = false;
				layerColorPanel.BackColor = BackColor;
				layerDefaultPanel.BackColor = BackColor;
			}
		}

		/// <summary>
		/// One handler serves both Color buttons and branches on sender. A choice equal to white or
		/// to the row background TextColor is refused, because a row drawn in TextColor would not
		/// show against its own background. On an accepted choice the list row, the palette and the
		/// swatch are all updated together.
		/// </summary>
		private void ColorButton_Click(object sender, System.EventArgs e)
		{
			if (sender == layerColorButton && layerListView.SelectedItems.Count == 1)
			{
				Color color = layerListView.SelectedItems[0].ForeColor;
				colorDialog.Color = color;
				if (colorDialog.ShowDialog(this) == DialogResult.OK)
				{
					if (colorDialog.Color == Color.White || colorDialog.Color == AppHelper.TextColor)
					{
						MessageBox.Show(Resources2.StringTable.Get(37002), Resources2.StringTable.Get(11936), MessageBoxButtons.OK, MessageBoxIcon.Hand);
					}
					else
					{
						layerListView.SelectedItems[0].ForeColor = colorDialog.Color;
						layerColors.SetColor(layerListView.SelectedIndices[0], colorDialog.Color);
						layerColorPanel.BackColor = colorDialog.Color;
					}
				}
			}
			if (sender == apertureColorButton && apertureListView.SelectedItems.Count == 1)
			{
				Color color2 = apertureListView.SelectedItems[0].ForeColor;
				colorDialog.Color = color2;
				if (colorDialog.ShowDialog(this) == DialogResult.OK)
				{
					if (colorDialog.Color == Color.White || colorDialog.Color == AppHelper.TextColor)
					{
						MessageBox.Show(Resources2.StringTable.Get(37002), Resources2.StringTable.Get(11936), MessageBoxButtons.OK, MessageBoxIcon.Hand);
						return;
					}
					apertureListView.SelectedItems[0].ForeColor = colorDialog.Color;
					apertureColors.SetColor(apertureListView.SelectedIndices[0], colorDialog.Color);
					apertureColorPanel.BackColor = colorDialog.Color;
				}
			}
		}

		/// <summary>
		/// After confirmation, everything is reset: the background goes to 240,240,240, and both
		/// palettes call ResetColors and are refilled. Because the refill drops selection, the
		/// selection buttons and swatches are cleared by hand. Checking the clean and layers radios
		/// fires their handlers, so the stored background style and ColorMode are reset as well.
		/// </summary>
		private void DefaultsButton_Click(object sender, EventArgs e)
		{
			if (MessageBox.Show(Resources2.StringTable.Get(37034), Resources2.StringTable.Get(31072), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
			{
				backgroundPanel.BackColor = AppHelper.BackColor = Color.FromArgb(240, 240, 240);
				layerColors.ResetColors();
				apertureColors.ResetColors();
				FillLayerList();
				FillApertureList();
				layerColorButton.Enabled = false;
				layerDefaultButton.Enabled = false;
				apertureColorButton.Enabled = false;
				apertureDefaultButton.Enabled = false;
				layerColorPanel.BackColor = BackColor;
				apertureColorPanel.BackColor = BackColor;
				layerDefaultPanel.BackColor = BackColor;
				apertureDefaultPanel.BackColor = BackColor;
				cleanBackgroundRadioButton.Checked = true;
				applyToLayersRadioButton.Checked = true;
			}
		}

		private void DefaultButton_Click(object sender, EventArgs e)
		{
			// RemoveColor takes out the custom colour for that index. The list is then refilled to
			// show the colour that now applies. Refilling clears selection, so the buttons are
			// disabled and the swatches blanked to match.
			if (sender == layerDefaultButton && layerListView.SelectedItems.Count == 1)
			{
				layerColors.RemoveColor(layerListView.SelectedIndices[0]);
				FillLayerList();
				layerColorButton.Enabled = false;
				layerDefaultButton.Enabled = false;
				layerColorPanel.BackColor = BackColor;
				layerDefaultPanel.BackColor = BackColor;
			}
			if (sender == apertureDefaultButton && apertureListView.SelectedItems.Count == 1)
			{
				apertureColors.RemoveColor(apertureListView.SelectedIndices[0]);
				FillApertureList();
				apertureColorButton.Enabled = false;
				apertureDefaultButton.Enabled = false;
				apertureColorPanel.BackColor = BackColor;
				apertureDefaultPanel.BackColor = BackColor;
			}
		}

		private void BackgroundResetButton_Click(object sender, EventArgs e)
		{
			// This is the same grey the Defaults button uses. Both palettes are then saved, as
			// after a picked background.
			backgroundPanel.BackColor = AppHelper.BackColor = Color.FromArgb(240, 240, 240);
			layerColors.SaveColors();
			apertureColors.SaveColors();
		}

		private void BackgroundPickButton_Click(object sender, EventArgs e)
		{
			Color color = backgroundPanel.BackColor;
			colorDialog.Color = color;
			if (colorDialog.ShowDialog(this) == DialogResult.OK)
			{
				// Only TextColor is refused here, so white is an allowed background.
				if (colorDialog.Color == AppHelper.TextColor)
				{
					MessageBox.Show(Resources2.StringTable.Get(37002), Resources2.StringTable.Get(11936), MessageBoxButtons.OK, MessageBoxIcon.Hand);
					return;
				}
				AppHelper.BackColor = colorDialog.Color;
				backgroundPanel.BackColor = colorDialog.Color;
				layerColors.SaveColors();
				apertureColors.SaveColors();
			}
		}

		private void ApertureListView_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (apertureListView.SelectedItems.Count == 1)
			{
				apertureColorButton.Enabled = true;
				apertureDefaultButton.Enabled = true;
				apertureColorPanel.BackColor = apertureListView.SelectedItems[0].ForeColor;
				apertureDefaultPanel.BackColor = apertureColors.GenerateColor(apertureListView.SelectedIndices[0]);
			}
			else
			{
				apertureColorButton.Enabled = false;
				apertureDefaultButton.Enabled = false;
				apertureColorPanel.BackColor = BackColor;
				apertureDefaultPanel.BackColor = BackColor;
			}
		}

		/// <summary>
		/// The clean and draft radios share a container, so this one handler sees both directions
		/// of the change.
		/// </summary>
		private void CleanBackgroundRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			AppHelper.Selection.SetCleanBackground(cleanBackgroundRadioButton.Checked);
		}

		/// <summary>
		/// Checking the apertures button unchecks this button, so this handler covers both radios.
		/// The apertures button has no handler of its own. The layers radio maps to
		/// ColorMode.Default and the apertures radio maps to ColorMode.Layer, matching the check
		/// done in the constructor.
		/// </summary>
		private void ApplyToLayersRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			layersGroupBox.Enabled = applyToLayersRadioButton.Checked;
			aperturesGroupBox.Enabled = applyToAperturesRadioButton.Checked;
			if (applyToLayersRadioButton.Checked)
			{
				AppHelper.Selection.SetColorMode(ColorPalette2.ColorMode.Default);
			}
			else
			{
				AppHelper.Selection.SetColorMode(ColorPalette2.ColorMode.Layer);
			}
		}

		/// <summary>
		/// components owns the ToolTip, so disposing it releases the tooltip with the form.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the layout. Control names and captions come from the string table.
		/// aperturesGroupBox starts disabled and the layers radio starts checked, matching Default
		/// mode, before the constructor applies the stored mode.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ColorPaletteForm));
			backgroundGroupBox = new System.Windows.Forms.GroupBox();
			draftBackgroundRadioButton = new System.Windows.Forms.RadioButton();
			cleanBackgroundRadioButton = new System.Windows.Forms.RadioButton();
			backgroundPanel = new System.Windows.Forms.Panel();
			backgroundResetButton = new System.Windows.Forms.Button();
			backgroundPickButton = new System.Windows.Forms.Button();
			layerSelectedGroupBox = new System.Windows.Forms.GroupBox();
			layerDefaultPanel = new System.Windows.Forms.Panel();
			layerColorPanel = new System.Windows.Forms.Panel();
			layerDefaultButton = new System.Windows.Forms.Button();
			layerColorButton = new System.Windows.Forms.Button();
			defaultsButton = new System.Windows.Forms.Button();
			colorDialog = new System.Windows.Forms.ColorDialog();
			toolTip = new System.Windows.Forms.ToolTip(components);
			apertureListView = new System.Windows.Forms.ListView();
			apertureColorColumn = new System.Windows.Forms.ColumnHeader();
			apertureNameColumn = new System.Windows.Forms.ColumnHeader();
			layerListView = new System.Windows.Forms.ListView();
			layerColorColumn = new System.Windows.Forms.ColumnHeader();
			layerNameColumn = new System.Windows.Forms.ColumnHeader();
			layersGroupBox = new System.Windows.Forms.GroupBox();
			aperturesGroupBox = new System.Windows.Forms.GroupBox();
			apertureSelectedGroupBox = new System.Windows.Forms.GroupBox();
			apertureDefaultPanel = new System.Windows.Forms.Panel();
			apertureColorPanel = new System.Windows.Forms.Panel();
			apertureDefaultButton = new System.Windows.Forms.Button();
			apertureColorButton = new System.Windows.Forms.Button();
			applyToLayersRadioButton = new System.Windows.Forms.RadioButton();
			applyToAperturesRadioButton = new System.Windows.Forms.RadioButton();
			backgroundGroupBox.SuspendLayout();
			layerSelectedGroupBox.SuspendLayout();
			layersGroupBox.SuspendLayout();
			aperturesGroupBox.SuspendLayout();
			apertureSelectedGroupBox.SuspendLayout();
			SuspendLayout();
			backgroundGroupBox.Controls.Add(draftBackgroundRadioButton);
			backgroundGroupBox.Controls.Add(cleanBackgroundRadioButton);
			backgroundGroupBox.Controls.Add(backgroundPanel);
			backgroundGroupBox.Controls.Add(backgroundResetButton);
			backgroundGroupBox.Controls.Add(backgroundPickButton);
			backgroundGroupBox.Location = new System.Drawing.Point(400, 32);
			backgroundGroupBox.Name = Resources2.StringTable.Get(37128);
			backgroundGroupBox.Size = new System.Drawing.Size(137, 116);
			backgroundGroupBox.TabIndex = 3;
			backgroundGroupBox.TabStop = false;
			backgroundGroupBox.Text = Resources2.StringTable.Get(37150);
			draftBackgroundRadioButton.AutoSize = true;
			draftBackgroundRadioButton.Location = new System.Drawing.Point(9, 61);
			draftBackgroundRadioButton.Name = Resources2.StringTable.Get(37184);
			draftBackgroundRadioButton.Size = new System.Drawing.Size(93, 17);
			draftBackgroundRadioButton.TabIndex = 2;
			draftBackgroundRadioButton.Text = Resources2.StringTable.Get(37228);
			draftBackgroundRadioButton.UseVisualStyleBackColor = true;
			cleanBackgroundRadioButton.AutoSize = true;
			cleanBackgroundRadioButton.Checked = true;
			cleanBackgroundRadioButton.Location = new System.Drawing.Point(9, 44);
			cleanBackgroundRadioButton.Name = Resources2.StringTable.Get(37264);
			cleanBackgroundRadioButton.Size = new System.Drawing.Size(111, 17);
			cleanBackgroundRadioButton.TabIndex = 2;
			cleanBackgroundRadioButton.TabStop = true;
			cleanBackgroundRadioButton.Text = Resources2.StringTable.Get(37310);
			cleanBackgroundRadioButton.UseVisualStyleBackColor = true;
			cleanBackgroundRadioButton.CheckedChanged += new System.EventHandler(CleanBackgroundRadioButton_CheckedChanged);
			backgroundPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			backgroundPanel.Location = new System.Drawing.Point(9, 20);
			backgroundPanel.Name = Resources2.StringTable.Get(37348);
			backgroundPanel.Size = new System.Drawing.Size(22, 21);
			backgroundPanel.TabIndex = 1;
			backgroundResetButton.Location = new System.Drawing.Point(8, 84);
			backgroundResetButton.Name = Resources2.StringTable.Get(37388);
			backgroundResetButton.Size = new System.Drawing.Size(117, 23);
			backgroundResetButton.TabIndex = 0;
			backgroundResetButton.Text = Resources2.StringTable.Get(37432);
			backgroundResetButton.UseVisualStyleBackColor = true;
			backgroundResetButton.Click += new System.EventHandler(BackgroundResetButton_Click);
			backgroundPickButton.Location = new System.Drawing.Point(37, 19);
			backgroundPickButton.Name = Resources2.StringTable.Get(37446);
			backgroundPickButton.Size = new System.Drawing.Size(89, 23);
			backgroundPickButton.TabIndex = 0;
			backgroundPickButton.Text = Resources2.StringTable.Get(23430);
			backgroundPickButton.UseVisualStyleBackColor = true;
			backgroundPickButton.Click += new System.EventHandler(BackgroundPickButton_Click);
			layerSelectedGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			layerSelectedGroupBox.Controls.Add(layerDefaultPanel);
			layerSelectedGroupBox.Controls.Add(layerColorPanel);
			layerSelectedGroupBox.Controls.Add(layerDefaultButton);
			layerSelectedGroupBox.Controls.Add(layerColorButton);
			layerSelectedGroupBox.Location = new System.Drawing.Point(9, 308);
			layerSelectedGroupBox.Name = Resources2.StringTable.Get(9852);
			layerSelectedGroupBox.Size = new System.Drawing.Size(156, 84);
			layerSelectedGroupBox.TabIndex = 2;
			layerSelectedGroupBox.TabStop = false;
			layerSelectedGroupBox.Text = Resources2.StringTable.Get(37488);
			layerDefaultPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			layerDefaultPanel.Location = new System.Drawing.Point(19, 50);
			layerDefaultPanel.Name = Resources2.StringTable.Get(37528);
			layerDefaultPanel.Size = new System.Drawing.Size(22, 21);
			layerDefaultPanel.TabIndex = 2;
			layerColorPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			layerColorPanel.Location = new System.Drawing.Point(19, 21);
			layerColorPanel.Name = Resources2.StringTable.Get(37586);
			layerColorPanel.Size = new System.Drawing.Size(22, 21);
			layerColorPanel.TabIndex = 2;
			layerDefaultButton.Enabled = false;
			layerDefaultButton.Location = new System.Drawing.Point(47, 50);
			layerDefaultButton.Name = Resources2.StringTable.Get(37634);
			layerDefaultButton.Size = new System.Drawing.Size(90, 23);
			layerDefaultButton.TabIndex = 1;
			layerDefaultButton.Text = Resources2.StringTable.Get(37670);
			layerDefaultButton.UseVisualStyleBackColor = true;
			layerDefaultButton.Click += new System.EventHandler(DefaultButton_Click);
			layerColorButton.Enabled = false;
			layerColorButton.Location = new System.Drawing.Point(47, 21);
			layerColorButton.Name = Resources2.StringTable.Get(37696);
			layerColorButton.Size = new System.Drawing.Size(90, 23);
			layerColorButton.TabIndex = 1;
			layerColorButton.Text = Resources2.StringTable.Get(37734);
			layerColorButton.UseVisualStyleBackColor = true;
			layerColorButton.Click += new System.EventHandler(ColorButton_Click);
			defaultsButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			defaultsButton.Location = new System.Drawing.Point(400, 410);
			defaultsButton.Name = Resources2.StringTable.Get(37762);
			defaultsButton.Size = new System.Drawing.Size(137, 23);
			defaultsButton.TabIndex = 1;
			defaultsButton.Text = Resources2.StringTable.Get(37794);
			defaultsButton.UseVisualStyleBackColor = true;
			defaultsButton.Click += new System.EventHandler(DefaultsButton_Click);
			apertureListView.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			apertureListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { apertureColorColumn, apertureNameColumn });
			apertureListView.Font = new System.Drawing.Font(Resources2.StringTable.Get(9808), 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			apertureListView.FullRowSelect = true;
			apertureListView.GridLines = true;
			apertureListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			apertureListView.HideSelection = false;
			apertureListView.Location = new System.Drawing.Point(9, 19);
			apertureListView.MultiSelect = false;
			apertureListView.Name = Resources2.StringTable.Get(37838);
			apertureListView.Size = new System.Drawing.Size(156, 283);
			apertureListView.TabIndex = 1;
			toolTip.SetToolTip(apertureListView, Resources2.StringTable.Get(37892));
			apertureListView.UseCompatibleStateImageBehavior = false;
			apertureListView.View = System.Windows.Forms.View.Details;
			apertureListView.SelectedIndexChanged += new System.EventHandler(ApertureListView_SelectedIndexChanged);
			apertureColorColumn.Width = 0;
			apertureNameColumn.Text = Resources2.StringTable.Get(37966);
			apertureNameColumn.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			apertureNameColumn.Width = 140;
			layerListView.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			layerListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { layerColorColumn, layerNameColumn });
			layerListView.Font = new System.Drawing.Font(Resources2.StringTable.Get(9808), 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			layerListView.FullRowSelect = true;
			layerListView.GridLines = true;
			layerListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			layerListView.HideSelection = false;
			layerListView.Location = new System.Drawing.Point(9, 19);
			layerListView.MultiSelect = false;
			layerListView.Name = Resources2.StringTable.Get(37992);
			layerListView.Size = new System.Drawing.Size(156, 283);
			layerListView.TabIndex = 0;
			toolTip.SetToolTip(layerListView, Resources2.StringTable.Get(38044));
			layerListView.UseCompatibleStateImageBehavior = false;
			layerListView.View = System.Windows.Forms.View.Details;
			layerListView.SelectedIndexChanged += new System.EventHandler(LayerListView_SelectedIndexChanged);
			layerColorColumn.Width = 0;
			layerNameColumn.Text = Resources2.StringTable.Get(37966);
			layerNameColumn.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			layerNameColumn.Width = 140;
			layersGroupBox.Controls.Add(layerListView);
			layersGroupBox.Controls.Add(layerSelectedGroupBox);
			layersGroupBox.Location = new System.Drawing.Point(12, 32);
			layersGroupBox.Name = Resources2.StringTable.Get(38140);
			layersGroupBox.Size = new System.Drawing.Size(175, 401);
			layersGroupBox.TabIndex = 5;
			layersGroupBox.TabStop = false;
			layersGroupBox.Text = Resources2.StringTable.Get(38174);
			aperturesGroupBox.Controls.Add(apertureListView);
			aperturesGroupBox.Controls.Add(apertureSelectedGroupBox);
			aperturesGroupBox.Enabled = false;
			aperturesGroupBox.Location = new System.Drawing.Point(206, 32);
			aperturesGroupBox.Name = Resources2.StringTable.Get(38208);
			aperturesGroupBox.Size = new System.Drawing.Size(175, 401);
			aperturesGroupBox.TabIndex = 6;
			aperturesGroupBox.TabStop = false;
			aperturesGroupBox.Text = Resources2.StringTable.Get(38238);
			apertureSelectedGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			apertureSelectedGroupBox.Controls.Add(apertureDefaultPanel);
			apertureSelectedGroupBox.Controls.Add(apertureColorPanel);
			apertureSelectedGroupBox.Controls.Add(apertureDefaultButton);
			apertureSelectedGroupBox.Controls.Add(apertureColorButton);
			apertureSelectedGroupBox.Location = new System.Drawing.Point(9, 308);
			apertureSelectedGroupBox.Name = Resources2.StringTable.Get(38266);
			apertureSelectedGroupBox.Size = new System.Drawing.Size(156, 84);
			apertureSelectedGroupBox.TabIndex = 2;
			apertureSelectedGroupBox.TabStop = false;
			apertureSelectedGroupBox.Text = Resources2.StringTable.Get(37488);
			apertureDefaultPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			apertureDefaultPanel.Location = new System.Drawing.Point(19, 50);
			apertureDefaultPanel.Name = Resources2.StringTable.Get(38288);
			apertureDefaultPanel.Size = new System.Drawing.Size(22, 21);
			apertureDefaultPanel.TabIndex = 2;
			apertureColorPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			apertureColorPanel.Location = new System.Drawing.Point(19, 21);
			apertureColorPanel.Name = Resources2.StringTable.Get(38342);
			apertureColorPanel.Size = new System.Drawing.Size(22, 21);
			apertureColorPanel.TabIndex = 2;
			apertureDefaultButton.Enabled = false;
			apertureDefaultButton.Location = new System.Drawing.Point(47, 50);
			apertureDefaultButton.Name = Resources2.StringTable.Get(38386);
			apertureDefaultButton.Size = new System.Drawing.Size(90, 23);
			apertureDefaultButton.TabIndex = 1;
			apertureDefaultButton.Text = Resources2.StringTable.Get(37670);
			apertureDefaultButton.UseVisualStyleBackColor = true;
			apertureDefaultButton.Click += new System.EventHandler(DefaultButton_Click);
			apertureColorButton.Enabled = false;
			apertureColorButton.Location = new System.Drawing.Point(47, 21);
			apertureColorButton.Name = Resources2.StringTable.Get(38432);
			apertureColorButton.Size = new System.Drawing.Size(90, 23);
			apertureColorButton.TabIndex = 1;
			apertureColorButton.Text = Resources2.StringTable.Get(37734);
			apertureColorButton.UseVisualStyleBackColor = true;
			apertureColorButton.Click += new System.EventHandler(ColorButton_Click);
			applyToLayersRadioButton.AutoSize = true;
			applyToLayersRadioButton.Checked = true;
			applyToLayersRadioButton.Location = new System.Drawing.Point(30, 9);
			applyToLayersRadioButton.Name = Resources2.StringTable.Get(38480);
			applyToLayersRadioButton.Size = new System.Drawing.Size(139, 17);
			applyToLayersRadioButton.TabIndex = 7;
			applyToLayersRadioButton.TabStop = true;
			applyToLayersRadioButton.Text = Resources2.StringTable.Get(38520);
			applyToLayersRadioButton.UseVisualStyleBackColor = true;
			applyToLayersRadioButton.CheckedChanged += new System.EventHandler(ApplyToLayersRadioButton_CheckedChanged);
			applyToAperturesRadioButton.AutoSize = true;
			applyToAperturesRadioButton.Location = new System.Drawing.Point(235, 9);
			applyToAperturesRadioButton.Name = Resources2.StringTable.Get(38574);
			applyToAperturesRadioButton.Size = new System.Drawing.Size(116, 17);
			applyToAperturesRadioButton.TabIndex = 7;
			applyToAperturesRadioButton.Text = Resources2.StringTable.Get(38610);
			applyToAperturesRadioButton.UseVisualStyleBackColor = true;
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			ClientSize = new System.Drawing.Size(549, 444);
			Controls.Add(applyToAperturesRadioButton);
			Controls.Add(applyToLayersRadioButton);
			Controls.Add(aperturesGroupBox);
			Controls.Add(layersGroupBox);
			Controls.Add(backgroundGroupBox);
			Controls.Add(defaultsButton);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			Icon = ((System.Drawing.Icon)(resources.GetObject(Resources2.StringTable.Get(30478))));
			MaximizeBox = false;
			MinimizeBox = false;
			Name = Resources2.StringTable.Get(38654);
			StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			Text = Resources2.StringTable.Get(38690);
			Load += new System.EventHandler(ColorPaletteForm_Load);
			backgroundGroupBox.ResumeLayout(false);
			backgroundGroupBox.PerformLayout();
			layerSelectedGroupBox.ResumeLayout(false);
			layersGroupBox.ResumeLayout(false);
			aperturesGroupBox.ResumeLayout(false);
			apertureSelectedGroupBox.ResumeLayout(false);
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
