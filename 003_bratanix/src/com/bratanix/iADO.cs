using System;
using System.IO;
using System.Net;
using System.Xml;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using System.Data;


namespace com.bratanix
{
  /// <summary>
  /// Sends queued queries with their parameters as one form-encoded POST and parses the XML reply
  /// into one iQuery per query. Only one execution may run at a time per instance, guarded by
  /// isrunning.
  /// </summary>
  public class iADO
  {
    public const int        CHUNK = 300;

    public bool             ret;
    public string           mesg;
    public bool             Transact;
    protected ArrayList     queries;
    protected ArrayList     paramList;

    DataSet                 WorkerDS = new DataSet();

    iQuery[]      queryret;
    string        proto ;
    string        server;
    protected string        url_path;
    bool          Async ;
    protected bool          isrunning;
    bool          thr1  ;
    bool          xinterrupted;
    UIForm        xform1;
    Form          master;
    Delegate      deFinish;
    Delegate      deProgress;
    Delegate      deProgress2;

    private string progress_state;
    private int totalEstimRecs;
    internal int current_query;

    public iADO(string svr)
    {
      Transact = true;
      Async = false;
      isrunning = false;
      thr1 = false;
      xform1 = null;
      master = null;
      queries = new ArrayList();
      paramList = new ArrayList();
      proto  = "http";
      server = svr;
      url_path = "/pda/cedata.php";

      totalEstimRecs = 0;
      reset();
    }
    protected void   reset()
    {
      ret = true;
      mesg = "";
      queries.Clear();
      paramList.Clear();
      queryret = new iQuery[0];
      current_query = 0;
    }
    void    ResetOnExec()
    {
      int   n;

      n = queries.Count;
      // With no queued queries the result array still gets three slots, so a derived request that
      // queues nothing can still receive up to three query blocks from the server.
      if( n == 0 ) n = 3;

      isrunning = true;
      ret = true;
      xinterrupted = false;
      // Each query element in the reply is stored at current_query, from the first slot again.
      current_query = 0;
      queryret = new iQuery[n];
    }

    /// <summary>
    /// State machine over the XML reply: each boolean flag records which element is open, and Text
    /// nodes are routed by the first flag that is set. Nesting is enforced only loosely: query
    /// needs root, records needs query, rec needs records, and field metadata needs an open fx
    /// element inside fields.
    /// </summary>
    void    parse_answer(WebResponse response)
    {
      XmlTextReader   rd = null;
      bool            bRoot = false, bQuery = false, bFields = false;
      bool            bRec  = false, bFX    = false, bFieldN= false;
      bool            bFType= false, bMLen  = false, bMeta  = false;
      bool            bRefRest=false, bRecNo = false;
      bool            bRets  = false, bDes = false, bResetP = false;
      bool            bSrvTime=false;
      int             fieldIdx = -1;

      string[]        rf = new string[0];
      iFieldInfo      fif = null;
      iQuery          querret = null;
      Encoding        Utf8 = Encoding.UTF8;
      Encoding        Utf16= Encoding.Unicode;
      IFormatProvider culInfo = new CultureInfo("", true);

      try
      {
        Stream fs = response.GetResponseStream();

        rd = new XmlTextReader(fs);
        rd.WhitespaceHandling = WhitespaceHandling.None;

        while(true)
        {
          // thr1 is cleared by Stop or by deactivating the progress form; checking it before every
          // Read lets a cancel end a long reply between nodes. The partial query is marked as not
          // parsed.
          if( !thr1 )
          {
            mesg = "Interrupted by user";
            if( querret != null ) querret.parsed = false;
            break;
          }
          try
          {
            // A malformed or truncated reply ends the loop instead of throwing, and the reader
            // error is kept in mesg.
            if( !rd.Read() ) break; // break while(true)
          }
          catch(Exception ex)
          {
            mesg = ex.Message;
            if( querret != null ) querret.parsed = false;
            break; // break while(true)
          }
          switch( rd.NodeType )
          {
            case XmlNodeType.Element:
              switch( rd.Name )
              {
                case "root":
                  bRoot = true;
                  break;

                case "query":
                  if( !bRoot ) break;
                  bQuery = true;
                  querret = new iQuery();
                  // current_query is not reset between queries in one reply, so the N-th query
                  // element fills slot N.
                  queryret[current_query] = querret;
                  break;

                case "ret":
                  if( !bQuery ) break;
                  bRets = true;
                  break;

                case "errordes":
                  if( !bQuery ) break;
                  bDes = true;
                  break;

                case "srvtime":
                  if( !bQuery ) break;
                  bSrvTime = true;
                  break;

                case "fields":
                  if( !bQuery ) break;
                  bFields = true;
                  if( rd.HasAttributes )
                  {
                    for(int j = 0; j < rd.AttributeCount; j++)
                    {
                      rd.MoveToAttribute(j);
                      if( rd.Name == "total" )
                      {
                        // Capacity is only a preallocation hint; a zero or negative total is
                        // skipped because a negative Capacity would throw.
                        int field_total = Convert.ToInt32(rd.Value);
                        if( field_total > 0 )
                          querret.fields.Capacity = field_total;
                      }
                    }
                    rd.MoveToElement();
                  }
                  break;
                case "records":
                  if( !bQuery ) break;
                  bRecNo = true;
                  if( rd.HasAttributes )
                  {
                    for(int j = 0; j < rd.AttributeCount; j++)
                    {
                      rd.MoveToAttribute(j);
                      if( rd.Name == "total" )
                      {
                        int rec_total = Convert.ToInt32(rd.Value);
                        querret.estimRecords = rec_total;
                        // totalEstimRecs accumulates across every execution of this instance and
                        // is never cleared.
                        totalEstimRecs += rec_total;
                        if( Async && xform1 != null )
                          xform1.Invoke( new EventHandler(setProBar1Max) );
                      }
                    }
                    rd.MoveToElement();
                  }
                  break;
                case "rec":
                  if( !bRecNo ) break;
                  bRec = true;
                  // Each record gets one empty string per field already declared, so field
                  // metadata must come before records. Values without a matching field are
                  // dropped.
                  int n_fields = querret.fields.Count;
                  rf = new string[ n_fields ];
                  for(int j = 0; j < n_fields; j++)
                    rf[j] = string.Empty;
                  fieldIdx = -1;
                  break;

                case "name":
                  if( !bFX ) break;
                  bFieldN = true;
                  break;
                case "type":
                  if( !bFX ) break;
                  bFType  = true;
                  break;
                case "max_length":
                  if( !bFX ) break;
                  bMLen = true;
                  break;
                case "meta":
                  if( !bFX ) break;
                  bMeta = true;
                  break;

                default:
                  // An fx element inside fields starts a new field description. Inside a rec, each
                  // fx advances fieldIdx, so record values are matched to fields by position, not
                  // by name.
                  if( rd.Name.StartsWith("fx") )
                  {
                    if( !bFields )
                    {
                      if( bRec ) fieldIdx++;
                      break;
                    }
                    bFX     = true;
                    fif = new iFieldInfo();
                  }
                  break;
              }
              break;

            case XmlNodeType.Text:
              if( bSrvTime )
              {
                try
                {
                  querret.srvtime = DateTime.ParseExact(rd.Value,
                    "yyyy-MM-dd HH:mm:ss", culInfo);
                }
                catch(Exception e)
                {
                  // Only the first failure overwrites ret and mesg, so a server-reported error is
                  // not replaced by the time-parse message.
                  if( querret.ret )
                  {
                    querret.ret = false;
                    querret.mesg = "Did not get server time";
                  }
                }
                break;
              }
              if( bFieldN )
                fif.name = rd.Value;
              else if( bRets )
                querret.ret = Convert.ToBoolean( Convert.ToInt32(rd.Value) );
              else if( bDes )
                querret.mesg = rd.Value;
              else if( bFType )
                fif.type = rd.Value;
              else if( bMLen )
                fif.max_length = Convert.ToInt32( rd.Value );
              else if( bMeta )
                fif.meta = rd.Value;
              else if( fieldIdx >= 0 )
              {
                // Extra fx values beyond the declared field count are silently ignored.
                if( fieldIdx < rf.Length )
                {
                  // Converts the value from UTF-8 to UTF-16 bytes and back to a string; the
                  // resulting text is the same as rd.Value.
                  byte[] v = Utf8.GetBytes( rd.Value );
                  byte[] u = Encoding.Convert(Utf8, Utf16, v);
                  rf[fieldIdx] = Utf16.GetString(u, 0, u.Length);
                }
              }
              break;

            case XmlNodeType.EndElement:
              switch( rd.Name )
              {
                case "root":
                  bRoot = false;
                  break;
                case "query":
                  bQuery = false;
                  // Advancing here makes the next query element fill the next slot and moves the
                  // overall progress bar.
                  current_query ++;
                  if( Async )
                    if( xform1 != null ) xform1.probar2.Invoke(deProgress2);
                    else if( deProgress != null ) master.Invoke( deProgress );
                  break;
                case "ret":
                  bRets = false;
                  break;
                case "errordes":
                  bDes = false;
                  break;
                case "fields":
                  bFields = false;
                  break;
                case "records":
                  bRecNo = false;
                  break;
                case "srvtime":
                  bSrvTime = false;
                  break;
                case "rec":
                  bRec = false;
                  // Every rec, even an empty one, adds one row; a rec with no fx children adds a
                  // row of empty strings.
                  querret.records.Add( rf );
                  if( Async )
                    if( xform1 != null ) xform1.probar1.Invoke(deProgress);
                    else if( deProgress != null ) master.Invoke( deProgress );
                  break;

                case "name":
                  bFieldN = false;
                  break;
                case "type":
                  bFType = false;
                  break;
                case "max_length":
                  bMLen = false;
                  break;
                case "meta":
                  bMeta = false;
                  break;

                default:
                  if( rd.Name.StartsWith("fx") )
                  {
                    // An fx closing inside a rec (bFX false) is ignored, so only field
                    // descriptions are appended to fields.
                    if( !bFX ) break;
                    querret.fields.Add( fif );
                    bFX = false;
                  }
                  break;
              }
            break;
          }
        }
      }
      finally
      {
        if( rd != null ) rd.Close();
      }
    }

    /// <summary>
    /// Executes the query in synchronous mode, on the current thread (blocking).
    /// </summary>
    /// <returns>true, if execution started, or false if the iADO is already busy.</returns>
    public bool      ExecuteSync()
    {
      // Returns false without doing anything while another execution is running.
      if( isrunning ) return false;

      Async = false;
      ResetOnExec();
      // xform1 is cleared after ResetOnExec so that no progress UI is touched on the calling
      // thread.
      xform1 = null;

      thr1 = true;
      realexec();

      return true;
    }
    /// <summary>
    /// Executes the query in asynchronous mode, on a thread, with separate progress bars for queries
    /// and overall progress.
    /// </summary>
    /// <param name="f1">The calling form</param>
    /// <param name="xdeFinish">The Delegate that will run upon completion of the async stuff. Can
    /// be null (no notification upon completion)</param>
    /// <returns>true, if execution started, or false if the iADO is already busy.</returns>
    public bool      ExecuteAsync(Form f1, Delegate xdeFinish)
    {
      if( isrunning ) return false;

      Async = true;
      ResetOnExec();
      master = f1;
      deProgress = new EventHandler(updateProBar1);
      deProgress2 = new EventHandler(updateProBar2);
      deFinish = xdeFinish;

      // The progress form must exist before the worker starts, because the worker marshals every
      // UI update through xform1.
      prepare_form();

      Thread t1 = new Thread( new ThreadStart(realexec) );
      // thr1 is set before Start so the worker's first cancel check sees the run as active.
      thr1 = true;
      t1.Start();

      return true;
    }

    /// <summary>
    /// Executes the query in asynchronous mode, on a thread, with a single progress bar, irrelevant
    /// to queries.
    /// </summary>
    /// <param name="f1">The calling form</param>
    /// <param name="xprog">The Delegate that will run upon progress. May be null (no notification)</param>
    /// <param name="xdeFinish">The Delegate that will run upon completion of the async stuff. May
    /// be null (no notification upon completion)</param>
    /// <returns>true, if execution started, or false if the iADO is already busy.</returns>
    public bool      ExecuteAsync(Form f1, Delegate xprog, Delegate xdeFinish)
    {
      if( isrunning ) return false;

      Async = true;
      ResetOnExec();
      master = f1;
      deProgress = xprog;
      deProgress2 = xprog;
      deFinish = xdeFinish;
      xform1 = null;

      Thread t1 = new Thread( new ThreadStart(realexec) );
      thr1 = true;
      t1.Start();

      return true;
    }

    private void updateProBar1(object sender, System.EventArgs e)
    {
		  // Runs on the UI thread through Invoke; current_query may already point past the filled
		  // slots, where Query would return null or throw. More records than the estimate keep the
		  // bar full.
		  xform1.probar1.Value = Math.Min(Query(current_query).nRecords, xform1.probar1.Maximum);
    }
    private void updateProBar2(object sender, System.EventArgs e)
    {
		 	xform1.probar2.Value = Math.Min(current_query, xform1.probar2.Maximum);
    }
    /// <summary>
    /// Called when the query is over. Marks the iADO as not running, clears the
    /// queries and, in async mode, closes the progress form and notifies the caller.
    /// </summary>
    public virtual void  realex_leaving()
    {
      // isrunning is cleared first so a thread waiting in form1_Deactivate can stop spinning.
      isrunning = false;
      setProState("Finished");
      // Queries are dropped after every run, so the next AddQuery or AddQuantity starts a fresh
      // batch through reset.
      queries.Clear();
      if( Async )
      {
        // Form close and the finish callback are marshalled to the master form's UI thread because
        // this runs on the worker thread in async mode.
        if( xform1 != null ) master.Invoke( new EventHandler(closeForm1) );
        if( deFinish != null ) master.Invoke( deFinish );
      }
    }

    /// <summary>
    /// Builds the body as "NULL=0&amp;QUERY0=&lt;sql&gt;&amp;DATA0_0=&lt;p&gt;...". The SQL text and
    /// the parameters are URL-encoded. Example: one query with one parameter "a b" gives
    /// "NULL=0&amp;QUERY0=...&amp;DATA0_0=a%20b".
    /// </summary>
    public virtual byte[] prepare_query()
    {
      int           i, n, j, k;
      ArrayList   b = new ArrayList();
      Encoding      Utf8 = Encoding.UTF8;
      
      b.AddRange( Utf8.GetBytes("NULL=0") );

      n = queries.Count;
      for(i = 0; i < n; i++)
      {
        b.AddRange( Utf8.GetBytes( String.Format("&QUERY{0}=", i) ) );
        b.AddRange( URL_Encode( Utf8.GetBytes( (string)queries[i] ) ) );
        // Assumes paramList has one entry for each query, which AddQuery keeps in step.
        k = ((ArrayList)paramList[i]).Count;
        for(j = 0; j < k; j++)
        {
          b.AddRange( Utf8.GetBytes( String.Format("&DATA{0}_{1}=", i, j) ) );
          b.AddRange( URL_Encode( Utf8.GetBytes( (string)((ArrayList)paramList[i])[j] ) ) );
        }
      }
      byte[]        ob = new byte[ b.Count ];
      b.CopyTo( ob );
      return ob;
    }
    public byte[] URL_Encode( byte[] ieBytes )
    {
      ArrayList   obbytes = new ArrayList();
      int         i, n = ieBytes.Length;
      byte        x;
      string      hex;
      byte[]      b = null;

      for(i = 0; i < n; i++)
      {
        x = ieBytes[i];
        // Only ASCII letters and digits pass unchanged; every other byte becomes %XX. Space
        // becomes %20 and a two-byte UTF-8 letter becomes two escapes.
        if( x >= 48 && x <= 57 ||
            x >= 97 && x <= 122 ||
            x >= 65 && x <= 90 )
          obbytes.Add( x );
        else
        {
          hex = x.ToString("X2");
          obbytes.Add( (byte)'%' );
          obbytes.Add( (byte)hex[0] );
          obbytes.Add( (byte)hex[1] );
        }
      }
      n = obbytes.Count;
      b = new byte[ n ];
      obbytes.CopyTo( b );
      return b;
    }
    /// <summary>
    /// Runs on the worker thread in async mode. Every exit path goes through realex_leaving so
    /// isrunning is always cleared and the caller is notified.
    /// </summary>
    void            realexec()
    {
      HttpWebRequest    wbreq = null;

      setProState("Generating WEB request");
      string      url;
      url = String.Format("{0}://{1}{2}", proto, server, url_path);
      try                   { wbreq = (HttpWebRequest)HttpWebRequest.Create(url); }
      catch(Exception e)    { mesg = "WebRequest failed: " + e.Message; ret = false;
                              realex_leaving(); return; }
      wbreq.ContentType = "application/x-www-form-urlencoded";
      wbreq.Method = "POST";

      byte[]    ba = prepare_query();
      wbreq.ContentLength = ba.Length;
      if( !thr1 )
      {
        realex_leaving();
        return;
      }

      Stream    tos = null;
      setProState("Opening connection");
      // Short 10-second timeout for connecting and sending; it is raised to 5 minutes before
      // waiting for the reply, because the server may run long queries.
      wbreq.Timeout = 10000;
      try                   { tos = wbreq.GetRequestStream(); }
      catch(Exception e)    { mesg = "Connection failed: " + e.Message; ret = false;
                              realex_leaving(); return; }

      setProState("Sending POST data");
      try
      {
        tos.Write(ba, 0, ba.Length);
        tos.Close();
        setProState("POST data sent");
      }
      catch(Exception e)
      {
        mesg = "Could not send data: " + e.Message; ret = false;
        // If Write failed, Close may throw again here and escape realexec.
        tos.Close();
        realex_leaving(); return;
      }

      wbreq.Timeout = 300000;

      WebResponse       wres= null;

      if( !thr1 )
      {
        realex_leaving();
        return;
      }

      setProState("Waiting for answer");
      try               { wres = wbreq.GetResponse(); }
      catch(Exception e){ mesg = "Could not get response: " + e.Message; ret = false;
                          realex_leaving(); return; }

      // After a cancel the response is closed unread so the connection is released.
      if( !thr1 )
      {
        wres.Close();
        realex_leaving();
        return;
      }

      setProState("Parsing answer");
      try               { parse_answer( wres ); }
      catch(Exception e){ mesg = "Could not parse answer: " + e.Message; ret = false; }
      wres.Close();
      realex_leaving();

    }

    private void    prepare_form()
    {
      xform1 = new UIForm();
      xform1.probar2.Maximum = queries.Count;
      xform1.button1.Click += new EventHandler(buttonX1_Click);
      xform1.Deactivate    += new EventHandler(form1_Deactivate);
      xform1.Show();
    }

    private void setProBar1Max(object sender, EventArgs e)
    {
		  xform1.probar1.Maximum = this.Query(current_query).estimRecords;
    }

    private void setStatus(object sender, EventArgs e)
    {
      xform1.label1.Text = progress_state;
    }

    private void closeForm1(object sender, EventArgs e)
    {
      xform1.Close();
    }

    /// <summary>
    /// Losing focus counts as a cancel. The UI thread then waits until the worker finishes, running
    /// the worker's own Invoke calls, which target this same UI thread.
    /// </summary>
    private void form1_Deactivate(object sender, EventArgs e)
    {
      thr1 = false;
      while( isrunning )
      {
        Application.DoEvents();
        Thread.Sleep(10);
      }
    }
    private void buttonX1_Click(object sender, System.EventArgs e)
    {
      this.Stop();
    }


    /// <summary>
    /// Status updates go to the progress form label if there is one, otherwise to the caller's
    /// progress delegate; in sync mode only progress_state is set.
    /// </summary>
    private void    setProState(string str)
    {
      progress_state = str;
      if( Async )
      {
        if( xform1 != null )
          xform1.label1.Invoke( new EventHandler(setStatus) );
        else if( deProgress != null )
          master.Invoke( deProgress );
      }
    }

    /// <summary>
    /// Sets the internal flag to interrupt. useable in all modes, sync or async.
    /// in async mode, the closing of the form already implies about the same action
    /// </summary>
    public void      Stop()
    {
      xinterrupted = true;
      mesg = "Interrupted";
      thr1 = false;
    }

    public bool      Interrupted
    {
      get { return xinterrupted; }
    }
    /// <summary>
    /// Use this to add another query to be sent.
    /// </summary>
    /// <param name="s1">The SQL Query</param>
    /// <returns></returns>
    public bool      AddQuery(string s1)
    {
      if( isrunning ) return false;

      // The first query of a new batch clears the previous results and messages.
      if( queries.Count == 0 ) reset();

      queries.Add(s1);
      paramList.Add( new ArrayList() );
      return true;
    }
    public void      AddParam(string s1)
    {
      int       n = paramList.Count;
      ArrayList a1;

      // Parameters always attach to the most recently added query; with no query they are dropped.
      if( n > 0 )
      {
        a1 = (ArrayList)paramList[n-1];
        a1.Add(s1);
      }
    }
    public void      AddParam(object o)
    {
      if( o != null ) AddParam( o.ToString() );
    }

    /// <summary>
    /// Optional; set to "http" or "https"; never use "file" -
    /// if you want to test make up your own server.
    /// </summary>
    public string               Protocol
    {
      get { return proto;  }
      set { proto  = value; }
    }
    public string     Server
    {
      get { return server; }
      set { server = value; }
    }

    /// <summary>
    /// Progress in executing queries = queries completed / total queries *100.
    /// The combined executing query may be more than one, that's why we
    /// can't go on saying "this current query has this estimated %.
    /// </summary>
    /// <returns>A "percentage", as a double, i.e. without % sign. </returns>
    public double             ProgressETotal()
    {
      int   nqueries = queries.Count;
      if( nqueries == 0 ) return 0.0;
      // Example: 2 of 4 queries finished gives 50.0.
      return (double)current_query / nqueries * 100.0;
    }
    /// <summary>
    /// Progress in a single query = this query's records completed / estimated records.
    /// Assuming that we have more than a single query, this is not by any mean any reference
    /// to how the actual execution is.
    /// </summary>
    /// <returns>A "percentage", as a double, i.e. without % sign. </returns>
    public double             ProgressESingle()
    {
      // Returns 0 once every query is parsed, because current_query then equals the slot count.
      if( current_query >= queryret.Length ) return 0.0;
      iQuery   iq = queryret[current_query];
      if( iq == null ) return 0.0;
      int       er = iq.estimRecords;
      if( er == 0 ) return 0.0;
      int       cr = Query(current_query).nRecords;
      return (double)cr / er * 100.0;
    }
    /// <summary>
    /// The current status.
    /// </summary>
    public string               ProgressState
    {
      get { return progress_state; }
    }
    /// <summary>
    /// Is the iADO running? Useful for checking big queries in another thread.
    /// </summary>
    /// <returns></returns>
    public bool                 Running
    {
      get { return isrunning; }
    }

    /// <summary>
    /// Get the number of queries executed.
    /// </summary>
    public int                nQueries
    {
      // This is the number of result slots, which can exceed the queries actually parsed; unused
      // slots stay null.
      get { return queryret.Length; }
    }
    /// <summary>
    /// Get the actual query object
    /// </summary>
    /// <param name="queryNo">The index of the query (0..queryret.length-1)</param>
    /// <returns></returns>
    public iQuery             Query(int queryNo)
    {
      return queryret[queryNo];
    }

    /// <summary>
    /// Alias for Query(queryNo)
    /// </summary>
    public iQuery             this[int queryNo]
    {
      get { return Query(queryNo); }
    }

    public class UIForm : Form
    {
      public Label       label1;
      Label       label2;
      public ProgressBar probar1;
      Label       label3;
      public ProgressBar probar2;
      Label       label4;
      public Button      button1;

      public UIForm()
      {
        label1 = new Label();
        label1.Bounds = new Rectangle(10, 10, 180, 15);
        this.Controls.Add(label1);

        label2 = new Label();
        label2.Text = "Query Progress";
        label2.Bounds = new Rectangle(10, 50, 180, 15);
        this.Controls.Add(label2);

        probar1 = new ProgressBar();
        probar1.Location = new Point(10, 70);
        this.Controls.Add(probar1);

        label3 = new Label();
        label3.Text = "Overall Progress";
        label3.Bounds = new Rectangle(10, 100, 180, 15);
        this.Controls.Add(label3);

        probar2 = new ProgressBar();
        probar2.Location = new Point(10, 120);
        this.Controls.Add(probar2);

        label4 = new Label();
        label4.Bounds = new Rectangle(10, 160, 180, 15);
        label4.Text = "Press CANCEL to stop.";
        this.Controls.Add(label4);

        button1 = new Button();
        button1.Text = "Cancel";
        button1.Location = new Point(10, 180);
        this.Controls.Add(button1);

        this.Text = "Database Sync.";
      }
    }

  }
}
