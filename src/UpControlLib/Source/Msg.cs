// UpControlLib: the members of the maker's control library that UPConfig calls.
using System.Drawing;
using System.Windows.Forms;

namespace UpControlLib
{
	public class Msg
	{
		/// <summary>
		/// A modal box captioned with the product name, with an error icon and only an OK button.
		/// </summary>
		public void ErrorHandler( string text )
		{
			MessageBox.Show( text, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error );
		}

		// Yes, Yes to all, No, No to all, Cancel answer Yes, OK, No, Ignore, Cancel
		public DialogResult YesAllNoAllCancelHandler( string text )
		{
			// The two arrays are parallel, and button i returns results[i]. The order also matters
			// because Cancel is later found at index 4.
			string[] texts = { "Yes", "Yes to all", "No", "No to all", "Cancel" };
			DialogResult[] results = { DialogResult.Yes, DialogResult.OK, DialogResult.No, DialogResult.Ignore, DialogResult.Cancel };

			using( Form form = new Form() )
			{
				FlowLayoutPanel pButtons = new FlowLayoutPanel();
				pButtons.Dock = DockStyle.Bottom;
				pButtons.AutoSize = true;
				for( int i=0; i<texts.Length; i++ )
				{
					Button pb = new Button();
					pb.Text = texts[i];
					pb.DialogResult = results[i];
					pButtons.Controls.Add( pb );
				}

				Label lText = new Label();
				lText.Text = text;
				// Fills the space left above the panel docked at the bottom; the padding keeps the
				// text off the edges.
				lText.Dock = DockStyle.Fill;
				lText.Padding = new Padding( 8 );

				form.Text = Application.ProductName;
				form.ClientSize = new Size( 410, 150 );
				form.FormBorderStyle = FormBorderStyle.FixedDialog;
				form.StartPosition = FormStartPosition.CenterScreen;
				form.MaximizeBox = form.MinimizeBox = form.ShowInTaskbar = false;
				form.Controls.Add( lText );
				form.Controls.Add( pButtons );
				// Escape or closing the window then returns Cancel, the same as the Cancel button.
				form.CancelButton = pButtons.Controls[4] as Button;
				// Each button's DialogResult closes the form, so this returns the answer clicked.
				return form.ShowDialog();
			}
		}
	}
}
