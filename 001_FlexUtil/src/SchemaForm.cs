/*
 * A fixed-size modal dialog asks for one file path through a FileSelect control whose browse
 * dialog shows .xsd files first. The chosen path is read from the public control's FileName text
 * after the dialog returns OK.
 */
using System;
using System.Windows.Forms;

namespace FlexUtil {
	/// <summary>
	/// Asks for the XSD file whose element names are offered as fields.
	/// </summary>
	public class SchemaForm : System.Windows.Forms.Form {
		/// <summary>
		/// Public so the caller can preset and read the path in fs.FileName.Text.
		/// </summary>
		public com.bratanix.IncaControls.FileSelect fs;
		private System.Windows.Forms.Button OK;
		private System.Windows.Forms.Button Cancel;

		public SchemaForm() {
			this.fs = new com.bratanix.IncaControls.FileSelect();
			this.OK = new System.Windows.Forms.Button();
			this.Cancel = new System.Windows.Forms.Button();
			this.fs.Location = new System.Drawing.Point(8, 8);
			this.fs.Size = new System.Drawing.Size(400, 24);
			// Each filter entry is a display text followed by a pattern, so this string holds two
			// entries: .xsd files and all files.
			this.fs.Dialog.Filter = "XSD (*.xsd)|*.xsd|*.*|*.*";
			this.OK.Location = new System.Drawing.Point(124, 44);
			this.OK.Text = "Εντάξει";
			this.OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.Cancel.Location = new System.Drawing.Point(212, 44);
			this.Cancel.Text = "Άκυρο";
			this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			// Enter and Escape close the dialog through these buttons.
			this.AcceptButton = this.OK;
			this.CancelButton = this.Cancel;
			this.ClientSize = new System.Drawing.Size(416, 76);
			this.Controls.Add(this.fs);
			this.Controls.Add(this.OK);
			this.Controls.Add(this.Cancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Σχήμα";
		}
	}
}
