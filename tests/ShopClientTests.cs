/*
 * Checks the shop query clients iADO and cISHOP1 against the local shop server on port 80 with
 * MariaDB, and against a one-shot HttpListener on port 18080 that returns fixed XML. Each test
 * queues queries, parameters or order data, runs ExecuteSync or ExecuteAsync, then reads the batch
 * outcome from ret and mesg and each query's outcome through Query(n). Request-building tests
 * compare the bytes from prepare_query without sending anything. The async test runs on the shared
 * STA thread from Ui, so the completion handler fires on the caller's form.
 */
using System;
using System.Data;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using com.bratanix;
using Xunit;

namespace Tests {
	/// <summary>
	/// The shop's query client against the shop server stand-in on port 80 and MariaDB, as .ci/run
	/// starts them.
	/// </summary>
	public class ShopClientTests {
		[Fact]
		public void QueriesComeBackAsTypedRows() {
			iADO a = new iADO("localhost");
			// The two AddParam calls fill the two ? marks of the query queued before them, in
			// order.
			a.AddQuery("SELECT ORDERID, GRANDTOTAL, MBR_LOGIN FROM order_main WHERE AGENTID=? AND ORDERID>=? ORDER BY ORDERID");
			a.AddParam(3);
			a.AddParam("1001");
			// A failing query in the middle leaves the batch's ret true: the failure shows only in
			// Query(1).Ret and its Mesg, and query 2 still runs.
			a.AddQuery("SELECT nosuchcolumn FROM order_main");
			a.AddQuery("SELECT COUNT(*) AS N, 'a&b=c+d' AS S FROM ishop_mbr WHERE LOGIN LIKE 'T%'");
			Assert.True(a.ExecuteSync());
			Assert.True(a.ret);
			DataTable t = a.Query(0).DataSet.Tables[0];
			Assert.True(t.Rows.Count >= 2);
			// Columns come back keyed by name and typed: ORDERID as int, GRANDTOTAL as decimal.
			Assert.Equal(1001, t.Rows[0]["ORDERID"]);
			Assert.Equal(10.00m, t.Rows[0]["GRANDTOTAL"]);
			Assert.Equal("T12", t.Rows[0]["MBR_LOGIN"]);
			Assert.False(a.Query(1).Ret);
			Assert.Contains("nosuchcolumn", a.Query(1).Mesg);
			DataRow r = a.Query(2).DataSet.Tables[0].Rows[0];
			// The count is 2, and the literal with &, = and + comes back unchanged after the query
			// text has been URL-encoded.
			Assert.Equal("2 a&b=c+d", r["N"] + " " + r["S"]);
		}

		[Fact]
		public void AServerThatDoesNotAnswerFailsTheConnection() {
			// Nothing listens on port 1, so the run fails before any query and mesg starts with
			// "Connection failed: ".
			iADO a = new iADO("localhost:1");
			a.AddQuery("SELECT 1");
			a.ExecuteSync();
			Assert.False(a.ret);
			Assert.StartsWith("Connection failed: ", a.mesg);
		}

		[Fact]
		public void ConvertsEachMetaTypeAndCutsPartsOf300Records() {
			iADO a = new iADO("localhost");
			// seq_1_to_650 is MariaDB's sequence table with rows 1 to 650; row 1 below is seq 2,
			// so half is 2 * 1.5 = 3.0.
			a.AddQuery("SELECT seq, seq * 1.5 AS half, DATE('2026-12-13') AS d, TIMESTAMP('2026-12-13 10:20:30') AS ts, " +
				"TIME('14:05:09') AS tm, CAST(NULL AS DATE) AS nd, 'άλφα' AS s FROM seq_1_to_650");
			a.ExecuteSync();
			iQuery q = a.Query(0);
			DataRow r = q.DataSet.Tables[0].Rows[1];
			// Column names come back upper-case even where the alias is lower-case.
			Assert.Equal(2, r["SEQ"]);
			Assert.Equal(3.0m, r["HALF"]);
			Assert.Equal(new DateTime(2026, 12, 13), r["D"]);
			Assert.Equal(new DateTime(2026, 12, 13, 10, 20, 30), r["TS"]);
			// A TIME becomes the int hhmmss, so 14:05:09 gives 140509.
			Assert.Equal(140509, r["TM"]);
			// A NULL date becomes 1 January 1900 rather than DBNull.
			Assert.Equal(new DateTime(1900, 1, 1), r["ND"]);
			Assert.Equal("άλφα", r["S"]);
			// Parts hold 300 records each: part 0 is rows 1 to 300, part 2 is rows 601 to 650, so
			// 50 rows starting at SEQ 601, and part 3 is empty.
			DataSet first = q.DataSetPart(0);
			DataSet last = q.DataSetPart(2, first);
			Assert.Equal(300, first.Tables[0].Rows.Count);
			Assert.Equal(50, last.Tables[0].Rows.Count);
			Assert.Equal(601, last.Tables[0].Rows[0]["SEQ"]);
			Assert.Equal(0, q.DataSetPart(3).Tables[0].Rows.Count);
		}

		/// <summary>
		/// The two $$ tags are 16 and 14 characters long, so together they take the first 30
		/// characters of the signature.
		/// </summary>
		const string Receipt = "Σύνολο 9.00\r\n$$EAFDSS14....$$$$EAFDSS24..$$\r\n";

		[Fact]
		public void GetSignatureSignsTheDocument() {
			cISHOP1 c = new cISHOP1("localhost", 1);
			c.ResellerId = 7;
			c.ToDo = OrderHowTo.GetSignature;
			c.PrID = 2;
			c.AddSigString(Receipt);
			c.ExecuteSync();
			Assert.Equal(0, c.SignError);
			// The signature's first space is at index 40.
			Assert.Equal(40, c.Signature.IndexOf(' '));
			// Each tag takes the next slice of the signature, as long as the tag.
			Assert.Equal("Σύνολο 9.00\r\n" + c.Signature.Substring(0, 30) + "\r\n", c.SignedDoc);
			// A request that queues no query runs again into its first result slot.
			for (int i = 0; i < 3; i++) {
				c.ExecuteSync();
				Assert.True(c.ret, c.mesg);
				Assert.NotNull(c.Query(0));
			}
		}

		[Fact]
		public void OtherRequestsAreRefusedByTheStandIn() {
			cISHOP1 c = new cISHOP1("localhost", 1);
			c.ToDo = OrderHowTo.TestOnly;
			c.AddQuantity("C1", "", 2);
			c.ExecuteSync();
			// The refused request shows up as a failed first query and a SignError of -2.
			Assert.False(c.Query(0).Ret);
			Assert.Equal(-2, c.SignError);
		}

		[Fact]
		public void BuildsTheRequestOfEachToDo() {
			cISHOP1 c = new cISHOP1("localhost", 1);
			c.ResellerId = 7;
			System.Globalization.CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			// el-GR writes decimals with a comma; the expected 1%2E5 shows that quantities keep a
			// dot whatever the culture.
			Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("el-GR");
			c.AddQuantity("C1", "A B", 2);
			c.AddQuantity("P1", "", 1.5m);
			Thread.CurrentThread.CurrentCulture = culture;
			// Each AddQuantity becomes one ITEMn[] triple of code, second string and quantity;
			// every byte that is not a letter or digit is percent-encoded.
			Assert.Equal("RESELID=7&WAREHOUSEID=0&TODO=TestOnly&ITEM0[]=C1&ITEM0[]=A%20B&ITEM0[]=2&ITEM1[]=P1&ITEM1[]=&ITEM1[]=1%2E5",
				Encoding.UTF8.GetString(c.prepare_query()));

			DataSet ds = new DataSet();
			DataTable t = ds.Tables.Add("order_line");
			t.Columns.Add("CODE", typeof(string));
			t.Columns.Add("QTY", typeof(decimal));
			t.Columns.Add("WHEN", typeof(DateTime));
			t.Columns.Add("RAW", typeof(byte[]));
			t.Rows.Add("Σ1", 1.5m, new DateTime(2026, 12, 13, 9, 0, 0), new byte[] { 0xAB, 1 });
			// Row 1 covers UTF-8 text, a decimal dot, a date as yyyy-MM-dd HH:mm:ss plus Z, and
			// bytes as hex AB01. Row 2 shows DBNull and null sent as empty, and DateTime.MinValue
			// sent as 0001-01-01.
			t.Rows.Add(DBNull.Value, 2m, DateTime.MinValue, null);
			c = new cISHOP1("localhost", 1);
			c.ToDo = OrderHowTo.Invoicing;
			// The request carries the table name as TABLE[i], the column names as Fi[] and each
			// row j as TiRj[].
			c.AddDataSet(ds);
			Assert.Equal("RESELID=0&WAREHOUSEID=0&TODO=Invoicing&TABLE[0]=order%5Fline&F0[]=CODE&F0[]=QTY&F0[]=WHEN&F0[]=RAW" +
				"&T0R0[]=%CE%A31&T0R0[]=1%2E5&T0R0[]=2026%2D12%2D13%2009%3A00%3A00Z&T0R0[]=AB01" +
				"&T0R1[]=&T0R1[]=2&T0R1[]=0001%2D01%2D01%2000%3A00%3A00Z&T0R1[]=",
				Encoding.UTF8.GetString(c.prepare_query()));
		}

		[Fact]
		public void UrlEncodeKeepsOnlyLettersAndDigits() {
			iADO a = new iADO("localhost");
			// Letters and digits pass through, and everything else becomes %XX in upper-case hex,
			// including both UTF-8 bytes of α.
			Assert.Equal("aZ09%20%26%3D%CE%B1", Encoding.ASCII.GetString(a.URL_Encode(Encoding.UTF8.GetBytes("aZ09 &=α"))));
		}

		// Answers the next request on port 18080 with the reply, after the delay.
		static HttpListener Answer(string reply, int delay = 0) {
			// The listener answers only one request; the caller must Stop it. The delay keeps a
			// run in flight long enough to be cancelled.
			HttpListener l = new HttpListener();
			l.Prefixes.Add("http://localhost:18080/");
			l.Start();
			new Thread(() => {
				HttpListenerContext ctx = l.GetContext();
				Thread.Sleep(delay);
				byte[] b = Encoding.UTF8.GetBytes(reply);
				ctx.Response.OutputStream.Write(b, 0, b.Length);
				ctx.Response.Close();
			}).Start();
			return l;
		}

		const string SignatureReply = "<root><query><ret>1</ret><fields><fx0><name>SIGNATURE</name><meta>C</meta></fx0><fx1><name>SIGERROR</name><meta>I</meta></fx1></fields>" +
			"<records>{0}</records></query></root>";
		const string SignatureRecord = "<rec><fx0>ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789</fx0><fx1>0</fx1></rec>";

		[Fact]
		public void ReadsTheSignatureFromEitherColumn() {
			HttpListener l = Answer(string.Format(SignatureReply, SignatureRecord));
			cISHOP1 c = new cISHOP1("localhost:18080", 1);
			c.ToDo = OrderHowTo.GetSignature;
			c.AddSigString(Receipt);
			c.ExecuteSync();
			l.Stop();
			Assert.Equal(0, c.SignError);
			// Of the 36-character signature, only the first 30 go into the two tags.
			Assert.Equal("Σύνολο 9.00\r\nABCDEFGHIJKLMNOPQRSTUVWXYZ0123\r\n", c.SignedDoc);
		}

		[Fact]
		public void AReplyThatCannotBeReadFailsTheRun() {
			// A ret that is not a number makes the reply unreadable; the run then fails with that
			// message and Running is false afterwards.
			HttpListener l = Answer("<root><query><ret>yes</ret></query></root>");
			iADO a = new iADO("localhost:18080");
			a.AddQuery("SELECT 1");
			a.ExecuteSync();
			l.Stop();
			Assert.False(a.ret);
			Assert.StartsWith("Could not parse answer: ", a.mesg);
			Assert.False(a.Running);
		}

		[Fact]
		public void AnAsyncRunReportsItsResultsToTheCallersForm() {
			string seen = null;
			// Forms, the async run and its callback all live on Ui's single STA thread, and Until
			// pumps messages until the handler has run.
			Ui.Run(() => {
				Form master = new Form();
				master.Show();
				HttpListener l = Answer(string.Format(SignatureReply, SignatureRecord));
				cISHOP1 c = new cISHOP1("localhost:18080", 1);
				c.ToDo = OrderHowTo.GetSignature;
				c.AddSigString(Receipt);
				Assert.True(c.ExecuteAsync(master, new EventHandler((s, e) => seen = c.SignError + " " + c.SignedDoc)));
				Ui.Until(() => seen != null);
				l.Stop();
				// Losing the progress form's focus cancels the run and waits for it to end.
				l = Answer("<root></root>", 1000);
				iADO a = new iADO("localhost:18080");
				a.AddQuery("SELECT 1");
				a.ExecuteAsync(master, null);
				Ui.Call(a, "form1_Deactivate", null, EventArgs.Empty);
				Assert.False(a.Running);
				l.Stop();
				master.Close();
			});
			// The check runs after Ui.Run returns, outside the UI thread.
			Assert.Equal("0 Σύνολο 9.00\r\nABCDEFGHIJKLMNOPQRSTUVWXYZ0123\r\n", seen);
		}
	}
}
