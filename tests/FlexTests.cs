/*
 * Tests for iFlex.ProcessFile, which takes a layout file, a data file and an output path and
 * returns whether it succeeded. Each test compares the output, read back as Windows-1253 text,
 * with the exact lines expected, CRLF endings included. Write and Lay keep their files in one
 * temporary directory and reuse the same names, such as layout.xml and out.txt, so each call
 * replaces the files of the call before it. The cases cover the order layout that ships with the
 * program, page breaks, field formatting, and files that are missing or not valid.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using com.bratanix;
using Xunit;

namespace Tests {
	public class FlexTests {
		/// <summary>
		/// The expected strings contain Greek letters, so they match only if iFlex writes this same
		/// code page.
		/// </summary>
		static readonly Encoding Greek = Encoding.GetEncoding(1253);
		static readonly string Dir = Path.Combine(Path.GetTempPath(), "iflex-tests");

		/// <summary>
		/// Creates the directory each time, overwrites any file of the same name, and returns the
		/// full path for ProcessFile.
		/// </summary>
		static string Write(string name, string text) {
			Directory.CreateDirectory(Dir);
			string p = Path.Combine(Dir, name);
			File.WriteAllText(p, text);
			return p;
		}

		/// <summary>
		/// The old output is deleted first, so a file left by an earlier test cannot make this one
		/// pass. With no codes given, CodesFile points to none.xml, which nothing here writes.
		/// </summary>
		static string Lay(string layout, string data, string codes = null) {
			iFlex f = new iFlex();
			f.CodesFile = codes == null ? Path.Combine(Dir, "none.xml") : Write("codes.xml", codes);
			string output = Path.Combine(Dir, "out.txt");
			File.Delete(output);
			Assert.True(f.ProcessFile(Write("layout.xml", layout), Write("data.xml", data), output));
			return File.ReadAllText(output, Greek);
		}

		[Fact]
		public void LaysOutAnOrderPrintWithTheShippedLayout() {
			OrderPrint op = new OrderPrint();
			op.FlexInstructions = new FlexInstructions();
			op.FlexInstructions.FILine = new FlexInstructionsFILine();
			op.FlexInstructions.FILine.keyField = "OrderPrint/line";
			op.header = new HeaderData();
			op.header.orderid = 1001;
			op.header.table = "Τραπέζι 12";
			op.header.orderdate = "13/12/2026";
			op.header.ordertime = "10:30";
			LineData a = new LineData(), b = new LineData();
			a.@case = b.@case = 1;
			a.Desc = "Καφές φρέντο"; a.Quantity = 2; a.ValueAfterDiscount = 7.00m;
			b.Desc = "Πίτα"; b.Quantity = 1; b.ValueAfterDiscount = 3.5m;
			a.QuantitySpecified = b.QuantitySpecified = a.ValueAfterDiscountSpecified = b.ValueAfterDiscountSpecified = true;
			op.line = new LineData[] { a, b };
			op.footer = new FooterData();
			op.footer.Totals = new Totals();
			op.footer.Totals.GrandTotal = 10.5m;
			op.footer.signature = "$$EAFDSS14..$$";
			// As Form1.ProcessPage writes it.
			string data = Path.Combine(Dir, "order.xml");
			Directory.CreateDirectory(Dir);
			XmlTextWriter w = new XmlTextWriter(data, Encoding.UTF8);
			new XmlSerializer(typeof(OrderPrint)).Serialize(w, op);
			w.Close();
			string layout = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "printorder0.xml");
			string output = Path.Combine(Dir, "order.txt");
			Assert.True(new iFlex().ProcessFile(layout, data, output));
			Assert.Equal(
				"Παραγγελία: 1001        Τραπέζι 12\r\n" +
				"Ημερομηνία: 13/12/2026 Ώρα: 10:30\r\n" +
				"----------------------------------------\r\n" +
				"Καφές φρέντο                  2     7.00\r\n" +
				"Πίτα                          1     3.50\r\n" +
				"----------------------------------------\r\n" +
				"Σύνολο:                            10.50\r\n" +
				"$$EAFDSS14..$$\r\n", File.ReadAllText(output, Greek));
		}

		/// <summary>
		/// The page is six lines long, with at most two lines per page. accIdx 1 adds each qty to
		/// ACC1, which the footer and the report footer print as a running total.
		/// </summary>
		const string Pages = @"<flex>
  <reportheader><fixedlines case=""0"">REPORT</fixedlines></reportheader>
  <header><fixedlines case=""0"">HEAD0</fixedlines><fixedlines case=""1"">HEAD1</fixedlines><spec field=""no"" col=""7"" case=""1"" /></header>
  <line max=""2"">
    <spec field=""name"" width=""6"" case=""1"" />
    <spec field=""qty"" num=""true"" col=""8"" width=""5"" dec=""1"" accIdx=""1"" case=""1"" />
    <spec field=""##BOLD"" col=""1"" case=""2"" />
    <spec field=""name"" col=""3"" case=""2"" />
  </line>
  <footer><fixedlines case=""0"">carry</fixedlines><spec field=""##ACC1"" num=""true"" col=""8"" width=""5"" dec=""1"" /></footer>
  <reportfooter><fixedlines case=""0"">total</fixedlines><spec field=""##ACC1"" num=""true"" col=""8"" width=""5"" dec=""1"" /></reportfooter>
  <pagelines>6</pagelines>
</flex>";

		[Fact]
		public void BreaksPagesWithCasesAccumulatorsAndEscapeCodes() {
			// FIHeader case 1 picks HEAD1 over HEAD0. The last line is case 2, which prints the
			// BOLD escape code before its name.
			StringBuilder d = new StringBuilder("<OrderPrint><FlexInstructions><FIHeader case=\"1\" /><FILine keyField=\"OrderPrint/line\" /></FlexInstructions><no>42</no>");
			for (int i = 1; i <= 5; i++)
				d.AppendFormat("<line case=\"1\"><name>item{0}</name><qty>{0}</qty></line>", i);
			d.Append("<line case=\"2\"><name>note</name></line></OrderPrint>");
			string text = Lay(Pages, d.ToString(), "<esccodes><code name=\"BOLD\">27 69</code></esccodes>");
			Assert.Equal(string.Join("\r\n", new[] {
				"REPORT", "HEAD1 42", "item1    1.0", "item2    2.0", "carry    3.0", "",
				"HEAD1 42", "item3    3.0", "item4    4.0", "carry   10.0", "", "",
				"HEAD1 42", "item5    5.0", "\u001bE  note", "total   15.0", "", "" }) + "\r\n", text);
		}

		[Fact]
		public void ReportFooterThatDoesNotFitGoesOnANewPage() {
			const string layout = @"<flex><header><fixedlines case=""0"">H</fixedlines></header>
  <line><spec field=""v"" /></line>
  <footer><fixedlines case=""0"">F</fixedlines></footer>
  <reportfooter><fixedlines case=""0"">R1
R2</fixedlines></reportfooter><pagelines>4</pagelines></flex>";
			// With four lines per page, H a b F fills the first page, so the two-line report
			// footer moves to a new page under H and is padded to four lines.
			string text = Lay(layout, "<d><FlexInstructions><FILine keyField=\"d/l\" /></FlexInstructions><l><v>a</v></l><l><v>b</v></l></d>");
			Assert.Equal("H\r\na\r\nb\r\nF\r\nH\r\nR1\r\nR2\r\n\r\n", text);
			// Without pagelines nothing is filled and the report footer follows the lines.
			text = Lay(layout.Replace("<pagelines>4</pagelines>", "<pagelines>0</pagelines>"), "<d><FlexInstructions><FILine keyField=\"d/l\" /></FlexInstructions><l><v>a</v></l></d>");
			Assert.Equal("H\r\na\r\nR1\r\nR2\r\n", text);
		}

		[Fact]
		public void FormatsFieldsByPathIndexOffsetWidthAndMask() {
			const string layout = @"<flex><header><fixedlines case=""0"">..........|..........|..........</fixedlines>
  <spec field=""customer/phone"" idx=""2"" col=""1"" />
  <spec field=""code"" offset=""2"" width=""3"" col=""12"" />
  <spec field=""Τιμή:"" lit=""true"" col=""16"" width=""0"" />
  <spec field=""zero"" num=""true"" mask=""2"" width=""6"" dec=""2"" col=""23"" />
  <spec field=""price"" num=""true"" dec=""2"" row=""2"" col=""1"" width=""6"" />
  <spec field=""price"" num=""true"" dec=""0"" row=""2"" col=""8"" />
  <spec field=""name"" row=""2"" col=""12"" width=""8"" />
  <spec field=""missing"" row=""3"" col=""2"" width=""2"" />
</header><pagelines>0</pagelines></flex>";
			const string data = "<o><delivery><phone>111</phone><phone>222</phone></delivery><customer><phone>333</phone><phone>444</phone></customer>" +
				"<code>AB12345</code><zero>0</zero><price>12.345</price><name>Καφές φρέντο</name></o>";
			// idx 2 takes the second customer phone, 444, and skips the delivery phones. offset 2
			// with width 3 turns AB12345 into 123. mask 2 prints the zero as six blanks. 12.345
			// prints as " 12.35" with dec 2 and as "12" with dec 0. The missing field leaves the
			// third line empty.
			Assert.Equal("444.......|123.Τιμή:.|      ....\r\n" + " 12.35 12  Καφές φρ\r\n" + "\r\n", Lay(layout, data));
		}

		[Fact]
		public void MissingOrBadFilesGiveFalseAndNoOutput() {
			string good = Write("good.xml", "<flex><header><fixedlines case=\"0\">x</fixedlines></header></flex>");
			string data = Write("gooddata.xml", "<a/>");
			string output = Path.Combine(Dir, "none.txt");
			// The three cases are a layout file that does not exist, a layout whose root is not
			// flex, and data that is not XML.
			foreach (string[] c in new[] {
				new[] { Path.Combine(Dir, "absent.xml"), data },
				new[] { Write("notlayout.xml", "<order/>"), data },
				new[] { good, Write("notxml.xml", "plain text") } }) {
				File.Delete(output);
				Assert.False(new iFlex().ProcessFile(c[0], c[1], output));
				Assert.False(File.Exists(output));
			}
		}
	}
}
