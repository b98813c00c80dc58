/*
 * Runs the RestauPrint form end to end against the shop's HTTP query endpoint and its database.
 * Each test first resets the print queue rows, the spool folder and the failed-post file, then
 * writes registry settings. It starts the form and either sends position numbers to the form's TCP
 * port or lets it poll. Checks cover rows marked done, files written per printer under
 * PRINT_SPOOL, and the failed-post file. Direct SQL uses user 7 and password secret, the
 * credentials the form gets when a test wants it connected. Exit answers the close prompt and
 * requires every worker thread to be gone.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Text;
using Thread = System.Threading.Thread;
using System.Linq;
using System.Windows.Forms;
using com.bratanix;
using com.bratanix.RestauPrint;
using Form1 = com.bratanix.RestauPrint.Form1;
using Microsoft.Win32;
using Xunit;

namespace Tests {
	/// <summary>
	/// RestauPrint's Form1 against the shop server stand-in on port 80 and MariaDB.
	/// </summary>
	public class RestauPrintTests : IDisposable {
		const int Port = 11100;
		/// <summary>
		/// Handed to the form through PRINT_SPOOL in ResetRows; Printed reads one subfolder per
		/// printer name beneath it.
		/// </summary>
		static readonly string Spool = Path.Combine(Path.GetTempPath(), "restauprint-tests");
		static readonly string Tam = Path.Combine(Spool, "tam");
		/// <summary>
		/// Fixed path of the failed-post file: ResetRows deletes it, and the retry test writes it.
		/// </summary>
		static readonly string FailedFile = Path.Combine(Path.GetTempPath(), "3-Failed.xml");
		readonly IDisposable saved = Ui.KeepKey(Registry.CurrentUser, Key());

		public void Dispose() {
			saved.Dispose();
		}

		// The key Form1 builds from its first argument.
		static string Key() {
			string[] args = Environment.GetCommandLineArgs();
			// With no argument, or a blank one, the key is Software\RestauPrint; otherwise the
			// argument is appended as a subkey.
			return @"Software\RestauPrint" + (args.Length >= 2 && args[1].Trim() != string.Empty ? @"\" + args[1] : string.Empty);
		}

		static void Settings(string password, int polling = 0, string eafdss = "localhost") {
			Registry.CurrentUser.DeleteSubKeyTree(Key(), false);
			using (RegistryKey k = Registry.CurrentUser.CreateSubKey(Key())) {
				k.SetValue("PostUser", 7);
				k.SetValue("PostPassword", password);
				k.SetValue("Port", Port);
				k.SetValue("PollingPeriod", polling);
				k.SetValue("EafdssURL", eafdss);
				k.SetValue("TamFolder", Tam);
				// Positions are stored as CRLF lines in threes, giving number, name and printer,
				// which makes four positions, 1 to 4, sent to BARPRN, CASHPRN, TAMPRN and GRPPRN.
				k.SetValue("PrinterPositions", "1\r\nBar\r\nBARPRN\r\n2\r\nCash\r\nCASHPRN\r\n3\r\nTam\r\nTAMPRN\r\n4\r\nGroups\r\nGRPPRN\r\n");
			}
		}

		static DataTable Sql(string sql, params object[] values) {
			// Every query uses the same URL and credentials, and values fill the ? placeholders in
			// order; a failed query fails the test with the SQL text as its message.
			iRemoteQuery q = new iRemoteQuery(null, "http://localhost/ishop/ishop_xml.php", "7", "secret", sql, values);
			q.Send();
			Assert.False(q.Error, sql);
			return q.DataSet.Tables[0];
		}

		static void ResetRows() {
			// Removes rows added by earlier tests, namely type 5 and position 4 queue rows,
			// sub-lines and order 1003 lines; it then marks every queue row undone and recreates
			// an empty spool.
			Sql("DELETE FROM ishop_prpre WHERE PRTYPE=5 OR PRINTPOS=4");
			Sql("DELETE FROM order_line WHERE SUBID>0 OR ORDERID=1003");
			Sql("UPDATE ishop_prpre SET PRDONE=0");
			if (Directory.Exists(Spool))
				Directory.Delete(Spool, true);
			Directory.CreateDirectory(Spool);
			File.Delete(FailedFile);
			// Set in the test process, which the form runs in.
			Environment.SetEnvironmentVariable("PRINT_SPOOL", Spool);
		}

		static int Done(int order, int type) {
			// Counts queue rows of that order and print type marked done with PRDONE=1.
			return Sql("SELECT * FROM ishop_prpre WHERE ORDERID=? AND PRTYPE=? AND PRDONE=1", order, type).Rows.Count;
		}

		static string Printed(string printer) {
			string dir = Path.Combine(Spool, printer);
			if (!Directory.Exists(dir))
				return null;
			StringBuilder sb = new StringBuilder();
			foreach (string f in Directory.GetFiles(dir))
				sb.Append(File.ReadAllText(f, Encoding.GetEncoding(1253)));
			return sb.ToString();
		}

		static void Notify(int pos) {
			Ui.SendLine(Port, pos.ToString());
		}

		// Starts the form as Program.Main does and waits for its connection.
		static Form1 Start() {
			// A non-empty status label is taken as the connection attempt having finished.
			Form1 f = new Form1();
			f.Show();
			Ui.Until(() => Text(f) != string.Empty);
			// Form1 looks for its layouts beside the program, here the test host.
			foreach (string field in new[] { "FlexFileFrm", "EscFile" }) {
				System.Reflection.FieldInfo fi = typeof(Form1).GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
				// Replaces the StartupPath prefix with the test base directory, trimmed of its
				// trailing slash so the joined path keeps a single separator.
				fi.SetValue(f, ((string)fi.GetValue(f)).Replace(Application.StartupPath, AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/')));
			}
			return f;
		}

		static string Text(Form1 f) {
			return Ui.Field<ToolStripStatusLabel>(f, "sl1").Text ?? string.Empty;
		}

		static void Exit(Form1 f) {
			// Yes is queued for the exit prompt, and the FormClosed flag lets Until wait for the
			// close; afterwards the threads list must be empty.
			Ui.Answer(Ui.Press("Yes"));
			bool closed = false;
			f.FormClosed += (s, e) => closed = true;
			Ui.Field<ToolStripMenuItem>(f, "ExitToolStripMenuItem").PerformClick();
			Ui.Until(() => closed);
			Assert.Empty(Ui.Field<ArrayList>(f, "threads"));
		}

		[Fact]
		public void ConnectsWithTheResellersPasswordAndRetries() {
			ResetRows();
			Settings("wrong");
			Ui.Run(() => {
				Form1 f = Start();
				// A wrong password leaves the failure status and a 30-second retry timer running;
				// with the right password, a tick called by hand reconnects and stops the timer.
				Assert.Equal("Connection failed", Text(f));
				Timer retry = Ui.Field<Timer>(f, "retry_timer");
				Assert.True(retry.Enabled);
				Assert.Equal(30000, retry.Interval);
				Ui.Field<Params>(f, "iprm").PostPassword = "secret";
				Ui.Call(f, "retry_timer_Tick", retry, EventArgs.Empty);
				Assert.Equal("Connection OK", Text(f));
				Assert.False(retry.Enabled);
				Exit(f);
			});
		}

		[Fact]
		public void PrintsSignsAndHandsToTheCashRegisterOnNotification() {
			ResetRows();
			// Copies order 1001's queue rows as type 5, which notification 3 is later expected to
			// complete.
			Sql("INSERT INTO ishop_prpre SELECT ORDERID, ORDLINE, SUBID, 5, 3, 3, PRINTSEQ, 0, FLEXNO, PRCOMMAND, PRPARAM, INAME FROM ishop_prpre WHERE ORDERID=1001");
			Settings("secret");
			Ui.Run(() => {
				Form1 f = Start();
				Assert.Equal("Connection OK", Text(f));
				Notify(1);
				// Position 1 must mark both type 1 rows of order 1001 done and write the header
				// and line to BARPRN; the text is matched with its exact spacing.
				Ui.Until(() => Done(1001, 1) == 2);
				string bar = Printed("BARPRN");
				Assert.Contains("Παραγγελία: 1001        Τραπέζι 12", bar);
				Assert.Contains("Καφές φρέντο                  2     7.00", bar);

				Notify(2);
				Ui.Until(() => Done(1002, 2) == 1);
				string receipt = Printed("CASHPRN");
				Assert.Contains("Σύνολο:                             9.00", receipt);
				// The receipt must no longer hold the $$EAFDSS marker and must contain the
				// expected signature string.
				Assert.DoesNotContain("$$EAFDSS", receipt);
				Assert.Contains(" STANDIN1", receipt);

				Notify(3);
				// Position 3 writes one .txt file into the Tam folder instead of printing, so
				// TAMPRN stays absent.
				Ui.Until(() => Directory.Exists(Tam) && Directory.GetFiles(Tam, "*.txt").Length == 1 && Done(1001, 5) == 2);
				Assert.Null(Printed("TAMPRN"));
				Exit(f);
			});
		}

		[Fact]
		public void AnUnsignedReceiptIsNotPrinted() {
			ResetRows();
			// Polling runs every 1, and the signing address localhost:1 is not expected to answer,
			// so order 1002's receipt must be marked 99 and never printed.
			Settings("secret", 1, "localhost:1");
			Ui.Run(() => {
				// With a polling period the positions are checked without a notification.
				Form1 f = Start();
				Ui.Until(() => Done(1001, 1) == 2);
				Ui.Until(() => Sql("SELECT * FROM ishop_prpre WHERE ORDERID=1002 AND PRDONE=99").Rows.Count == 1);
				// The two-second wait gives later passes a chance to print, which must not happen.
				Thread.Sleep(2000);
				Assert.Null(Printed("CASHPRN"));
				Assert.Equal(0, Done(1002, 2));
				Exit(f);
			});
		}

		[Fact]
		public void FailedDonePostsAreRetriedAndKeptAcrossARestart() {
			ResetRows();
			// Order 1001 is marked 99, and the file lists it together with 4242, which has no
			// rows. At start the form must repost 1001's done mark, drop it from the file and keep
			// 4242.
			Sql("UPDATE ishop_prpre SET PRDONE=99 WHERE ORDERID=1001");
			File.WriteAllText(FailedFile, "<FailedPosts><FailedPost><OrderID>1001</OrderID><OrdLine>1</OrdLine><PrType>1</PrType><PrID>1</PrID></FailedPost>" +
				"<FailedPost><OrderID>4242</OrderID><OrdLine>1</OrdLine><PrType>1</PrType><PrID>1</PrID></FailedPost></FailedPosts>");
			Settings("secret");
			Ui.Run(() => {
				Form1 f = Start();
				Ui.Until(() => Done(1001, 1) == 1);
				Exit(f);
			});
			string kept = File.ReadAllText(FailedFile);
			Assert.Contains("<OrderID>4242</OrderID>", kept);
			Assert.DoesNotContain("<OrderID>1001</OrderID>", kept);
			Ui.Run(() => {
				Form1 f = Start();
				// A second start must load the kept entry into fps.
				FailedPosts fps = Ui.Field<FailedPosts>(f, "fps");
				Assert.Equal(4242, fps.FailedPost[0].OrderID);
				Exit(f);
			});
		}

		[Fact]
		public void SettingsAreSavedByOkAndLoadedAtTheNextStart() {
			ResetRows();
			Settings("secret");
			Ui.Run(() => {
				Form1 f = Start();
				// Cancel in the first settings menu keeps TamFolder; OK in the second menu applies
				// and saves the edits.
				Ui.Answer(d => Ui.Press("Άκυρο")(d));
				Ui.Field<ToolStripMenuItem>(f, "ParamsToolStripMenuItem").PerformClick();
				Assert.Equal(Tam, Ui.Field<Params>(f, "iprm").TamFolder);
				Ui.Answer(d => {
					Params p = (Params)Ui.All(d).OfType<PropertyGrid>().First().SelectedObject;
					p.TamFolder = "/tmp/other";
					p.PollingPeriod = 5;
					p.PrinterPositions.Add(new PrinterPosition(9, "Κουζίνα", "KITCHEN"));
					Ui.Press("Εντάξει")(d);
				});
				Ui.Field<ToolStripMenuItem>(f, "παράμετροιToolStripMenuItem").PerformClick();
				Assert.Equal("/tmp/other", Ui.Field<Params>(f, "iprm").TamFolder);
				Exit(f);
			});
			// "Software\" is 9 characters long, so Substring(9) gives Params the part of the key
			// below it.
			Params loaded = new Params(Key().Substring(9));
			loaded.Load();
			Assert.Equal("/tmp/other", loaded.TamFolder);
			Assert.Equal(5, loaded.PollingPeriod);
			Assert.Equal("secret", loaded.PostPassword);
			// The four positions from Settings plus the one added give five, with the new one
			// last.
			Assert.Equal(5, loaded.PrinterPositions.Count);
			PrinterPosition k = (PrinterPosition)loaded.PrinterPositions[4];
			Assert.Equal("9 Κουζίνα KITCHEN", k.Pos + " " + k.Name + " " + k.Printer);
		}

		[Fact]
		public void MinimizingHidesIntoTheTray() {
			ResetRows();
			Settings("secret");
			Ui.Run(() => {
				Form1 f = Start();
				NotifyIcon tray = Ui.Field<NotifyIcon>(f, "TrayIcon");
				f.WindowState = FormWindowState.Minimized;
				Ui.Until(() => !f.Visible);
				Assert.True(tray.Visible);
				// The restore menu shows the form again at normal state and hides the tray icon.
				Ui.Field<ToolStripMenuItem>(f, "επαναφοράToolStripMenuItem").PerformClick();
				Ui.Until(() => f.Visible && f.WindowState == FormWindowState.Normal);
				Assert.False(tray.Visible);
				// Έξοδος asks while threads run: No keeps the program going.
				Ui.Answer(Ui.Press("No"));
				Ui.Field<ToolStripMenuItem>(f, "έξοδοςToolStripMenuItem").PerformClick();
				Assert.True(f.Visible);
				Exit(f);
			});
		}

		[Fact]
		public void EachPrintIdIsAPageAndSubLinesTakeTheirOwnCase() {
			ResetRows();
			Sql("INSERT INTO order_line SELECT ORDERID, ORDLINE, 1, 'X1', '', 'Χωρίς ζάχαρη', UNIT, '', -1, 0.5, 0.5, 0.5, 0.4, 0.5, VATPER, 0, 0, 0, 1 FROM order_line WHERE ORDERID=1001 AND ORDLINE=1");
			Sql("INSERT INTO order_line SELECT ORDERID, ORDLINE, 2, 'X2', '', 'Με γάλα', UNIT, '', 1, 0.3, 0.3, 0.3, 0.2, 0.3, VATPER, 0, 0, 0, 1 FROM order_line WHERE ORDERID=1001 AND ORDLINE=1");
			Sql("INSERT INTO ishop_prpre VALUES (1001, 1, 0, 1, 5, 4, 1, 0, 7, 'sh', ?, ''), (1001, 1, 1, 1, 5, 4, 2, 0, 7, 'sh', ?, ''), " +
				"(1001, 1, 2, 1, 5, 4, 3, 0, 7, 'sh', ?, ''), (1001, 2, 0, 1, 6, 4, 1, 0, 7, 'sh', ?, ''), " +
				"(1003, 1, 0, 1, 7, 4, 1, 0, 7, 'sh', ?, ''), (1002, 1, 0, 1, 8, 4, 1, 0, 7, 'no-such-command', '{FILE}', '')", Command, Command, Command, Command, Command);
			// Order 1003 has a discount and no member row.
			Sql("REPLACE INTO order_main VALUES (1003, 3, 'T99', 7, 0, '', '', 10, 1.00, 8.00, 1.04, 9.04)");
			Sql("INSERT INTO order_line VALUES (1003, 1, 0, 'S1', '', 'Σαλάτα', 'τεμ', '', 1, 9.00, 9.00, 9.00, 8.00, 9.00, 13, 10, 8.00, 1.04, 2)");
			Settings("secret");
			System.Collections.Generic.List<string> shown = null;
			Ui.Run(() => {
				Form1 f = Start();
				shown = Ui.Answer(Ui.Press("OK"));
				Notify(4);
				// Five of the six position 4 rows must be done and exactly one message shown.
				Ui.Until(() => Sql("SELECT * FROM ishop_prpre WHERE PRINTPOS=4 AND PRDONE=1").Rows.Count == 5 && shown.Count == 1);
				Exit(f);
			});
			// A print command that cannot be started is reported.
			Assert.Contains("no-such-command", shown[0]);
			string[] docs = Directory.GetFiles(Path.Combine(Spool, "GRPPRN"));
			// One document for each group that printed; the sub-lines follow their line, each with
			// quantity 2.
			Assert.Equal(3, docs.Length);
			string all = Printed("GRPPRN");
			Assert.Contains("1 Καφές φρέντο     2\r\n2 Χωρίς ζάχαρη     2\r\n3 Με γάλα          2\r\n", all);
			Assert.Contains("1 Πίτα             1\r\n", all);
			// The total before the discount.
			Assert.Contains("1 Σαλάτα           1\r\n    9.00", all);
		}

		/// <summary>
		/// The script path is resolved from the test folder, and {PRINTER} and {FILE} are left as
		/// placeholders in the command text.
		/// </summary>
		static readonly string Command = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/printcmd.sh")) + " {PRINTER} {FILE}";

		[Fact]
		public void ParamsKeepTheirRangesAndTheirPrinterPositions() {
			string key = Key().Substring(@"Software\".Length);
			Params p = new Params(key);
			p.Port = 0;
			// Ports of 0 and 65536 fall back to 11000, while 65535 is kept; a negative
			// PollingPeriod becomes 0.
			Assert.Equal(11000, p.Port);
			p.Port = 65536;
			Assert.Equal(11000, p.Port);
			p.Port = 65535;
			Assert.Equal(65535, p.Port);
			p.PollingPeriod = -3;
			Assert.Equal(0, p.PollingPeriod);
			p.PrinterPositions.Add(new PrinterPosition(1, "Bar", "EPSON"));
			p.PrinterPositions.Add(new PrinterPosition(12, "Κουζίνα", "HP 1"));
			p.Save();
			Params q = new Params(key);
			q.Load();
			Assert.Equal(65535, q.Port);
			Assert.Equal(2, q.PrinterPositions.Count);
			// ToString gives the number, the name, and the printer in parentheses.
			Assert.Equal("12 Κουζίνα (HP 1)", q.PrinterPositions[1].ToString());
			// An empty list removes the value, and a later Load keeps the list it has.
			p.PrinterPositions.Clear();
			p.Save();
			q.Load();
			Assert.Equal(2, q.PrinterPositions.Count);
			// A clone has positions of its own.
			Params c = (Params)q.Clone();
			((PrinterPosition)c.PrinterPositions[0]).Name = "changed";
			Assert.Equal("Bar", ((PrinterPosition)q.PrinterPositions[0]).Name);
		}

		[Fact]
		public void PrinterPositionsAreAddedChangedAndRemovedInTheirDialog() {
			// The dialog adds a third position, numbered 3, then removes the first; with Άκυρο the
			// removal is discarded.
			ArrayList before = new ArrayList { new PrinterPosition(1, "Bar", "EPSON"), new PrinterPosition(2, "Cash", "HP") };
			object after = null, cancelled = null;
			Ui.Run(() => {
				Ui.Answer(d => {
					Ui.Press("+")(d);
					Ui.Field<TextBox>(d, "PosName").Text = "Κουζίνα";
					Ui.Field<ComboBox>(d, "Printer").Text = "KITCHEN";
					Ui.Field<ListBox>(d, "List").SelectedIndex = 0;
					Ui.Press("X")(d);
					Ui.Press("Εντάξει")(d);
				});
				after = new PrinterPositionEditor().EditValue(null, null, before);
				Ui.Answer(d => { Ui.Press("X")(d); Ui.Press("Άκυρο")(d); });
				cancelled = new PrinterPositionEditor().EditValue(null, null, before);
			});
			ArrayList l = (ArrayList)after;
			Assert.Equal(new[] { "2 Cash (HP)", "3 Κουζίνα (KITCHEN)" }, l.ToArray().Select(o => o.ToString()).ToArray());
			// On cancel EditValue must return the very same list object, and before is left with
			// its two entries in both cases.
			Assert.Same(before, cancelled);
			Assert.Equal(2, before.Count);
		}

		[Fact]
		public void RepeatedColumnsAreNamedAfterTheirMarker() {
			// A column with a leading underscore is a marker, named in upper case without the
			// underscore. Later repeated names get the latest marker and a dot: the second A,
			// after _xx, becomes XX.A, while C stays C until it repeats after _yy.
			DataTable t = Sql("SELECT 1 A, 2 B, 0 '_xx', 3 A, 4 C, 0 '_yy', 5 B, 6 C");
			Assert.Equal("A B _XX XX.A C _YY YY.B YY.C", string.Join(" ", t.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));
			// Form1 reads them in lower case, as im.STATE.
			Assert.Equal(5, t.Rows[0]["yy.B"]);
		}
	}
}
