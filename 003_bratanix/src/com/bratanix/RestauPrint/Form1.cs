/*
 * Fetches pending print records for each configured printer position from a remote query service,
 * groups the joined order rows into pages, and prints each page through an XML layout transform
 * and a configured command or a folder copy. The constructor loads Params and defers OnInit to the
 * first idle moment. OnInit sends a login query whose Finished handler, rq_Enter, reads the agent
 * id, loads the failed-posts file and starts per-position worker threads plus a polling timer or a
 * socket-server worker. Workers run ThreadWork while counter_tbl shows pending requests or polling
 * is on. Printed lines queue in fps until timer3 confirms them done on the server; closing sets an
 * abort flag and waits for workers to exit.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;
using System.Threading;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.Data;
using System.Text;
using System.ComponentModel;
using System.Collections.Generic;
using com.bratanix.IncaControls;

namespace com.bratanix.RestauPrint
{
	/// <summary>
	/// Απλή φόρμα
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		/// <summary>
		/// Used only as the footer signature of pages whose prtype is 2; it is passed on unchanged.
		/// </summary>
		private static readonly string EAFDSS_STR = "$$EAFDSS14........$$$$EAFDSS24........$$$$EAFDSS34........$$$$EAFDSS44.....$$";
		private const string STR_BrataNix = "Northwind Labs";
		/// <summary>
		/// Milliseconds a worker sleeps between loop passes; also reused as the timeout of the
		/// done-check query in ScanFailedPosts.
		/// </summary>
		private const int INT_ThreadDelay = 500;
		/// <summary>
		/// Single-character separator strings, used to test whether TamFolder already ends with a
		/// separator before a file name is appended.
		/// </summary>
		private string dss = new string(Path.DirectorySeparatorChar, 1);
		private string adss = new string(Path.AltDirectorySeparatorChar, 1);
		/// <summary>
		/// The {0} placeholder is filled per use: EscFile with the printer position (position 3
		/// gives esccodes3.xml) and FlexFileFrm with the header's flexno.
		/// </summary>
		private const string ESCFILE = "esccodes{0}.xml";
		private const string FLEXFILE = "printorder{0}.xml";
		/// <summary>
		/// rq_Enter joins this with the temp folder and agent id, so agent 7 reads and writes
		/// "&lt;temp&gt;\7-Failed.xml".
		/// </summary>
		private const string FPFILE = "Failed.xml";
		/// <summary>
		/// Selects rows still pending (PRDONE 0 or NULL) for one print position and agent, joined
		/// to order, member, line, item and reseller data; PADDED_ORDERID pads the id to ten
		/// digits, so 42 becomes 0000000042. The zero-valued marker columns sit between each joined
		/// table's columns.
		/// </summary>
		private const string tquery = @"SELECT LPAD(pr.ORDERID,10,'0') PADDED_ORDERID,pr.*,0 '_pr',om.*,0 '_im',im.*,0 '_ol',ol.*,0 '_it',it.*,0 '_re',re.*
                FROM ishop_prpre pr LEFT JOIN order_main om ON (pr.ORDERID=om.ORDERID)                
                LEFT JOIN ishop_mbr im ON (om.AGENTID=im.AGENTID AND om.MBR_LOGIN=im.LOGIN)
                LEFT JOIN order_line ol ON (pr.ORDERID=ol.ORDERID AND pr.ORDLINE=ol.ORDLINE AND pr.SUBID=ol.SUBID)
                LEFT JOIN ishop_item it ON (om.AGENTID=it.AGENTID AND ol.ICODE=it.CODE)
                LEFT JOIN reseller re ON (om.RE_RESELID=re.RESELID)
                WHERE (pr.PRDONE=0 OR pr.PRDONE IS NULL) AND pr.PRINTPOS=? AND om.AGENTID=?
                ORDER BY pr.PRID,pr.PRINTSEQ,pr.ORDLINE,pr.SUBID";

		/// <summary>
		/// Marks one line of a page; ScanFailedPosts runs it with PRDONE=1 to confirm a printed
		/// line.
		/// </summary>
		private const string updquery = @"UPDATE ishop_prpre SET PRDONE=? WHERE ORDERID=? AND ORDLINE=? AND PRTYPE=? AND PRID=?";
		/// <summary>
		/// Marks every still-pending row of a page at one position; ThreadWork sets 99, which
		/// tquery's PRDONE filter excludes, so later polls skip a page already being printed.
		/// </summary>
		private const string updquery_global = @"UPDATE ishop_prpre SET PRDONE=? WHERE ORDERID=? AND PRTYPE=? AND PRID=? AND PRINTPOS=? AND (PRDONE=0 OR PRDONE IS NULL)";
		/// <summary>
		/// Finds the line only if it is already done; ScanFailedPosts uses it when the update
		/// touched no row.
		/// </summary>
		private const string isdonequery = @"SELECT * FROM ishop_prpre WHERE ORDERID=? AND ORDLINE=? AND PRTYPE=? AND PRID=? AND PRDONE=1";
		private const string getpropquery = @"SELECT * FROM order_prop WHERE ORDERID=?";

		/// <summary>
		/// Request and query counters, raised with Interlocked because worker threads and
		/// CheckPrinter update them concurrently.
		/// </summary>
		public int total_requests = 0;
		public int total_queries = 0;

		private System.EventHandler ev_idle;

		/// <summary>
		/// threads lists live workers and thread_tbl maps a position to its worker or null; null
		/// means a new worker may be started, and both are changed under lock(thread_tbl).
		/// </summary>
		private System.Collections.ArrayList threads = new System.Collections.ArrayList();
		private System.Collections.Hashtable thread_tbl = new Hashtable();
		/// <summary>
		/// Pending run count per position; key 0 belongs to the polling timer and is bumped by
		/// CheckPrinter(0).
		/// </summary>
		private System.Collections.Generic.Dictionary<int, int> counter_tbl = new Dictionary<int, int>();

		private Params iprm;
		private iRemoteQuery rq;
		private FailedPosts fps;
		private int reselid;
		/// <summary>
		/// Lock object guarding inhere, the reentrance flag of timer3_Tick.
		/// </summary>
		private object oin = new object();
		private string FlexFileFrm;
		private string EscFile;
		private string FpFile;
		/// <summary>
		/// Set by timer2 before its Close call so FormClosing skips the confirmation and shutdown
		/// steps a second time.
		/// </summary>
		private bool closebytimer = false;
		private bool inhere = false;
		private bool in_retry_timer = false;

		private System.Windows.Forms.MenuStrip menuStrip1;
		private System.Windows.Forms.ToolStripMenuItem FileToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem ParamsToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem ExitToolStripMenuItem;
		private System.Windows.Forms.NotifyIcon TrayIcon;
		private System.Drawing.Printing.PrintDocument printDocument1;
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.Timer timer2;
		private System.Windows.Forms.Timer timer3;
		private System.Windows.Forms.Timer retry_timer;
		private ContextMenuStrip contextMenuStrip1;
		private ToolStripMenuItem επαναφοράToolStripMenuItem;
		private ToolStripMenuItem παράμετροιToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripMenuItem έξοδοςToolStripMenuItem;
		private bool m_Connected = false;
		private ListView lv;
		private ColumnHeader columnHeader1;
		private ColumnHeader columnHeader3;
		private StatusStrip statusStrip1;
		private bool m_AbortThreads = false;
		private ToolStripMenuItem testToolStripMenuItem;
		private System.ComponentModel.BackgroundWorker backgroundWorker1;
		private ToolStripStatusLabel sl1;
		private ColumnHeader columnHeader2;
		/// <summary>
		/// Signature of UpdateList and RemoveFromList, which workers run through Invoke so lv is
		/// changed only on the UI thread.
		/// </summary>
		public delegate void ListUpdater(PrinterPosition ppos, OrderPrint op1);
		private ListUpdater myUpdateDelegate;
		private ListUpdater myDeleteDelegate;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// The settings name is "RestauPrint", or "RestauPrint\&lt;arg&gt;" when the first
		/// command-line argument is non-blank: "shop2" gives "RestauPrint\shop2". Startup work
		/// waits for Application.Idle so it runs once the message loop is up.
		/// </summary>
		public Form1()
		{
			InitializeComponent();

			myUpdateDelegate = new ListUpdater(UpdateList);
			myDeleteDelegate = new ListUpdater(RemoveFromList);

			string[] args = Environment.GetCommandLineArgs();
			StringBuilder sb = new StringBuilder(@"RestauPrint");
			if (args.Length >= 2 && (!string.IsNullOrEmpty(args[1]) && args[1].Trim() != string.Empty))
				sb.AppendFormat(@"\{0}", args[1]);
			iprm = new Params(sb.ToString());
			iprm.Load();
			ev_idle = new EventHandler(Application_Idle);
			Application.Idle += ev_idle;
		}

		/// <summary>
		/// Detaches itself before OnInit so later idle events do not run startup again.
		/// </summary>
		private void Application_Idle(object sender, EventArgs e)
		{
			Application.Idle -= ev_idle;
			OnInit();
		}
		/// <summary>
		/// Setting false enables retry_timer and setting true stops it, so login is retried only
		/// while disconnected; the status label follows the same value.
		/// </summary>
		public bool Connected
		{
			set
			{
				m_Connected = value;
				retry_timer.Enabled = !value;
				sl1.Text = value ? "Connection OK" : "Connection failed";
			}
			get
			{
				return m_Connected;
			}
		}

		private void Form1_Load(object sender, System.EventArgs e) { }

		/// <summary>
		/// Builds the layout and escape-code path templates under the startup folder and sends the
		/// first login query.
		/// </summary>
		private void OnInit()
		{
			FlexFileFrm = string.Format(@"{0}\{1}", Application.StartupPath, FLEXFILE);
			EscFile = string.Format(@"{0}\{1}", Application.StartupPath, ESCFILE);
			TrayIcon.Text = this.Text;
			reselid = iprm.PostUser;
			// Calls the tick directly so login starts now instead of after the 30 s retry
			// interval.
			retry_timer_Tick(this, EventArgs.Empty);
		}

		#region diagnostics
		public void MyLog(string s) { }
		#endregion

		/// <summary>
		/// Finished handler of the login query. An empty result, a query error or any later
		/// exception lands in the catch, sets Connected false and so re-enables retry_timer; on
		/// success failed posts are loaded before workers start, since ThreadWork reads fps.
		/// </summary>
		private void rq_Enter(object sender, EventArgs e)
		{
			try
			{
				iprm.AgentID = (int)rq.DataSet.Tables[0].Rows[0]["AGENTID"];
				FpFile = string.Format(@"{0}\{1}-{2}", Path.GetTempPath(), iprm.AgentID, FPFILE);
				LoadFailedPosts();
				foreach (PrinterPosition ppos in iprm.PrinterPositions)
				{
					bool flag;Thread p;
					// Registers every position and resets its counter to 0 on each login, so
					// requests counted before a reconnect are dropped.
					lock (thread_tbl)
						if (!thread_tbl.ContainsKey(ppos.Pos))
							thread_tbl.Add(ppos.Pos, null);

					lock (counter_tbl)
						if (!counter_tbl.ContainsKey(ppos.Pos))
							counter_tbl.Add(ppos.Pos, 0);
						else
							counter_tbl[ppos.Pos]=0;

					lock (thread_tbl)
					{
						// A worker is created only when the slot is null; a running worker keeps
						// its slot until it exits, so a repeated login does not start a second
						// thread for the same position.
						flag = thread_tbl[ppos.Pos] == null;
						if (flag)
						{
							p = new Thread(new ParameterizedThreadStart(ThreadWorkWrapper));
							p.Name = ppos.ToString();
							p.Priority = ThreadPriority.BelowNormal;
							threads.Add(p);
							thread_tbl[ppos.Pos] = p;
							p.Start(ppos);
						}
					}
				}
				// PollingPeriod is in seconds, so 5 gives a 5000 ms timer tick. Key 0 is added
				// before the first direct tick because CheckPrinter(0) increments it; with no
				// polling period the socket-server worker runs instead.
				if (iprm.PollingPeriod > 0)
				{
					lock (counter_tbl) counter_tbl.Add(0, 0);
					timer1_Tick(timer1, EventArgs.Empty);
					timer1.Interval = iprm.PollingPeriod * 1000;
					timer1.Enabled = true;
				}
				else
				{
					timer1.Enabled = false;
					backgroundWorker1.RunWorkerAsync();
				}
				// Starts the 1.5 s failed-post confirmation cycle.
				timer3.Enabled = true;
				Connected = true;
			}
			catch
			{
				Connected = false;
			}
		}

		/// <summary>
		/// Tries the file up to 10 times 1 s apart; a missing file ends the attempts at once.
		/// Unreadable content leaves fps null, and fps is then replaced by an empty list, so later
		/// code can lock on it.
		/// </summary>
		private void LoadFailedPosts()
		{
			Stream ifs = GetFileStream(10, 1000, FpFile, FileMode.Open, FileAccess.Read, FileShare.Read);
			if (ifs != null)
			{
				XmlSerializer r = new XmlSerializer(typeof(FailedPosts));
				try { fps = (FailedPosts)r.Deserialize(ifs); }
				catch { }
				ifs.Close();
			}
			if (fps == null)
				fps = new FailedPosts();
		}

		/// <summary>
		/// Overwrites the file with the current list under an exclusive share; a failure to open
		/// after retries writes nothing silently, while a serialization error shows a message.
		/// </summary>
		private void SaveFailedPosts()
		{
			Stream ofs = null;
			try
			{
				ofs = GetFileStream(10, 1000, FpFile, FileMode.Create, FileAccess.Write, FileShare.None);
				if (ofs != null)
				{
					XmlSerializer w = new XmlSerializer(typeof(FailedPosts));
					w.Serialize(ofs, fps);
				}
			}
			catch { MessageBox.Show(string.Format("Το αρχείο failed posts\n{0}\nδεν μπόρεσε να σωθεί", FpFile)); }
			finally { if (ofs != null) ofs.Close(); }
		}

		/// <summary>
		/// ParamForm takes a ParamsBase by reference; the result is cast back so any replacement
		/// object becomes the active settings.
		/// </summary>
		private void ParametersToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			ParamsBase pp = iprm;
			ParamForm.Show(ref pp);
			iprm = (Params)pp;
		}

		private void ExitToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Returns an empty string for NULL; a non-NULL value must be a string or the cast throws.
		/// </summary>
		private string Str(DataRow r, string columnName) { return r.IsNull(columnName) ? string.Empty : (string)r[columnName]; }
		/// <summary>
		/// Counts a run request: pId 0 bumps the polling key, any other id bumps the matching
		/// configured position, and an unknown id is only counted in total_requests. The
		/// failed-post list is saved on every matched request.
		/// </summary>
		public void CheckPrinter(int pId)
		{
			Interlocked.Increment(ref total_requests);
			if (pId == 0)
			{
				SaveFailedPosts();
				lock (counter_tbl) counter_tbl[0]++;
				return;
			}
			foreach (PrinterPosition ppos in iprm.PrinterPositions)
				if (ppos.Pos == pId)
				{
					SaveFailedPosts();
					lock (counter_tbl) counter_tbl[ppos.Pos] += 1;
				}
		}

		/// <summary>
		/// Worker loop for one position. A positive counter means runs are pending and each pass
		/// consumes one, so a count of 3 yields three ThreadWork calls; with polling on it runs on
		/// every pass regardless. The loop ends only once the abort flag is set.
		/// </summary>
		private void ThreadWorkWrapper(object o)
		{
			PrinterPosition ppos = o as PrinterPosition;
			int cnt;
			do
			{
				lock (counter_tbl) cnt = counter_tbl[ppos.Pos];
				if (cnt > 0 || iprm.PollingPeriod > 0)
				{
					ThreadWork(o);
					lock (counter_tbl)
					{
						int c = counter_tbl[ppos.Pos];
						if (c > 0) counter_tbl[ppos.Pos] -= 1;
					}
				}
				Thread.Sleep(INT_ThreadDelay);
			}
			while (!AbortThreads);
			// Clearing the slot and list entry lets timer2 see the worker gone and lets a later
			// login start a new one.
			lock (thread_tbl)
			{
				threads.Remove(Thread.CurrentThread);
				thread_tbl[ppos.Pos] = null;
			}
		}

		private void timer1_Tick(object sender, System.EventArgs e)
		{
			CheckPrinter(0);
		}

		public bool AbortThreads { get { return m_AbortThreads; } }

		/// <summary>
		/// Sends the pending-rows query asynchronously and waits on an AutoResetEvent that
		/// rq_Finished sets through the query's Tag. Waiting in 1 s slices lets the abort flag
		/// interrupt the wait and cancel the query.
		/// </summary>
		private void ThreadWork(object o)
		{
			AutoResetEvent ev = new AutoResetEvent(false);
			PrinterPosition ppos = o as PrinterPosition;
			MyLog(string.Format("Posting query... PPOS:{0}", ppos.Pos));
			iRemoteQuery rq = new iRemoteQuery(this, iprm.PostURL, iprm.PostUser.ToString(), iprm.PostPassword, 100, tquery, ppos.Pos, iprm.AgentID);
			rq.Tag = ev;
			rq.Finished += new EventHandler(rq_Finished);
			rq.Synchronous = false;
			rq.Send();
			Interlocked.Increment(ref total_queries);
			do
			{
				if (AbortThreads)
				{
					rq.Abort = true;
					break;
				}
			} while (!ev.WaitOne(1000, true));
			DataRowCollection rows = null;
			bool fl = false;
			// Rows are used only when no abort, no error and the first table has at least one row;
			// otherwise nothing is printed.
			if (!AbortThreads && !rq.Error && rq.DataSet.Tables.Count > 0)
			{ rows = rq.DataSet.Tables[0].Rows; if (rows.Count > 0) fl = true; }
			if (fl)
			{
				ReportHeaderData rhd = new ReportHeaderData();
				ReportFooterData rfd = new ReportFooterData();
				HeaderData hd = null; FooterData fd = null;
				Hashtable vatanal = null;
				ArrayList lines = null;
				OrderPrint opr = null;
				int lineno = 0;
				// The large negative sentinels guarantee the first row counts as a new order line.
				int LI = 0, prevOrderLine = -2000000000, prevPrType = 0, prevPrId = -2000000000; decimal currentQuantity = 0;
				foreach (DataRow dr in rows)
				{
					int orderid = (int)dr["ORDERID"];
					int prtype = (int)dr["PRTYPE"];
					int prid = (int)dr["PRID"];
					// A page is keyed by (orderid, prtype, prid); any change in one of them starts
					// a new page.
					if (hd==null || hd.orderid!=orderid || (hd.orderid==orderid && hd.prtype!=prtype) || (hd.orderid==orderid && hd.prtype==prtype && hd.prid!=prid))
					{
						//execute update query global per page
						iRemoteQuery rq2 = new iRemoteQuery(this, iprm.PostURL, reselid.ToString(), iprm.PostPassword, updquery_global,
							99, orderid, prtype, prid, ppos.Pos);
						// Marks the whole page 99 right away so the next poll does not fetch it
						// again while it prints.
						rq2.Send();
						//execute order_prop query
						iRemoteQuery rq3 = new iRemoteQuery(this, iprm.PostURL, iprm.PostUser.ToString(), iprm.PostPassword, getpropquery, orderid);
						// Loads the order's name/value properties; its DataSet is read right after
						// Send.
						rq3.Send();

						hd = new HeaderData(); //new billing header containing info from order_main, order_prop
						// ac holds the member address from the joined row, ai the invoice address
						// and ad the delivery address from order properties. Their address and
						// phone arrays are pre-sized with empty strings so the indexed writes
						// below never go out of range.
						addressType ac = new addressType(),ai = new addressType(), ad=new addressType(); // billing, invoice, delivery
						customerType ctc = new customerType(),cti = new customerType(); // customer, invoicee
						ctc.custAddress = ac; cti.custAddress = ai;
						ac.address = new string[] { string.Empty, string.Empty }; ac.phone = new string[] { string.Empty };
						ai.address = new string[] { string.Empty, string.Empty }; ai.phone = new string[] { string.Empty };
						ad.address = new string[] { string.Empty, string.Empty }; ad.phone = new string[] { string.Empty };
						DataRowCollection rc1=null;
						ctc.custCode = Str(dr, "LOGIN");
						ctc.custName = Str(dr, "COMPANY");
						ctc.custJob = Str(dr, "JOB");
						ctc.custVAT = Str(dr, "VATNO");
						ctc.custDOY = Str(dr, "DOY");
						ac.address[0] = Str(dr, "ADDR1");
						ac.address[1] = Str(dr, "ADDR2");
						ac.branchname = Str(dr, "NAME");
						ac.city = Str(dr, "CITY");
						ac.state = Str(dr, "im.STATE");
						ac.zip = Str(dr, "ZIP");
						ac.country = Str(dr, "COUNTRY");
						ac.phone[0] = Str(dr, "PHONE");
						ac.fax = Str(dr, "FAX");
						ac.floor = Str(dr, "FLOOR");
						ac.bell = Str(dr, "BELL");
						if (!rq3.Error && rq3.DataSet.Tables.Count > 0)
						{
							rc1 = rq3.DataSet.Tables[0].Rows;
							if (rc1.Count > 0)
							{
								foreach (DataRow dr2 in rc1)
								{
									string pname = (string)dr2["PNAME"];
									string pvalue = Str(dr2, "PVALUE");
									// Unknown property names are ignored; an empty MBR_COUNTRY
									// leaves the invoice country unset.
									switch (pname)
									{
										case "MBR_LOGIN":
											cti.custCode = pvalue;
											break;
										case "MBR_COMPANY":
											cti.custName = pvalue;
											break;
										case "MBR_JOB":
											cti.custJob = pvalue;
											break;
										case "MBR_VATNO":
											cti.custVAT = pvalue;
											break;
										case "MBR_DOY":
											cti.custDOY = pvalue;
											break;
										case "MBR_ADDR1":
											ai.address[0] = pvalue;
											break;
										case "MBR_ADDR2":
											ai.address[1] = pvalue;
											break;
										case "MBR_CITY":
											ai.city = pvalue;
											break;
										case "MBR_STATE":
											ai.state = pvalue;
											break;
										case "MBR_ZIP":
											ai.zip = pvalue;
											break;
										case "MBR_COUNTRY":
											if (pvalue != string.Empty)
												ai.country = pvalue;
											break;
										case "MBR_PHONE":
											ai.phone[0] = pvalue;
											break;
										case "MBR_FAX":
											ai.fax = pvalue;
											break;
										case "MBR_FLOOR":
											ai.floor = pvalue;
											break;
										case "MBR_BELL":
											ai.bell = pvalue;
											break;
										case "ISSUEDES":
											hd.issuedes = pvalue;
											break;
										case "INVOICENO":
											hd.invoiceno = pvalue;
											break;
										case "CANDESC":
											hd.cancel_desc = pvalue;
											break;
										case "CANREFNO":
											hd.cancel_refno = pvalue;
											break;
										case "PAYWAY":
											hd.payment = pvalue;
											break;
										case "DLVREASON":
											hd.dlvreason = pvalue;
											break;
										case "DEPARTURE":
											hd.departure = pvalue;
											break;
										case "DLV_BRANCHNAME":
											ad.branchname = pvalue;
											break;
										case "DLV_ADDR1":
											ad.address[0] = pvalue;
											break;
										case "DLV_ADDR2":
											ad.address[1] = pvalue;
											break;
										case "DLV_CITY":
											ad.city = pvalue;
											break;
										case "DLV_STATE":
											ad.state = pvalue;
											break;
										case "DLV_ZIP":
											ad.zip = pvalue;
											break;
										case "DLV_COUNTRY":
											ad.country = pvalue;
											break;
										case "DLV_PHONE":
											ad.phone[0] = pvalue;
											break;
										case "DLV_FAX":
											ad.fax = pvalue;
											break;
										case "DLV_FLOOR":
											ad.floor = pvalue;
											break;
										case "DLV_BELL":
											ad.bell = pvalue;
											break;
									}
								}
							}
						}
						// The previous page is flushed here: hd already holds the new header, but
						// opr, fd, lines and vatanal still belong to the old page until they are
						// reassigned below.
						if (lines != null) ProcessPage(ppos, opr, fd, lines, vatanal);
						//reinit values for new page
						hd.orderid = orderid;
						hd.padded_orderid=(string)dr["PADDED_ORDERID"];
						hd.table = (string)dr["COMPANY"];
						hd.customer = cti;
						hd.delivery = ad;
						hd.deliveryCust=ctc;
						// Date and time come from the local clock at print time, not from the
						// order.
						DateTime dt = DateTime.Now;
						hd.orderdate = dt.ToString("dd/MM/yyyy");
						hd.ordertime = dt.ToString("HH:mm");
						hd.RefNo = dr.IsNull("APODIXI") ? null : (string)dr["APODIXI"];
						hd.prtype = (int)dr["PRTYPE"];
						hd.prid = (int)dr["PRID"];
						if (!dr.IsNull("RE_RESELID"))
						{
							hd.reselidSpecified = true;
							hd.reselid = (int)dr["RE_RESELID"];
						}
						else
							hd.reselidSpecified = false;
						hd.reseller = dr.IsNull("RE_NAME") ? null : (string)dr["RE_NAME"];
						hd.flexno = dr.IsNull("FLEXNO") ? 0 : (int)dr["FLEXNO"];
						hd.prcommand = dr.IsNull("PRCOMMAND") ? string.Empty : (string)dr["PRCOMMAND"];
						hd.prparam = dr.IsNull("PRPARAM") ? string.Empty : (string)dr["PRPARAM"];
						hd.comment = dr.IsNull("COMMENT") ? string.Empty : (string)dr["COMMENT"];
						fd = new FooterData();
						// Only prtype 2 pages carry the signature string; all others get an empty
						// one.
						fd.signature = hd.prtype == 2 ? EAFDSS_STR : string.Empty;
						Totals totFull = new Totals();
						totFull.DiscTotal = dr.IsNull("DISCTOTAL") ? 0 : Convert.ToDecimal(dr["DISCTOTAL"]);
						totFull.NetTotal = dr.IsNull("NETTOTAL") ? 0 : Convert.ToDecimal(dr["NETTOTAL"]);
						totFull.VatTotal = dr.IsNull("VATTOTAL") ? 0 : Convert.ToDecimal(dr["VATTOTAL"]);
						// The pre-discount net is net plus discount: net 90 with discount 10 gives
						// 100.
						totFull.NetBDTotal = totFull.NetTotal + totFull.DiscTotal;
						totFull.GrandTotal = dr.IsNull("GRANDTOTAL") ? 0 : Convert.ToDecimal(dr["GRANDTOTAL"]);
						fd.Totals = totFull;
						opr = new OrderPrint();
						opr.FlexInstructions = new FlexInstructions();
						int state = dr.IsNull("STATE") ? 0 : Convert.ToInt32(dr["STATE"]);
						opr.FlexInstructions.FILine = new FlexInstructionsFILine();
						opr.FlexInstructions.FILine.keyField = "OrderPrint/line";
						opr.FlexInstructions.FIHeader = new FlexInstructionsFIHeader();
						// STATE 112 maps to header case 1 and 111 to case 2; other states leave
						// case at its default.
						if (state == 112)
							opr.FlexInstructions.FIHeader.@case = 1;
						else if (state == 111)
							opr.FlexInstructions.FIHeader.@case = 2;
						opr.reportheader = rhd;
						opr.reportfooter = rfd;
						opr.header = hd;
						opr.footer = fd;
						vatanal = new Hashtable();
						lines = new ArrayList();
					}
					int orderline = (int)dr["ORDLINE"];
					// Lines already printed but not yet confirmed on the server are skipped, so a
					// pending confirmation does not cause a reprint.
					if (fps != null && fps.FailedPost != null)
					{
						bool flag = false;
						foreach (FailedPost fp in fps.FailedPost)
							if (fp.OrderID == hd.orderid && fp.OrdLine == orderline && fp.PrType == prtype && fp.PrID == prid)
							{ flag = true; break; }
						if (flag)
							continue;
					}
					int subid = dr.IsNull("SUBID") ? 0 : (int)dr["SUBID"];
					//data from order_main, order_line, order_prop (based on order structure)
					LineData ld = new LineData();
					// lineno is not reset at a page break, so line numbers continue across pages
					// within one fetch.
					ld.LineNo = ++lineno; ld.LineNoSpecified = true; ld.SubIDSpecified = true; ld.SubID = subid;
					// Only the first row of each (orderline, prtype, prid) gets an OrderLineNo;
					// its sub-rows share the line and leave it unspecified. LI also keeps counting
					// across pages.
					if (orderline != prevOrderLine || prtype != prevPrType || prid != prevPrId)
					{
						LI++;
						prevOrderLine = orderline;
						prevPrType = prtype;
						prevPrId = prid;
						ld.OrderLineNo = LI; ld.OrderLineNoSpecified = true;
					}
					else
						ld.OrderLineNoSpecified = false;
					ld.OrderLineSpecified = true; ld.OrderLine = orderline;
					ld.Code = dr.IsNull("ICODE") ? string.Empty : (string)dr["ICODE"];
					ld.SubCode = (string)dr["ISUBCODE"];
					ld.Desc = dr.IsNull("ol.INAME") ? (dr.IsNull("INAME") ? string.Empty : (string)dr["INAME"]) : (string)dr["ol.INAME"];
					ld.Unit = dr.IsNull("UNIT") ? string.Empty : (string)dr["UNIT"];
					ld.Comments = dr.IsNull("COMMENTS") ? string.Empty : (string)dr["COMMENTS"];
					decimal quantity = dr.IsNull("QUANTITY") ? 0 : Convert.ToDecimal(dr["QUANTITY"]);
					decimal price = dr.IsNull("PRICE") ? 0 : Convert.ToDecimal(dr["PRICE"]);
					decimal gtprice = dr.IsNull("GTPRICE") ? 0 : Convert.ToDecimal(dr["GTPRICE"]);
					decimal fullpr = dr.IsNull("FULLPRICE") ? 0 : Convert.ToDecimal(dr["FULLPRICE"]);
					decimal netfullpr = dr.IsNull("FULLPRNET") ? 0 : Convert.ToDecimal(dr["FULLPRNET"]);
					decimal negfullpr = dr.IsNull("FULLPRNEG") ? 0 : Convert.ToDecimal(dr["FULLPRNEG"]);
					decimal vatPer = dr.IsNull("ol.VATPER") ? 0 : Convert.ToDecimal(dr["ol.VATPER"]);
					decimal discPerc = dr.IsNull("ol.DISCOUNT") ? 0 : Convert.ToDecimal(dr["ol.DISCOUNT"]);
					decimal inetvalue = dr.IsNull("INETVALUE") ? 0 : Convert.ToDecimal(dr["INETVALUE"]);
					decimal ivatvalue = dr.IsNull("IVATVALUE") ? 0 : Convert.ToDecimal(dr["IVATVALUE"]);
					int vatctgtam = dr.IsNull("VATCTGTAM") ? 0 : Convert.ToInt32(dr["VATCTGTAM"]);
					ld.QuantitySpecified = true;
					// Sub-rows use the quantity of the last main row. For prtype 5 or 2 a negative
					// or zero-price sub-row is dropped. A negative quantity selects case 2 and
					// flips the price signs: with main quantity 2 and FULLPRICE 1.50, value before
					// discount is 3.00, or -3.00 when negative.
					if (subid != 0)
					{
						if ((opr.header.prtype == 5 || opr.header.prtype == 2) && (quantity < 0 || price == 0))
							continue;
						ld.@case = quantity < 0 ? 2 : 3;
						if (quantity < 0)
						{
							price = -price;
							fullpr = -fullpr;
							negfullpr = -negfullpr;
							netfullpr = -netfullpr;
							gtprice = -gtprice;
						}
						ld.Quantity = currentQuantity;
						ld.ValueBeforeDiscount = currentQuantity * fullpr;
						ld.ValueNet = currentQuantity * netfullpr;
						ld.ValueBeforeDiscountNeg = currentQuantity * negfullpr;
					}
					else
					{
						// Main rows take case 4 when prtype is 5 and a discount exists, else case
						// 1, and set the quantity that following sub-rows reuse.
						ld.@case = opr.header.prtype == 5 && discPerc != 0 ? 4 : 1;
						ld.Quantity = currentQuantity = quantity;
						ld.ValueBeforeDiscount = quantity * fullpr;
						ld.ValueNet = quantity * netfullpr;
						ld.ValueBeforeDiscountNeg = quantity * negfullpr;
					}
					ld.GTPrice = gtprice;
					ld.FullPrice = fullpr;
					ld.FullPriceNeg = negfullpr;
					ld.FullPriceNetSpecified = true;
					ld.FullPriceNet = netfullpr;
					ld.Price = price;
					ld.DiscountPerc = discPerc;
					// Discounts are stored as negative differences: value 20 at 10% gives 18 after
					// discount and Discount -2.
					ld.ValueAfterDiscountNeg = ld.ValueBeforeDiscountNeg * (1 - ld.DiscountPerc / 100);
					ld.ValueAfterDiscount = ld.ValueBeforeDiscount * (1 - ld.DiscountPerc / 100);
					ld.Discount = ld.ValueAfterDiscount - ld.ValueBeforeDiscount;
					ld.DiscountNeg = ld.ValueAfterDiscountNeg - ld.ValueBeforeDiscountNeg;
					ld.VatPer = vatPer; ld.VatCtgTam = vatctgtam;
					ld.INetValue = inetvalue;
					ld.IVATValue = ivatvalue;
					// Every optional value is flagged as specified so the serializer writes all of
					// them.
					ld.DiscountPercSpecified = ld.VatPerSpecified = ld.PriceSpecified = ld.GTPriceSpecified = ld.ValueBeforeDiscountSpecified =
						ld.ValueAfterDiscountSpecified = ld.FullPriceNegSpecified = ld.FullPriceSpecified = ld.VatCtgTamSpecified = ld.DiscountSpecified =
							ld.ValueBeforeDiscountNegSpecified = ld.ValueAfterDiscountNegSpecified = ld.DiscountNegSpecified = ld.ValueNetSpecified =
								ld.INetValueSpecified = ld.IVATValueSpecified = true;
					lines.Add(ld);

					// One VAT bucket per rate, numbered by first appearance, so the first rate
					// seen is "1".
					VATAnalysisType vata = null;
					if (!vatanal.ContainsKey(vatPer))
					{
						vata = new VATAnalysisType();
						vata.Num = (vatanal.Count + 1).ToString();
						vata.VATPerc = vatPer;
						vata.Value = vata.Value2 = vata.VATAbs = vata.VATAbs2 = vata.Total = vata.Total2 = 0;
						vatanal.Add(vatPer, vata);
					}
					vata = (VATAnalysisType)vatanal[vatPer];
					// Only case 1 rows feed Value, VATAbs and Total: FullPrice 12.40, FullPriceNet
					// 10 and quantity 2 add 20, 4.80 and 24.80. Every row feeds the second set
					// from INetValue and IVATValue.
					if (ld.@case == 1)
					{
						vata.Value += ld.FullPriceNet * ld.Quantity;
						vata.VATAbs += (ld.FullPrice - ld.FullPriceNet) * ld.Quantity;
						vata.Total += ld.FullPrice * ld.Quantity;
					}
					vata.Value2 += ld.INetValue;
					vata.VATAbs2 += ld.IVATValue;
					vata.Total2 += ld.INetValue + ld.IVATValue;
				}
				// Flushes the last page, which no later page break would trigger.
				if (lines != null)
					ProcessPage(ppos, opr, fd, lines, vatanal);
			}
		}

		/// <summary>
		/// Turns one page into printed output. Buckets are copied in Hashtable order, which need
		/// not match their Num. The page appears in lv, is serialized to a temp XML file, and is
		/// transformed with the position's escape-code file and the header's flexno layout. The
		/// result is signed, copied to a folder or sent to a print command.
		/// </summary>
		private void ProcessPage(PrinterPosition ppos, OrderPrint op, FooterData fd, ArrayList lines, Hashtable vatanal)
		{
			int ei = 0;
			fd.VATAnalysis = new VATAnalysisType[vatanal.Count];
			foreach (DictionaryEntry kvp in vatanal)
				fd.VATAnalysis[ei++] = (VATAnalysisType)kvp.Value;
			op.line = (LineData[])lines.ToArray(typeof(LineData));
			ListUpdater d = myUpdateDelegate;
			this.Invoke(d, new object[] { ppos, op });
			//serialize OrderPrint
			XmlSerializer s = new XmlSerializer(typeof(OrderPrint));
			XmlTextWriter w = null;
			bool serialized = false;
			string tmpfile = Path.GetTempFileName();
			try
			{
				w = new XmlTextWriter(tmpfile, Encoding.UTF8);
				s.Serialize(w, op);
				serialized = true;
			}
			catch { }
			finally { if (w != null) w.Close(); }
			if (serialized)
			{
				//transform calculations and escape codes
				iFlex iflex = new iFlex();
				// Fills the template with the position: position 2 uses esccodes2.xml in the
				// startup folder.
				iflex.CodesFile = string.Format(EscFile, ppos.Pos);

				string outfile = Path.GetTempFileName();
				string flexfile = string.Format(FlexFileFrm, op.header.flexno);
				bool laidOut = true;
				// An abort or a failed transform skips all output, but the temp files are still
				// deleted below.
				if (AbortThreads)
					laidOut = false;
				if (!iflex.ProcessFile(flexfile, tmpfile, outfile))
					laidOut = false;
				if (laidOut)
				{
					string signature = null;
					// prtype 2 output is read in code page 1253 and sent to cISHOP1 for a
					// signature; on SignError 0 the signed text replaces the file. Otherwise
					// signature stays null, so the print branch below is skipped and no line is
					// queued as printed.
					if (op.header.prtype == 2)
					{//EAFDSS
						StreamReader r = new StreamReader(outfile, Encoding.GetEncoding(1253));
						string buff = r.ReadToEnd();
						r.Close();
						cISHOP1 eafdss = new cISHOP1(iprm.EafdssURL, 1);
						eafdss.ResellerId = iprm.PostUser;
						eafdss.ToDo = OrderHowTo.GetSignature;
						eafdss.PrID = op.header.prid;
						eafdss.AddSigString(buff);
						eafdss.ExecuteSync();
						if (eafdss.SignError == 0)
						{
							signature = eafdss.Signature;
							buff = eafdss.SignedDoc;
							StreamWriter wr = null;
							try { wr = new StreamWriter(outfile, false, Encoding.GetEncoding(1253)); wr.Write(buff.ToCharArray()); }
							catch { }
							finally { if (wr != null) wr.Close(); }
						}
						else
							signature = null;
					}
					// prtype 5 output is copied, not printed, into TamFolder as "<temp name>.txt",
					// creating the folder when needed; its lines are queued only when the copy
					// succeeds.
					if (op.header.prtype == 5)
					{//TAME
						if (!Directory.Exists(iprm.TamFolder))
						{
							try { Directory.CreateDirectory(iprm.TamFolder); }
							catch { }
						}
						try
						{
							StringBuilder sb = new StringBuilder(iprm.TamFolder);
							if (!iprm.TamFolder.EndsWith(dss) && !iprm.TamFolder.EndsWith(adss))
								sb.Append(dss);
							sb.Append(string.Format("{0}.txt",
								Path.GetFileNameWithoutExtension(outfile)));
							File.Copy(outfile, sb.ToString(), true);
							//failexec
							foreach (LineData ld in op.line)
								AppendFailedPost(op.header.orderid, ld.OrderLine, op.header.prtype, op.header.prid);
						}
						catch { }
					}
					else if (op.header.prtype != 2 || (!string.IsNullOrEmpty(signature)))
					{
						// {PRINTER} and {FILE} in prparam are replaced; a command whose name
						// contains "ilpdde" gets the file path prefixed with "~~". The lines are
						// queued as printed only after the process has started and exited; a start
						// failure shows a message instead.
						string parms, cmd, i;
						parms = op.header.prparam;
						cmd = op.header.prcommand;
						parms = parms.Replace("{PRINTER}", ppos.Printer);
						if (cmd.ToLower().Contains("ilpdde"))
							i = "~~" + outfile;
						else
							i = outfile;
						parms = parms.Replace("{FILE}", i);
						Process prc = new Process();
						prc.StartInfo = new ProcessStartInfo(cmd, parms);
						try
						{
							prc.Start();
							prc.WaitForExit();
							//failexec
							foreach (LineData ld in op.line)
								AppendFailedPost(op.header.orderid, ld.OrderLine, op.header.prtype, op.header.prid);
						}
						catch { MessageBox.Show(string.Format("Η εντολή εκτύπωσης\n{0} {1}\nδεν μπόρεσε να εκτελεστεί", cmd, parms)); }
						prc.Close();
					}
				};//end transform
				// Temp files are removed and the list row cleared whether or not output happened,
				// as long as serialization succeeded.
				File.Delete(outfile);
				File.Delete(tmpfile);
				ListUpdater dl = myDeleteDelegate;
				// Invoke blocks the worker until the UI thread has removed the row.
				this.Invoke(dl, new object[] { ppos, op });
			}
		}

		/// <summary>
		/// Adds a row of position name, order id and table text; ProcessPage calls it on the UI
		/// thread.
		/// </summary>
		private void UpdateList(PrinterPosition ppos, OrderPrint op1)
		{
			ListViewItem lvli = new ListViewItem(new string[] { ppos.Name, op1.header.orderid.ToString(), op1.header.table });
			lv.Items.Add(lvli);
		}

		/// <summary>
		/// Removes only the first row matching position, order id and table, so identical pages
		/// shown twice clear one row per call.
		/// </summary>
		private void RemoveFromList(PrinterPosition ppos, OrderPrint op1)
		{
			int c = lv.Items.Count;
			for (int i = 0; i < c; i++)
			{
				ListViewItem lvli = lv.Items[i];
				if (lvli.SubItems[0].Text == ppos.Name)
				{
					if (lvli.SubItems[1].Text == op1.header.orderid.ToString() && lvli.SubItems[2].Text == op1.header.table)
					{
						lv.Items.Remove(lvli);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Wakes the ThreadWork wait by setting the AutoResetEvent stored in the query's Tag.
		/// </summary>
		private void rq_Finished(object sender, System.EventArgs e)
		{
			((sender as iRemotePost).Tag as AutoResetEvent).Set();
		}

		/// <summary>
		/// Queues one printed line for server confirmation by rebuilding the array with one more
		/// entry, under the same lock ScanFailedPosts uses.
		/// </summary>
		private void AppendFailedPost(int orderid, int ordline, int prtype, int prid)
		{
			ArrayList al = null;
			FailedPost fp = null;
			lock (fps)
			{
				if (fps.FailedPost == null)
					al = new ArrayList();
				else
					al = new ArrayList(fps.FailedPost);
				fp = new FailedPost();
				fp.OrderID = orderid; fp.OrdLine = ordline; fp.PrType = prtype; fp.PrID = prid;
				al.Add(fp);
				fps.FailedPost = (FailedPost[])al.ToArray(typeof(FailedPost));
			}
		}

		/// <summary>
		/// Runs on the UI thread from timer3. Entries are visited backwards so RemoveAt does not
		/// shift unvisited ones; an entry is dropped when the update hits exactly one row or the
		/// check query finds it already done, and kept for the next tick otherwise. While aborting,
		/// no query is sent and all entries stay.
		/// </summary>
		private void ScanFailedPosts()
		{
			lock (fps)
			{
				if (fps.FailedPost != null)
				{
					ArrayList al = new ArrayList(fps.FailedPost);
					for (int j = al.Count - 1; j >= 0; j--)
					{
						FailedPost fp = (FailedPost)al[j];
						iRemoteQuery frq = new iRemoteQuery(this, iprm.PostURL, reselid.ToString(), iprm.PostPassword, updquery,
							1, fp.OrderID, fp.OrdLine, fp.PrType, fp.PrID);
						if (!AbortThreads)
						{
							frq.Send();
							if (frq.AffectedRecords == 1)
								al.RemoveAt(j);
							else
							{
								iRemoteQuery frq2 = new iRemoteQuery(this, iprm.PostURL, reselid.ToString(), iprm.PostPassword, isdonequery,
									fp.OrderID, fp.OrdLine, fp.PrType, fp.PrID);
								frq2.Timeout = INT_ThreadDelay;
								frq2.Send();
								if (frq2.DataSet != null && frq2.DataSet.Tables.Count > 0 && frq2.DataSet.Tables[0].Rows.Count > 0)
									al.RemoveAt(j);
							}
						}
					}
					fps.FailedPost = (FailedPost[])al.ToArray(typeof(FailedPost));
				}
			}
			// A full collection is forced after every scan.
			GC.Collect();
		}

		/// <summary>
		/// Opens a file with retries: a missing file stops at once and returns null, any other
		/// error counts as one try. With 10 retries and a 1000 ms delay there are up to 10 tries
		/// and 9 sleeps, none after the last; the abort flag ends early. Non-positive arguments are
		/// raised to 1.
		/// </summary>
		private FileStream GetFileStream(int retries, int delay, string path, FileMode fm, FileAccess fa, FileShare fs)
		{
			int cret = 0;
			if (retries <= 0) retries = 1;
			if (delay <= 0) delay = 1;
			FileStream f = null;
			do
			{
				try { f = new FileStream(path, fm, fa, fs); }
				catch (FileNotFoundException) { break; }
				catch { cret++; if (!AbortThreads && cret != retries)Thread.Sleep(delay); }
			}
			while ((!AbortThreads) && f == null && cret < retries);
			return f;
		}

		/// <summary>
		/// Minimizing hides the window and shows the tray icon instead.
		/// </summary>
		private void Form1_SizeChanged(object sender, EventArgs e)
		{
			bool minimized = (WindowState == FormWindowState.Minimized);
			Visible = !minimized;
			TrayIcon.Visible = minimized;
		}

		/// <summary>
		/// Restores the last non-minimized state recorded by OnResize.
		/// </summary>
		private void TrayIcon_DoubleClick(object sender, EventArgs e)
		{
			TrayIcon.Visible = false;
			Visible = true;
			WindowState = org_state;
		}

		/// <summary>
		/// The first close asks for confirmation while workers exist, then sets the abort flag and
		/// hides the form. If workers or the background worker are still busy it cancels the close
		/// and lets timer2 retry; that second close skips this block. The failed-post list is saved
		/// only when the close goes ahead.
		/// </summary>
		private void Form1_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (!closebytimer)
			{
				if (threads.Count > 0)
					e.Cancel = MessageBox.Show("Είστε βέβαιος;", this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes;
				if (!e.Cancel)
				{
					timer1.Enabled = false;
					m_AbortThreads = true;
					Hide();
					TrayIcon.Visible = false;
					if (threads.Count > 0 || backgroundWorker1.IsBusy)
					{
						e.Cancel = true;
						timer2.Enabled = true;
					}
				}
			}
			if (!e.Cancel)
				SaveFailedPosts();
		}

		/// <summary>
		/// Polls until all workers and the background worker are done, then closes for real.
		/// </summary>
		private void timer2_Tick(object sender, EventArgs e)
		{
			if (threads.Count == 0 && !backgroundWorker1.IsBusy)
			{
				timer2.Enabled = false;
				closebytimer = true;
				Close();
			}
		}

		private FormWindowState org_state = FormWindowState.Normal;
		/// <summary>
		/// Keeps the last non-minimized window state so a tray restore returns to it.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			if (WindowState != FormWindowState.Minimized)
				org_state = WindowState;
			base.OnResize(e);
		}

		/// <summary>
		/// Converts hundredths of an inch to pixels: 850 at 600 dpi gives 5100.
		/// </summary>
		private float ci2p(float centiinch, int dpi) { return centiinch / 100.0F * dpi; }
		/// <summary>
		/// Prints a test grid on an 80 by 66 character cell layout sized from the printable area.
		/// The top row shows i mod 10 for each column; the left column shows rows 2 to 66, and
		/// since one character is drawn per cell, two-digit rows show only their first digit. The
		/// earlier GDI objects and text color are restored and the font deleted afterwards.
		/// </summary>
		private void printDocument1_PrintPage(object sender, PrintPageEventArgs e)
		{
			int xdpi = (int)e.Graphics.DpiX;
			int ydpi = (int)e.Graphics.DpiY;
			Point o = new Point(0, 0);
			e.Graphics.PageUnit = GraphicsUnit.Pixel;
			// Cell size is the printable area divided into 66 rows and 80 columns.
			int iCharHeight = (int)(ci2p(e.PageSettings.PrintableArea.Height, ydpi) / 66);
			int iCharWidth = (int)(ci2p(e.PageSettings.PrintableArea.Width, xdpi) / 80);
			iGDI.LogFont lf = new iGDI.LogFont();
			lf.lfHeight = iCharHeight;
			lf.lfWidth = iCharWidth;
			lf.lfWeight = 400;
			lf.lfQuality = 1;
			IntPtr hFont = iGDI.CreateFontIndirect(lf);
			IntPtr hDC = e.Graphics.GetHdc();
			if (hFont != IntPtr.Zero)
			{
				IntPtr stockPen = iGDI.GetStockObject(4);
				IntPtr oldPen = stockPen == IntPtr.Zero ? stockPen : iGDI.SelectObject(hDC, stockPen);
				IntPtr stockBrush = iGDI.GetStockObject(5);
				IntPtr oldBrush = stockBrush == IntPtr.Zero ? stockBrush : iGDI.SelectObject(hDC, stockBrush);
				IntPtr oldFont = iGDI.SelectObject(hDC, hFont);
				uint oldColor = iGDI.SetTextColor(hDC, 0x00);
				int tAlignment = iGDI.GetTextAlign(hDC);
				//draw columns
				iGDI.Rect r;
				for (int i = 1; i <= 80; i++)
				{
					r = new iGDI.Rect(o.X, o.Y, iCharWidth, iCharHeight);
					iGDI.ExtTextOut(hDC, o.X, o.Y, 4, r, (i % 10).ToString(), 1, null);
					o.X += iCharWidth;
				}
				o.X = 0;
				//draw rows
				for (int i = 2; i <= 66; i++)
				{
					o.Y += iCharHeight;
					r = new iGDI.Rect(o.X, o.Y, iCharWidth, iCharHeight);
					iGDI.ExtTextOut(hDC, o.X, o.Y, 4, r, i.ToString(), 1, null);
				}
				if (oldFont != IntPtr.Zero)
					iGDI.SelectObject(hDC, oldFont);
				iGDI.DeleteObject(hFont);
				if (oldPen != IntPtr.Zero)
					iGDI.SelectObject(hDC, oldPen);
				if (oldBrush != IntPtr.Zero)
					iGDI.SelectObject(hDC, oldBrush);
				iGDI.SetTextColor(hDC, oldColor);
			}
			e.Graphics.ReleaseHdc(hDC);
		}

		/// <summary>
		/// Prints the test grid; the menu item is hidden by default.
		/// </summary>
		private void testToolStripMenuItem_Click(object sender, EventArgs e)
		{
			printDocument1.Print();
		}

		/// <summary>
		/// The inhere flag stops a tick from running while another is active, which DoEvents below
		/// can allow.
		/// </summary>
		private void timer3_Tick(object sender, EventArgs e)
		{
			lock (oin)
				if (!inhere) inhere = true;
				else return;
			Application.DoEvents();
			ScanFailedPosts();
			lock (oin) inhere = false;
		}

		private void RestoreToolStripMenuItem_Click(object sender, EventArgs e)
		{
			TrayIcon_DoubleClick(TrayIcon, EventArgs.Empty);
		}

		/// <summary>
		/// Runs the socket server on the configured port, passing this form to it.
		/// </summary>
		private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
		{
			RestauPrintAsyncSocketServer rpass = new RestauPrintAsyncSocketServer(this, iprm.Port);
			rpass.StartListening();
		}

		/// <summary>
		/// Sends a new login query with rq_Enter as its handler; it runs at startup and every 30 s
		/// while disconnected. in_retry_timer skips a tick that arrives during a running send.
		/// </summary>
		private void retry_timer_Tick(object sender, EventArgs e)
		{
			if (in_retry_timer) return;
			in_retry_timer=true;
			rq = new iRemoteQuery(this, iprm.PostURL, reselid.ToString(), iprm.PostPassword,
				"SELECT AGENTID FROM reseller WHERE RESELID=? AND PASSWD=?", reselid.ToString(), iprm.PostPassword);
			rq.Finished += new EventHandler(rq_Enter);
			rq.Send();
			in_retry_timer = false;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer setup: retry_timer is 30000 ms and timer3 1500 ms, while timer1 gets its
		/// interval from PollingPeriod in rq_Enter and timer2 keeps the default.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.FileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ParamsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.ExitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.testToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.TrayIcon = new System.Windows.Forms.NotifyIcon(this.components);
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.επαναφοράToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.παράμετροιToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.έξοδοςToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.printDocument1 = new System.Drawing.Printing.PrintDocument();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.timer2 = new System.Windows.Forms.Timer(this.components);
			this.timer3 = new System.Windows.Forms.Timer(this.components);
			this.lv = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.statusStrip1 = new System.Windows.Forms.StatusStrip();
			this.sl1 = new System.Windows.Forms.ToolStripStatusLabel();
			this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
			this.retry_timer = new System.Windows.Forms.Timer(this.components);
			this.menuStrip1.SuspendLayout();
			this.contextMenuStrip1.SuspendLayout();
			this.statusStrip1.SuspendLayout();
			this.SuspendLayout();

			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.FileToolStripMenuItem,
				this.testToolStripMenuItem});
			this.menuStrip1.Location = new System.Drawing.Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Size = new System.Drawing.Size(323, 24);
			this.menuStrip1.TabIndex = 6;
			this.menuStrip1.Text = "menuStrip1";

			this.FileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.ParamsToolStripMenuItem,
				this.toolStripSeparator1,
				this.ExitToolStripMenuItem});
			this.FileToolStripMenuItem.Name = "FileToolStripMenuItem";
			this.FileToolStripMenuItem.Size = new System.Drawing.Size(55, 20);
			this.FileToolStripMenuItem.Text = "Αρχείο";

			this.ParamsToolStripMenuItem.Name = "ParamsToolStripMenuItem";
			this.ParamsToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
			this.ParamsToolStripMenuItem.Text = "Παράμετροι";
			this.ParamsToolStripMenuItem.Click += new System.EventHandler(this.ParametersToolStripMenuItem_Click);

			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(136, 6);

			this.ExitToolStripMenuItem.Name = "ExitToolStripMenuItem";
			this.ExitToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
			this.ExitToolStripMenuItem.Text = "Έξοδος";
			this.ExitToolStripMenuItem.Click += new System.EventHandler(this.ExitToolStripMenuItem_Click);

			this.testToolStripMenuItem.Name = "testToolStripMenuItem";
			this.testToolStripMenuItem.Size = new System.Drawing.Size(38, 20);
			this.testToolStripMenuItem.Text = "test";
			this.testToolStripMenuItem.Visible = false;
			this.testToolStripMenuItem.Click += new System.EventHandler(this.testToolStripMenuItem_Click);

			this.TrayIcon.ContextMenuStrip = this.contextMenuStrip1;
			this.TrayIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("TrayIcon.Icon")));
			this.TrayIcon.DoubleClick += new System.EventHandler(this.TrayIcon_DoubleClick);

			this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.επαναφοράToolStripMenuItem,
				this.παράμετροιToolStripMenuItem,
				this.toolStripSeparator2,
				this.έξοδοςToolStripMenuItem});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.contextMenuStrip1.Size = new System.Drawing.Size(140, 76);

			this.επαναφοράToolStripMenuItem.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
			this.επαναφοράToolStripMenuItem.Name = "επαναφοράToolStripMenuItem";
			this.επαναφοράToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
			this.επαναφοράToolStripMenuItem.Text = "Επαναφορά";
			this.επαναφοράToolStripMenuItem.Click += new System.EventHandler(this.RestoreToolStripMenuItem_Click);

			this.παράμετροιToolStripMenuItem.Name = "παράμετροιToolStripMenuItem";
			this.παράμετροιToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
			this.παράμετροιToolStripMenuItem.Text = "Παράμετροι";
			this.παράμετροιToolStripMenuItem.Click += new System.EventHandler(this.ParametersToolStripMenuItem_Click);

			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(136, 6);

			this.έξοδοςToolStripMenuItem.Name = "έξοδοςToolStripMenuItem";
			this.έξοδοςToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
			this.έξοδοςToolStripMenuItem.Text = "Έξοδος";
			this.έξοδοςToolStripMenuItem.Click += new System.EventHandler(this.ExitToolStripMenuItem_Click);

			this.printDocument1.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.printDocument1_PrintPage);

			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);

			this.timer2.Tick += new System.EventHandler(this.timer2_Tick);

			this.timer3.Interval = 1500;
			this.timer3.Tick += new System.EventHandler(this.timer3_Tick);

			this.lv.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.columnHeader1,
				this.columnHeader2,
				this.columnHeader3});
			this.lv.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lv.Location = new System.Drawing.Point(0, 24);
			this.lv.Name = "lv";
			this.lv.Size = new System.Drawing.Size(323, 230);
			this.lv.TabIndex = 7;
			this.lv.UseCompatibleStateImageBehavior = false;
			this.lv.View = System.Windows.Forms.View.Details;

			this.columnHeader1.Text = "Τοποθεσία";
			this.columnHeader1.Width = 68;

			this.columnHeader2.Text = "Παραγγελία";
			this.columnHeader2.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.columnHeader2.Width = 75;

			this.columnHeader3.Text = "Πελάτης";

			this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.sl1});
			this.statusStrip1.Location = new System.Drawing.Point(0, 254);
			this.statusStrip1.Name = "statusStrip1";
			this.statusStrip1.Size = new System.Drawing.Size(323, 22);
			this.statusStrip1.TabIndex = 8;
			this.statusStrip1.Text = "statusStrip1";

			this.sl1.Name = "sl1";
			this.sl1.Size = new System.Drawing.Size(0, 17);

			this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker1_DoWork);

			this.retry_timer.Interval = 30000;
			this.retry_timer.Tick += new System.EventHandler(this.retry_timer_Tick);

			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(323, 276);
			this.Controls.Add(this.lv);
			this.Controls.Add(this.statusStrip1);
			this.Controls.Add(this.menuStrip1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MainMenuStrip = this.menuStrip1;
			this.Name = "Form1";
			this.Text = "RestauPrint";
			this.Load += new System.EventHandler(this.Form1_Load);
			this.SizeChanged += new System.EventHandler(this.Form1_SizeChanged);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.contextMenuStrip1.ResumeLayout(false);
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
