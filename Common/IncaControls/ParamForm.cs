/*
 * A modal dialog shows a settings object in a property grid. The static Show edits a clone. Only
 * when the dialog ends with OK is the clone saved and put into the caller's variable, so Cancel
 * leaves both the stored and the in-memory settings unchanged.
 */
using System;
using System.Windows.Forms;

namespace com.bratanix.IncaControls
{
	/// <summary>
	/// Edits a copy of the settings in a property grid; OK saves the copy and hands it back.
	/// </summary>
	public class ParamForm : Form
	{
		private PropertyGrid pg;
		private Panel panel1;
		private Button OK;
		private Button Cancel;

		public ParamForm()
		{
			this.pg = new PropertyGrid();
			this.panel1 = new Panel();
			this.OK = new Button();
			this.Cancel = new Button();
			this.pg.Dock = DockStyle.Fill;
			this.OK.Location = new System.Drawing.Point(148, 8);
			this.OK.Text = "Εντάξει";
			this.OK.DialogResult = DialogResult.OK;
			this.Cancel.Location = new System.Drawing.Point(236, 8);
			this.Cancel.Text = "Άκυρο";
			this.Cancel.DialogResult = DialogResult.Cancel;
			this.panel1.Controls.Add(this.OK);
			this.panel1.Controls.Add(this.Cancel);
			this.panel1.Dock = DockStyle.Bottom;
			this.panel1.Height = 40;
			this.AcceptButton = this.OK;
			this.CancelButton = this.Cancel;
			this.ClientSize = new System.Drawing.Size(460, 420);
			// The grid is added first so it docks last, filling the space above the 40-pixel
			// button panel.
			this.Controls.Add(this.pg);
			this.Controls.Add(this.panel1);
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Παράμετροι";
		}

		/// <summary>
		/// Takes the settings by ref so the caller's variable can be switched to the edited clone.
		/// </summary>
		public static void Show(ref ParamsBase p)
		{
			ParamsBase c = (ParamsBase)p.Clone();
			using (ParamForm f = new ParamForm())
			{
				f.pg.SelectedObject = c;
				// Returning inside the using block still disposes the form.
				if (f.ShowDialog() != DialogResult.OK)
					return;
			}
			// Saving runs after the form is gone; if Save throws, p is not replaced.
			c.Save();
			p = c;
		}
	}
}
