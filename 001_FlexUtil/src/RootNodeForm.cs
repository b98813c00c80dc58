/*
 * A fixed-size modal dialog offers root names in a drop-down list with OK and Cancel. The public
 * combo box is filled, and its selection read, by the code that shows the form.
 */
using System;
using System.Windows.Forms;

namespace FlexUtil {
	/// <summary>
	/// Chooses the root element when a schema declares several.
	/// </summary>
	public class RootNodeForm : System.Windows.Forms.Form {
		public System.Windows.Forms.ComboBox Root;
		private System.Windows.Forms.Button OK;
		private System.Windows.Forms.Button Cancel;

		public RootNodeForm() {
			this.Root = new System.Windows.Forms.ComboBox();
			this.OK = new System.Windows.Forms.Button();
			this.Cancel = new System.Windows.Forms.Button();
			// DropDownList forbids typed text, so the result is one of the listed items, or
			// nothing when SelectedIndex is -1.
			this.Root.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.Root.Location = new System.Drawing.Point(8, 8);
			this.Root.Size = new System.Drawing.Size(280, 21);
			this.OK.Location = new System.Drawing.Point(64, 40);
			this.OK.Text = "Εντάξει";
			this.OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.Cancel.Location = new System.Drawing.Point(152, 40);
			this.Cancel.Text = "Άκυρο";
			this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			// Enter triggers OK and Escape triggers Cancel, and each closes the dialog with that
			// result.
			this.AcceptButton = this.OK;
			this.CancelButton = this.Cancel;
			this.ClientSize = new System.Drawing.Size(296, 72);
			this.Controls.Add(this.Root);
			this.Controls.Add(this.OK);
			this.Controls.Add(this.Cancel);
			// FixedDialog stops resizing, because every control sits at fixed coordinates.
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Ρίζα";
		}
	}
}
