/*
 * A text box holds a file name and a button browses for one. The dialog opens at the typed name
 * and writes the chosen name back into the box. Every change of the box text, typed or picked,
 * raises FileChanged.
 */
using System;
using System.Windows.Forms;

namespace com.bratanix.IncaControls {
	/// <summary>
	/// A file-name box with a browse button; FileChanged is raised whenever the name changes.
	/// </summary>
	public class FileSelect : UserControl {
		public TextBox FileName;
		public OpenFileDialog Dialog;
		private Button Browse;
		public event EventHandler FileChanged;

		public FileSelect() {
			FileName = new TextBox();
			Dialog = new OpenFileDialog();
			Browse = new Button();
			Browse.Text = "...";
			Browse.Width = 30;
			// Browse is added after the text box, so it docks first on the right and the text box
			// spans what remains.
			Browse.Dock = DockStyle.Right;
			Browse.Click += new EventHandler(Browse_Click);
			FileName.Dock = DockStyle.Top;
			FileName.TextChanged += new EventHandler(FileName_TextChanged);
			Controls.Add(FileName);
			Controls.Add(Browse);
		}

		private void Browse_Click(object sender, EventArgs e) {
			Dialog.FileName = FileName.Text;
			// On Cancel the text, and so FileChanged, stays untouched.
			if (Dialog.ShowDialog(this) == DialogResult.OK)
				FileName.Text = Dialog.FileName;
		}

		private void FileName_TextChanged(object sender, EventArgs e) {
			if (FileChanged != null)
				FileChanged(this, e);
		}

		protected override void Dispose(bool disposing) {
			// The dialog is not in Controls, so it is disposed here.
			if (disposing)
				Dialog.Dispose();
			base.Dispose(disposing);
		}
	}
}
