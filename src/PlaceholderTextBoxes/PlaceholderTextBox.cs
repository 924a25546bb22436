/*
 * A text box that paints its placeholder in grey, centred, while its text is empty. User painting
 * is on from construction, so OnPaint draws the hint. Once text is entered, OnTextChanged turns
 * user painting off and the native control paints the text; clearing the text turns it back on.
 */
using System;
using System.Windows.Forms;

namespace PlaceholderTextBoxes
{
    public class PlaceholderTextBox : TextBox
    {
        private string placeholderText;

        public string GetPlaceholderText()
        {
            return placeholderText;
        }

        public void SetPlaceholderText(string text)
        {
            placeholderText = text;
        }

        public PlaceholderTextBox()
        {
            SetStyle(System.Windows.Forms.ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(System.Windows.Forms.ControlStyles.UserPaint, true);

        }

        protected override void OnTextChanged(System.EventArgs e)
        {
            base.OnTextChanged(e);
            // Runs on every change, so typing the first character or deleting the last one
            // switches which side paints.
            if (Text.Length == 0)
                SetStyle(System.Windows.Forms.ControlStyles.UserPaint, true);
            else
                SetStyle(System.Windows.Forms.ControlStyles.UserPaint, false);
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            base.OnPaint(e);

            // A null, empty or whitespace-only placeholder draws nothing, leaving the empty box
            // blank.
            if (Text.Length == 0 && !string.IsNullOrWhiteSpace(GetPlaceholderText()))
            {
                System.Drawing.StringFormat format = new System.Drawing.StringFormat();

                format.Alignment = System.Drawing.StringAlignment.Center;

                format.LineAlignment = System.Drawing.StringAlignment.Center;

                using(var brush = new System.Drawing.SolidBrush(System.Drawing.SystemColors.GrayText))
                {
                    // Drawing into the client rectangle centres the hint in the whole box,
                    // whatever part of it is being repainted.
                    e.Graphics.DrawString(GetPlaceholderText(), Font, brush, ClientRectangle, format);
                }
            }
        }
    }
}
