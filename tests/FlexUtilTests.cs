/*
 * Exercises the FlexUtil layout editor through its own controls. Each test writes a small XML
 * layout to a temp path and opens the form on it. It then drives buttons, lists and numeric boxes
 * and answers each dialog that pops up with a scripted press. Results are checked in the controls,
 * in the captured message texts, and in the file read back through XmlSerializer into flex. The
 * schema tests load an inline XSD and the schema copied beside the test binaries, then compare the
 * field paths the form offers with the layout's specs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using Xunit;

namespace Tests {
	public class FlexUtilTests {
		/// <summary>
		/// Returns a path in a shared temp folder after deleting the file and its .bak sibling left
		/// by any earlier run, so backup checks see only this run's output; Path.ChangeExtension
		/// turns edit.xml into edit.bak, and File.Delete does nothing when the file is absent.
		/// </summary>
		static string Temp(string name) {
			string dir = Path.Combine(Path.GetTempPath(), "flexutil-tests");
			Directory.CreateDirectory(dir);
			string p = Path.Combine(dir, name);
			File.Delete(p);
			File.Delete(Path.ChangeExtension(p, ".bak"));
			return p;
		}

		/// <summary>
		/// Deserializes a saved layout into flex; the using block closes the stream before the test
		/// touches the file again.
		/// </summary>
		static flex Read(string file) {
			using (FileStream f = File.OpenRead(file))
				return (flex)new XmlSerializer(typeof(flex)).Deserialize(f);
		}

		/// <summary>
		/// Passes the form and the control name to Ui.Field with the control type as T, so each
		/// lookup names its control as the form declares it.
		/// </summary>
		static T C<T>(Form f, string name) { return Ui.Field<T>(f, name); }

		// The form as Main builds it, shown so that Form1_Load opens the named file.
		static FlexUtil.Form1 Open(string file) {
			FlexUtil.Form1 f = new FlexUtil.Form1(file);
			f.Show();
			Application.DoEvents();
			return f;
		}

		/// <summary>
		/// The layout most tests start from: a header with two fixed lines for case 0 separated by
		/// a bare \n, an orderid spec with no case attribute that lists under case 0, an other spec
		/// for case 1, and pagelines 20. Files are compared with this exact string, so it must stay
		/// identical to what a backup copies.
		/// </summary>
		const string Layout = "<flex><header><fixedlines case=\"0\">Order\nTable</fixedlines><spec field=\"orderid\" row=\"1\" col=\"7\" width=\"5\" /><spec field=\"other\" case=\"1\" /></header><pagelines>20</pagelines></flex>";

		[Fact]
		public void OpensAnExistingFileAndOffersToCreateAMissingOne() {
			string file = Temp("open.xml");
			string missing = Temp("missing.xml");
			// Only open.xml is written; Temp already removed missing.xml, which the creation
			// branch below depends on.
			File.WriteAllText(file, Layout);
			Ui.Run(() => {
				FlexUtil.Form1 f = Open(file);
				// Once a valid file loads, the editor panel is expected to be visible, and the
				// page length of 20 comes from pagelines.
				Assert.True(C<Panel>(f, "Panel").Visible);
				Assert.Equal(20m, C<NumericUpDown>(f, "PageLength").Value);
				// Index 1 selects the header region; its case 0 fixed text comes back with \r\n
				// where the file had \n, and only orderid lists because other belongs to case 1.
				C<ComboBox>(f, "Part").SelectedIndex = 1;
				Assert.Equal("Order\r\nTable", C<TextBox>(f, "Fixed").Text);
				Assert.Equal(new object[] { "orderid" }, ToStrings(C<ListBox>(f, "Specs")));

				// Typed into the file box, then OK: declined creation leaves the form closed.
				C<Button>(f, "Cancel").PerformClick();
				C<com.bratanix.IncaControls.FileSelect>(f, "fs").FileName.Text = missing;
				// The captured messages are inspected after OK: the first must carry the not-found
				// text, and the No answer leaves the panel hidden and writes no file.
				List<string> shown = Ui.Answer(Ui.Press("No"));
				C<Button>(f, "OK").PerformClick();
				Assert.Contains("δεν βρέθηκε", shown[0]);
				Assert.False(C<Panel>(f, "Panel").Visible);
				Assert.False(File.Exists(missing));

				// Answering Yes creates the file, and its pagelines is expected to be 66, a value
				// not taken from Layout.
				Ui.Answer(Ui.Press("Yes"));
				C<Button>(f, "OK").PerformClick();
				Assert.True(C<Panel>(f, "Panel").Visible);
				Assert.Equal(66, Read(missing).pagelines);
				f.Close();
			});
		}

		/// <summary>
		/// Turns list items into their ToString text in an object array so that Assert.Equal
		/// compares them with a literal array element by element.
		/// </summary>
		static object[] ToStrings(ListBox l) {
			List<object> r = new List<object>();
			foreach (object o in l.Items)
				r.Add(o.ToString());
			return r.ToArray();
		}

		[Fact]
		public void EditsRegionsAndCasesAndSavesWithABackup() {
			string file = Temp("edit.xml");
			File.WriteAllText(file, Layout);
			Ui.Run(() => {
				FlexUtil.Form1 f = Open(file);
				ComboBox part = C<ComboBox>(f, "Part");
				NumericUpDown cse = C<NumericUpDown>(f, "Case");
				ListBox specs = C<ListBox>(f, "Specs");
				// Index 2 is the line region, which has no specs in Layout, so three New presses
				// list New_1, New_2 and New_3.
				part.SelectedIndex = 2;
				C<TextBox>(f, "Fixed").Text = "line text";
				C<Button>(f, "New").PerformClick();
				C<Button>(f, "New").PerformClick();
				C<Button>(f, "New").PerformClick();
				Assert.Equal(new object[] { "New_1", "New_2", "New_3" }, ToStrings(specs));
				// These edits go to the spec added last, New_3, which the list then shows as qty.
				C<TextBox>(f, "Field").Text = "qty";
				C<NumericUpDown>(f, "Col").Value = 30;
				C<CheckBox>(f, "Num").Checked = true;
				C<NumericUpDown>(f, "Dec").Value = 2;

				// X asks first; No keeps the spec, Yes deletes it.
				specs.SelectedIndex = 1;
				// Two answers are queued, one for each Del press: No leaves three specs, then Yes
				// removes index 1, New_2.
				Ui.Answer(Ui.Press("No"), Ui.Press("Yes"));
				C<Button>(f, "Del").PerformClick();
				Assert.Equal(3, specs.Items.Count);
				C<Button>(f, "Del").PerformClick();
				Assert.Equal(new object[] { "New_1", "qty" }, ToStrings(specs));

				// Switching case and region keeps what was typed.
				cse.Value = 1;
				// Case 1 of the line region is empty in Layout, so the fixed text and spec list
				// clear; moving to region 1 then shows header case 1 with its other spec, so the
				// case value carries across regions.
				Assert.Equal(string.Empty, C<TextBox>(f, "Fixed").Text);
				Assert.Empty(specs.Items);
				C<TextBox>(f, "Fixed").Text = "case one";
				part.SelectedIndex = 1;
				Assert.Equal(new object[] { "other" }, ToStrings(specs));
				part.SelectedIndex = 2;
				Assert.Equal("case one", C<TextBox>(f, "Fixed").Text);
				// Back at case 0, the line text and specs typed earlier are still there, so
				// switching changes only the view and keeps the data.
				cse.Value = 0;
				Assert.Equal("line text", C<TextBox>(f, "Fixed").Text);
				Assert.Equal(new object[] { "New_1", "qty" }, ToStrings(specs));
				// The line region's max, expected as 12 after saving.
				C<NumericUpDown>(f, "MaxLines").Value = 12;

				// A save that fails, for want of the backup (the file was removed meanwhile) or in the
				// writing (the file is open elsewhere), says so and keeps the editor open.
				File.Delete(file);
				// Each of the two failing saves must produce a message, giving shown.Count 2, and
				// the second must carry the not-saved text.
				List<string> shown = Ui.Answer(Ui.Press("OK"), Ui.Press("OK"));
				C<Button>(f, "Save").PerformClick();
				// Layout is rewritten before the retries, so the backup made by the successful
				// save equals Layout exactly.
				File.WriteAllText(file, Layout);
				part.SelectedIndex = 2;
				// Opening with FileShare.Read lets others read but not write, so the save's write
				// fails while this stream is open.
				using (new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
					C<Button>(f, "Save").PerformClick();
				File.WriteAllText(file, Layout);
				Assert.Equal(2, shown.Count);
				Assert.Contains("δεν μπόρεσε να σωθεί", shown[1]);
				Assert.True(C<Panel>(f, "Panel").Visible);
				part.SelectedIndex = 2;
				// With the file free again the save succeeds and the editor panel closes.
				C<Button>(f, "Save").PerformClick();
				Assert.False(C<Panel>(f, "Panel").Visible);
				f.Close();
			});
			// The .bak holds the text the file had just before the successful save, which is the
			// Layout rewritten above.
			Assert.Equal(Layout, File.ReadAllText(Path.ChangeExtension(file, ".bak")));
			flex x = Read(file);
			Assert.Equal(12, x.line.max);
			// The two entries correspond to the fixed texts typed for case 0 and case 1 of the
			// line region.
			Assert.Equal(2, x.line.fixedlines.Length);
			spec q = Array.Find(x.line.spec, s => s.field == "qty");
			Assert.Equal(30, q.col);
			Assert.True(q.num);
			Assert.Equal(2, q.dec);
			Assert.Equal(0, q.@case);
			// reportheader was neither in Layout nor edited, so it must stay null rather than be
			// written empty; the header spec keeps orderid.
			Assert.Null(x.reportheader);
			Assert.Equal("orderid", x.header.spec[0].field);
		}

		[Fact]
		public void CancelAsksOnlyAfterAnEdit() {
			string file = Temp("cancel.xml");
			File.WriteAllText(file, Layout);
			Ui.Run(() => {
				FlexUtil.Form1 f = Open(file);
				// Answers are queued before the first Cancel, but with no edit none is used: shown
				// stays empty and the panel closes at once.
				List<string> shown = Ui.Answer(Ui.Press("No"), Ui.Press("Yes"));
				C<Button>(f, "Cancel").PerformClick();
				Assert.Empty(shown);
				Assert.False(C<Panel>(f, "Panel").Visible);

				// OK reopens the same file; changing Field on the selected spec counts as an edit,
				// and the spec is then deselected before Cancel.
				C<Button>(f, "OK").PerformClick();
				C<ComboBox>(f, "Part").SelectedIndex = 1;
				C<ListBox>(f, "Specs").SelectedIndex = 0;
				C<TextBox>(f, "Field").Text = "changed";
				C<ListBox>(f, "Specs").SelectedIndex = -1;
				// This time Cancel asks and takes the queued No, so the editor stays open; the
				// next Cancel takes Yes and closes it.
				C<Button>(f, "Cancel").PerformClick();
				Assert.Single(shown);
				Assert.True(C<Panel>(f, "Panel").Visible);
				C<Button>(f, "Cancel").PerformClick();
				Assert.False(C<Panel>(f, "Panel").Visible);
				f.Close();
			});
			// Neither Cancel saved, so the file still equals Layout.
			Assert.Equal(Layout, File.ReadAllText(file));
		}

		/// <summary>
		/// A schema with an OrderPrint root holding header, which contains an annotated orderid,
		/// two elements of the named customerType, and an untyped note, plus a second global
		/// element, Other. The two globals give the root chooser its two items, and customerType's
		/// documented custName appears under both customer and invoicee.
		/// </summary>
		const string Xsd = @"<xs:schema xmlns:xs=""http://www.w3.org/2001/XMLSchema"">
  <xs:element name=""OrderPrint""><xs:complexType><xs:sequence>
    <xs:element name=""header""><xs:annotation><xs:documentation>Κεφαλή</xs:documentation></xs:annotation>
      <xs:complexType><xs:sequence>
        <xs:element name=""orderid"" type=""xs:int""><xs:annotation><xs:documentation>Παραγγελία</xs:documentation></xs:annotation></xs:element>
        <xs:element name=""customer"" type=""customerType""/>
        <xs:element name=""invoicee"" type=""customerType""/>
        <xs:element name=""note""/>
      </xs:sequence></xs:complexType></xs:element>
  </xs:sequence></xs:complexType></xs:element>
  <xs:element name=""Other"" type=""xs:string""/>
  <xs:complexType name=""customerType""><xs:sequence>
    <xs:element name=""custName"" type=""xs:string""><xs:annotation><xs:documentation>Όνομα</xs:documentation></xs:annotation></xs:element>
  </xs:sequence></xs:complexType>
</xs:schema>";

		[Fact]
		public void SchemaOffersShortenedFieldNamesWithTheirDocumentation() {
			string file = Temp("schema.xml");
			string xsd = Temp("order.xsd");
			string bad = Temp("bad.xsd");
			File.WriteAllText(file, Layout);
			File.WriteAllText(xsd, Xsd);
			File.WriteAllText(bad, "not a schema");
			Ui.Run(() => {
				FlexUtil.Form1 f = Open(file);
				C<ComboBox>(f, "Part").SelectedIndex = 1;
				C<ListBox>(f, "Specs").SelectedIndex = 0;
				// Two dialogs are answered in order: the schema file dialog gets the XSD path, and
				// the root chooser must list two roots before it is accepted.
				List<string> shown = Ui.Answer(
					d => { ((FlexUtil.SchemaForm)d).fs.FileName.Text = xsd; Ui.Press("Εντάξει")(d); },
					d => { Assert.Equal(2, ((FlexUtil.RootNodeForm)d).Root.Items.Count); Ui.Press("Εντάξει")(d); });
				C<Button>(f, "Schema").PerformClick();
				Assert.Equal(2, shown.Count);
				// After a schema loads, button1 becomes visible and opens the field choices.
				Assert.True(C<Button>(f, "button1").Visible);

				FlexUtil.Choices ch = null;
				List<string> rows = new List<string>();
				// The choices grid is copied row by row as name=documentation, then its first row
				// is selected and accepted.
				Ui.Answer(d => {
					ch = (FlexUtil.Choices)d;
					foreach (DataGridViewRow r in ch.dg.Rows)
						rows.Add(r.Cells[0].Value + "=" + r.Cells[1].Value);
					ch.dg.Rows[0].Selected = true;
					Ui.Press("Εντάξει")(d);
				});
				C<Button>(f, "button1").PerformClick();
				// Rows come in alphabetical order. Names below header leave out the OrderPrint and
				// header levels. Each documentation joins the annotated ancestors with a slash and
				// skips levels that have none, such as customer.
				Assert.Equal(new[] { "customer/custName=Κεφαλή/Όνομα", "header=Κεφαλή", "invoicee/custName=Κεφαλή/Όνομα", "note=Κεφαλή", "orderid=Κεφαλή/Παραγγελία" }, rows);
				// Accepting row 0 puts its name into the Field box.
				Assert.Equal("customer/custName", C<TextBox>(f, "Field").Text);

				// A file that is not a schema must produce an error as the second dialog, after
				// the file dialog.
				shown = Ui.Answer(d => { ((FlexUtil.SchemaForm)d).fs.FileName.Text = bad; Ui.Press("Εντάξει")(d); }, Ui.Press("OK"));
				C<Button>(f, "Schema").PerformClick();
				Assert.Contains("Ακατάλληλο αρχείο XSD (schema)", shown[1]);
				f.Close();
			});
		}

		[Fact]
		public void PrepareTextGivesEachLineACrLf() {
			Ui.Run(() => {
				// Built with a null file so that no layout is opened; the form is disposed without
				// being shown.
				FlexUtil.Form1 f = new FlexUtil.Form1(null);
				// PrepareText is called by name: one leading \n is dropped and every other \n or
				// \r\n becomes \r\n, so "\n\nA" keeps one "\r\n"; null gives an empty string.
				Assert.Equal("A\r\nB\r\nC", Ui.Call(f, "PrepareText", "\nA\r\nB\nC"));
				Assert.Equal("\r\nA", Ui.Call(f, "PrepareText", "\n\nA"));
				Assert.Equal(string.Empty, Ui.Call(f, "PrepareText", new object[] { null }));
				f.Dispose();
			});
		}

		[Fact]
		public void ShippedSchemaOffersTheFieldsOfTheShippedLayout() {
			// Both printorder0.xml and OrderPrint.xsd are read from the test output folder.
			string bin = AppDomain.CurrentDomain.BaseDirectory;
			List<string> offered = new List<string>();
			Ui.Run(() => {
				FlexUtil.Form1 f = Open(Path.Combine(bin, "printorder0.xml"));
				Ui.Answer(d => { ((FlexUtil.SchemaForm)d).fs.FileName.Text = Path.Combine(bin, "OrderPrint.xsd"); Ui.Press("Εντάξει")(d); });
				C<Button>(f, "Schema").PerformClick();
				// The form's lst field is read as an IDictionary, and its keys are taken as the
				// offered field paths.
				foreach (System.Collections.DictionaryEntry e in Ui.Field<System.Collections.IDictionary>(f, "lst"))
					offered.Add((string)e.Key);
				f.Close();
			});
			Assert.Contains("customer/custName", offered);
			Assert.Contains("delivery/address", offered);
			// Every spec field in any region of the shipped layout must be among the offered keys.
			foreach (spec sp in AllSpecs(Read(Path.Combine(bin, "printorder0.xml"))))
				Assert.Contains(sp.field, offered);
		}

		/// <summary>
		/// Gathers the specs of all five regions in order, skipping any region or spec array that
		/// the deserializer left null.
		/// </summary>
		static List<spec> AllSpecs(flex x) {
			List<spec> l = new List<spec>();
			foreach (part p in new part[] { x.reportheader, x.header, x.line, x.footer, x.reportfooter })
				if (p != null && p.spec != null)
					l.AddRange(p.spec);
			return l;
		}
	}
}
