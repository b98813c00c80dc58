/*
 * A modal dialog lists rows of two text columns, a name and its description, and lets the user
 * choose one whole row. Nothing in the form fills the grid or reads it, so rows are added to the
 * public grid and the chosen row is read from outside, after ShowDialog returns OK.
 */
using System;
using System.Windows.Forms;

namespace FlexUtil {
	/// <summary>
	/// Lists the schema's field names with their documentation; one whole row is chosen.
	/// </summary>
	public class Choices : System.Windows.Forms.Form {
		/// <summary>
		/// Public so the caller can add rows before showing the form and read the selected row
		/// afterwards.
		/// </summary>
		public System.Windows.Forms.DataGridView dg;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button OK;
		private System.Windows.Forms.Button Cancel;

		public Choices() {
			this.dg = new System.Windows.Forms.DataGridView();
			this.panel1 = new System.Windows.Forms.Panel();
			this.OK = new System.Windows.Forms.Button();
			this.Cancel = new System.Windows.Forms.Button();
			this.dg.Columns.Add("name", "Πεδίο");
			this.dg.Columns.Add("doc", "Περιγραφή");
			this.dg.Columns[0].Width = 200;
			// Fill makes the description column take whatever width the fixed 200-pixel name
			// column leaves.
			this.dg.Columns[1].AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.dg.AllowUserToAddRows = false;
			this.dg.AllowUserToDeleteRows = false;
			this.dg.ReadOnly = true;
			// MultiSelect off together with FullRowSelect means at most one complete row is ever
			// selected.
			this.dg.MultiSelect = false;
			this.dg.RowHeadersVisible = false;
			this.dg.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dg.Dock = System.Windows.Forms.DockStyle.Fill;
			this.OK.Location = new System.Drawing.Point(160, 8);
			this.OK.Text = "Εντάξει";
			// Setting DialogResult lets the button close the modal form with OK without a click
			// handler; Cancel works the same way.
			this.OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.Cancel.Location = new System.Drawing.Point(248, 8);
			this.Cancel.Text = "Άκυρο";
			this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.panel1.Controls.Add(this.OK);
			this.panel1.Controls.Add(this.Cancel);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.Height = 40;
			this.AcceptButton = this.OK;
			this.CancelButton = this.Cancel;
			this.ClientSize = new System.Drawing.Size(480, 360);
			// The grid goes in before the panel so that it docks last; the panel then takes the
			// bottom 40 pixels and the grid fills only what is left, instead of sliding under it.
			this.Controls.Add(this.dg);
			this.Controls.Add(this.panel1);
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Πεδία";
		}
	}
}
