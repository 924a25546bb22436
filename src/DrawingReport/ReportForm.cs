/*
 * A Windows Forms window that shows a plain-text statistics report for one shape: its label,
 * description, optional format context, bounds scaled to the selected unit, and counts of its
 * group's selectables by type. The constructor builds one docked, multiline, non-wrapping text
 * box. DisplayReport then builds the whole report as a string, assigns it to that box in one step,
 * and appends the label to the window title. Each further call appends the label to the title
 * again.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace DrawingReport
{
    public class ReportForm : Form
    {
        private IContainer components;

        private TextBox textBox1;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ReportForm()
        {
            InitializeComponent();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DisplayReport(App.Shapes.Shape gerberImage)
        {
            // With no shape or no group it returns at once, leaving the text box empty and the
            // title unchanged.
            if (gerberImage == null || gerberImage.Group == null)
            {
                return;
            }
            Text += string.Format( ": {0}" , gerberImage.Label );
            string text = "Filename: " + gerberImage.Label + Environment.NewLine;
            text = text + "Type: " + gerberImage.Description + Environment.NewLine;

            // The format line is skipped when there is no context, so the report then goes
            // straight from Type to the unit section.
            if (gerberImage.Context != null)
            {
                text += "Document Format: " + gerberImage.Context.Unit.ToString() + " x "
                    + gerberImage.Context.OmitZeros.ToString() +
                    " x " + gerberImage.Context.CoordinateMode.ToString() +
                    " x " + gerberImage.Context.Digits.IntegerDigits + "." +
                    gerberImage.Context.Digits.FractionDigits + Environment.NewLine;
            }
            // Each bound is multiplied by unitFactor and rounded to four places. With the default
            // factor 1.0, a width of 2.5 prints as 2.5 followed by the inch mark.
            double unitFactor = 1.0;
            string unitText = "\"";
            if (Utilities.AppHelper.Selection.UseMillimeters())
            {
                unitFactor = 0.0254;
                unitText = "mm";
            }
            text = text + Environment.NewLine + "Unit: " + Environment.NewLine;
            text = text + "Width: " + Math.Round(gerberImage.GetBounds().Width * unitFactor, 4).ToString() + " " + unitText + Environment.NewLine;
            text = text + "Height: " + Math.Round(gerberImage.GetBounds().Height * unitFactor, 4).ToString() + " " + unitText + Environment.NewLine;
            // Area multiplies by the factor twice because both sides are scaled. A 2 by 3 bound
            // with factor 1.0 prints 6.
            text = text + "Size: " + Math.Round(gerberImage.GetBounds().Height * gerberImage.GetBounds().Width * unitFactor * unitFactor, 4).ToString() + " " + unitText + "^2" + Environment.NewLine;
            text = text + "Bounds left: " + Math.Round(gerberImage.GetBounds().Left * unitFactor, 4).ToString() + " " + unitText + Environment.NewLine;
            text = text + "Bounds right: " + Math.Round(gerberImage.GetBounds().Right * unitFactor, 4).ToString() + " " + unitText + Environment.NewLine;
            text = text + "Bounds bottom: " + Math.Round(gerberImage.GetBounds().Bottom * unitFactor, 4).ToString() + " " + unitText + Environment.NewLine;
            text = text + "Bounds top: " + Math.Round(gerberImage.GetBounds().Top * unitFactor, 4).ToString() + " " + unitText + Environment.NewLine;
            text = text + Environment.NewLine + "Objects: " + Environment.NewLine;
            int trackCount = 0;
            int arcCount = 0;
            int padCount = 0;
            int surfaceCount = 0;
            // Each selectable is tested as arc, then line, then surface, then pad, and only the
            // first match is counted. Anything else appears only in the total.
            foreach (Board.Primitive primitive in gerberImage.Group.Selectables)
            {
                if (primitive is CadArcShapes.ArcShape)
                {
                    arcCount++;
                }
                else
                {
                    if (primitive is App.Schematic.Graphics.SchematicLine)
                    {
                        trackCount++;
                        continue;
                    }
                    if (primitive is CadGeometry.SurfaceShape)
                    {
                        surfaceCount++;
                        continue;
                    }
                    if (primitive is Cad.PadSymbols.PadSymbol)
                    {
                        padCount++;
                    }
                }
            }
            // The arc count is printed as D-Codes, surfaces as Apertures, lines as Regions and
            // pads as Steps.
            text = text + "\tD-Codes: " + arcCount.ToString() + Environment.NewLine;
            text = text + "\tApertures: " + surfaceCount.ToString() + Environment.NewLine;
            text = text + "\tRegions: " + trackCount.ToString() + Environment.NewLine;
            text = text + "\tSteps: " + padCount.ToString() + Environment.NewLine;
            text += Environment.NewLine;
            // The total is the full Selectables count, so it can exceed the sum of the four
            // counters above.
            text = text + "\tTotal: " + gerberImage.Group.Selectables.Count.ToString() + Environment.NewLine;
            textBox1.Text = text;
            // Puts the caret at the start with nothing selected.
            textBox1.Select(0, 0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            // Child components are released only on explicit disposal, not during finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout is suspended while the text box and form are configured, and the icon is loaded
        /// from the form's resources by key.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ReportForm));
            textBox1 = new TextBox();

            SuspendLayout();

            textBox1.Dock = DockStyle.Fill;
            textBox1.Font = new Font( "Lucida Console" , 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            textBox1.Location = new Point(0, 0);
            textBox1.Multiline = true;
            textBox1.Name = "textBox1";
            textBox1.Size = new Size(361, 371);
            textBox1.TabIndex = 0;
            textBox1.WordWrap = false;

            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(361, 371);
            Controls.Add(textBox1);
            Icon = (Icon)resources.GetObject( "gerb" );
            Name = "LayerStatsForm";
            Text = "Stats";

            ResumeLayout(false);
            PerformLayout();
        }
    }
}
