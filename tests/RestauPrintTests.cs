using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Net.Sockets;
using System.Text;
using Thread = System.Threading.Thread;
using System.Linq;
using System.Windows.Forms;
using com.bratanix;
using com.bratanix.RestauPrint;
using Microsoft.Win32;
using Xunit;

namespace Tests {
	/// <summary>
	/// RestauPrint's Form1 against the shop server stand-in on port 80 and MariaDB.
	/// </summary>
	public class RestauPrintTests {
		const int Port = 11100;
		static readonly string Spool = Path.Combine(Path.GetTempPath(), "restauprint-tests");
		static readonly string Tam = Path.Combine(Spool, "tam");
		static readonly string FailedFile = Path.Combine(Path.GetTempPath(), "3-Failed.xml");

		// The key Form1 builds from its first argument.
		static string Key() {
			string[] args = Environment.GetCommandLineArgs();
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
				k.SetValue("PrinterPositions", "1\r\nBar\r\nBARPRN\r\n2\r\nCash\r\nCASHPRN\r\n3\r\nTam\r\nTAMPRN\r\n");
			}
		}

		static DataTable Sql(string sql, params object[] values) {
			iRemoteQuery q = new iRemoteQuery(null, "http://localhost/ishop/ishop_xml.php", "7", "secret", sql, values);
			q.Send();
			Assert.False(q.Error, sql);
			return q.DataSet.Tables[0];
		}

		static void ResetRows() {
			Sql("DELETE FROM ishop_prpre WHERE PRTYPE=5");
			Sql("UPDATE ishop_prpre SET PRDONE=0");
			if (Directory.Exists(Spool))
				Directory.Delete(Spool, true);
			Directory.CreateDirectory(Spool);
			File.Delete(FailedFile);
			Environment.SetEnvironmentVariable("PRINT_SPOOL", Spool);
		}

		static int Done(int order, int type) {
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
			using (TcpClient c = new TcpClient("localhost", Port)) {
				byte[] b = Encoding.ASCII.GetBytes(pos + "\n");
				c.GetStream().Write(b, 0, b.Length);
			}
		}

		// Starts the form as Program.Main does and waits for its connection.
		static Form1 Start() {
			Form1 f = new Form1();
			f.Show();
			Ui.Until(() => Text(f) != string.Empty);
			// Form1 looks for its layouts beside the program, here the test host.
			foreach (string field in new[] { "FlexFileFrm", "EscFile" }) {
				System.Reflection.FieldInfo fi = typeof(Form1).GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
				fi.SetValue(f, ((string)fi.GetValue(f)).Replace(Application.StartupPath, AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/')));
			}
			return f;
		}

		static string Text(Form1 f) {
			return Ui.Field<ToolStripStatusLabel>(f, "sl1").Text ?? string.Empty;
		}

		static void Exit(Form1 f) {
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
			Sql("INSERT INTO ishop_prpre SELECT ORDERID, ORDLINE, SUBID, 5, 3, 3, PRINTSEQ, 0, FLEXNO, PRCOMMAND, PRPARAM, INAME FROM ishop_prpre WHERE ORDERID=1001");
			Settings("secret");
			Ui.Run(() => {
				Form1 f = Start();
				Assert.Equal("Connection OK", Text(f));
				Notify(1);
				Ui.Until(() => Done(1001, 1) == 2);
				string bar = Printed("BARPRN");
				Assert.Contains("Παραγγελία: 1001        Τραπέζι 12", bar);
				Assert.Contains("Καφές φρέντο                  2     7.00", bar);

				Notify(2);
				Ui.Until(() => Done(1002, 2) == 1);
				string receipt = Printed("CASHPRN");
				Assert.Contains("Σύνολο:                             9.00", receipt);
				Assert.DoesNotContain("$$EAFDSS", receipt);
				Assert.Contains(" STANDIN1", receipt);

				Notify(3);
				Ui.Until(() => Directory.Exists(Tam) && Directory.GetFiles(Tam, "*.txt").Length == 1 && Done(1001, 5) == 2);
				Assert.Null(Printed("TAMPRN"));
				Exit(f);
			});
		}

		[Fact]
		public void AnUnsignedReceiptIsNotPrinted() {
			ResetRows();
			Settings("secret", 1, "localhost:1");
			Ui.Run(() => {
				// With a polling period the positions are checked without a notification.
				Form1 f = Start();
				Ui.Until(() => Done(1001, 1) == 2);
				Ui.Until(() => Sql("SELECT * FROM ishop_prpre WHERE ORDERID=1002 AND PRDONE=99").Rows.Count == 1);
				Thread.Sleep(2000);
				Assert.Null(Printed("CASHPRN"));
				Assert.Equal(0, Done(1002, 2));
				Exit(f);
			});
		}

		[Fact]
		public void FailedDonePostsAreRetriedAndKeptAcrossARestart() {
			ResetRows();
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
			Params loaded = new Params(Key().Substring(9));
			loaded.Load();
			Assert.Equal("/tmp/other", loaded.TamFolder);
			Assert.Equal(5, loaded.PollingPeriod);
			Assert.Equal("secret", loaded.PostPassword);
			Assert.Equal(4, loaded.PrinterPositions.Count);
			PrinterPosition k = (PrinterPosition)loaded.PrinterPositions[3];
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
	}
}
