/*
 * A text box that beeps and discards any typed key other than a digit, backspace (char 8), '.' or
 * '-', and also discards '.' or '-' when AllowDecimal or AllowNegative is false. Where those
 * characters fall and how many times they occur is not checked.
 */
using System.Windows.Forms;
using System.Security.Permissions;

namespace NumericTextBoxes
{
	public class NumericTextBox : TextBox {
		public bool AllowDecimal;
		public bool AllowNegative;
		
		public NumericTextBox() {
			AllowDecimal = true;
			AllowNegative = true;
			KeyPress += NumericTextBox_KeyPress;
		}
		
		
		private void NumericTextBox_KeyPress(object sender, KeyPressEventArgs e) {
			if((!AllowDecimal && e.KeyChar == '.')) {
				e.Handled = true;
				System.Media.SystemSounds.Beep.Play();
			}
			else {
				if((!AllowNegative && e.KeyChar == '-')) {
					e.Handled = true;
					System.Media.SystemSounds.Beep.Play();
				}
				else {
					if((e.KeyChar < '0' || e.KeyChar > '9')) {
						if((e.KeyChar != 8 && e.KeyChar != '.' && e.KeyChar != '-')) {
							e.Handled = true;
							System.Media.SystemSounds.Beep.Play();
						}
					}
				}
			}
		}
	}
}
