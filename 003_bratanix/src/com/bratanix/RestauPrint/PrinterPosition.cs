/*
 * A PrinterPosition holds a position number, a name and a printer name. The editor opens a modal
 * dialog on an ArrayList of them. The dialog edits copies of the items: OK returns the copied
 * list, and Cancel returns the original value untouched. In the dialog, selecting a list entry
 * loads its values into the edit controls. Each edit writes straight back into the selected copy
 * and refreshes that entry's text.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace com.bratanix.RestauPrint
{
	/// <summary>
	/// A printer position of the shop (bar, kitchen, …) and the printer that serves it.
	/// </summary>
	public class PrinterPosition
	{
		public int Pos;
		public string Name;
		public string Printer;

		public PrinterPosition(int pos, string name, string printer)
		{
			Pos = pos;
			Name = name;
			Printer = printer;
		}

		/// <summary>
		/// The list box shows items through this text, for example "3 Bar (Printer1)".
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0} {1} ({2})", Pos, Name, Printer);
		}
	}

	/// <summary>
	/// Edits the list of printer positions in a modal dialog.
	/// </summary>
	public class PrinterPositionEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// A value that is not an ArrayList gives null, and the dialog starts with an empty
			// list.
			using (PrinterPositionForm f = new PrinterPositionForm(value as ArrayList))
				return f.ShowDialog() == DialogResult.OK ? f.Positions : value;
		}
	}

	internal class PrinterPositionForm : Form
	{
		/// <summary>
		/// Starts as copies of the caller's items, so edits never reach the caller's objects unless
		/// the list is returned.
		/// </summary>
		public ArrayList Positions = new ArrayList();
		internal ListBox List;
		internal NumericUpDown Pos;
		internal TextBox PosName;
		internal ComboBox Printer;
		private bool loading;

		public PrinterPositionForm(ArrayList value)
		{
			if (value != null)
				foreach (PrinterPosition p in value)
					Positions.Add(new PrinterPosition(p.Pos, p.Name, p.Printer));
			List = new ListBox();
			Pos = new NumericUpDown();
			PosName = new TextBox();
			Printer = new ComboBox();
			List.SetBounds(8, 8, 200, 200);
			List.SelectedIndexChanged += new EventHandler(List_SelectedIndexChanged);
			Pos.SetBounds(216, 24, 60, 20);
			// The minimum stays at the control's default of 0, so the range is 0 to 255.
			Pos.Maximum = 255;
			PosName.SetBounds(216, 64, 200, 20);
			Printer.SetBounds(216, 104, 200, 20);
			foreach (string s in PrinterSettings.InstalledPrinters)
				Printer.Items.Add(s);
			Pos.ValueChanged += new EventHandler(Field_Changed);
			PosName.TextChanged += new EventHandler(Field_Changed);
			// TextChanged covers both typed text and a printer picked from the list.
			Printer.TextChanged += new EventHandler(Field_Changed);
			AddLabel("Θέση", 216, 8);
			AddLabel("Όνομα", 216, 48);
			AddLabel("Εκτυπωτής", 216, 88);
			AddButton("+", 8, 216, DialogResult.None).Click += new EventHandler(Add_Click);
			AddButton("X", 88, 216, DialogResult.None).Click += new EventHandler(Remove_Click);
			AcceptButton = AddButton("Εντάξει", 256, 216, DialogResult.OK);
			CancelButton = AddButton("Άκυρο", 340, 216, DialogResult.Cancel);
			Controls.AddRange(new Control[] { List, Pos, PosName, Printer });
			ClientSize = new System.Drawing.Size(424, 248);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			Text = "Θέσεις εκτύπωσης";
			Fill();
		}

		private void AddLabel(string text, int x, int y)
		{
			Label l = new Label();
			l.Text = text;
			l.SetBounds(x, y, 200, 16);
			Controls.Add(l);
		}

		private Button AddButton(string text, int x, int y, DialogResult r)
		{
			Button b = new Button();
			b.Text = text;
			b.SetBounds(x, y, 76, 23);
			b.DialogResult = r;
			Controls.Add(b);
			return b;
		}

		private void Fill()
		{
			int i = List.SelectedIndex;
			List.Items.Clear();
			foreach (PrinterPosition p in Positions)
				List.Items.Add(p);
			// The old selection index is kept where it can be. With items 0..2 and index 2
			// removed, Min(2,1) selects the new last item; an empty list gives -1, meaning no
			// selection.
			List.SelectedIndex = Math.Min(i, List.Items.Count - 1);
		}

		private void List_SelectedIndexChanged(object sender, EventArgs e)
		{
			PrinterPosition p = List.SelectedItem as PrinterPosition;
			if (p == null)
				return;
			// Setting the three controls raises Field_Changed. The flag keeps those events from
			// writing half-loaded values back into the item.
			loading = true;
			// NumericUpDown throws when Value is outside its range, so the stored number is
			// clamped to 0..255 first.
			Pos.Value = Math.Max(0, Math.Min(255, p.Pos));
			PosName.Text = p.Name;
			Printer.Text = p.Printer;
			loading = false;
		}

		private void Field_Changed(object sender, EventArgs e)
		{
			PrinterPosition p = List.SelectedItem as PrinterPosition;
			if (loading || p == null)
				return;
			p.Pos = (int)Pos.Value;
			p.Name = PosName.Text;
			p.Printer = Printer.Text;
			// Assigning the same item again makes the list box redraw its text from ToString.
			List.Items[List.SelectedIndex] = p;
		}

		private void Add_Click(object sender, EventArgs e)
		{
			// The new number is one above the highest in use and at least 1: positions 1 and 4
			// give 5, and an empty list gives 1.
			int pos = 1;
			foreach (PrinterPosition p in Positions)
				pos = Math.Max(pos, p.Pos + 1);
			Positions.Add(new PrinterPosition(pos, string.Empty, Printer.Items.Count > 0 ? (string)Printer.Items[0] : string.Empty));
			Fill();
			List.SelectedIndex = List.Items.Count - 1;
		}

		private void Remove_Click(object sender, EventArgs e)
		{
			if (List.SelectedIndex < 0)
				return;
			// The list mirrors Positions in order, so the selected index removes the matching
			// item.
			Positions.RemoveAt(List.SelectedIndex);
			Fill();
		}
	}
}
