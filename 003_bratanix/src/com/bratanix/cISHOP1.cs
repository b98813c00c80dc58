using System;
using System.Text;
using System.Windows;
using System.Data;
using System.Collections;

namespace com.bratanix
{
	public class cISHOP1 : iADO
	{
    private int          trid;
    private int          prid;
    private int          reselid;
    private int          whouseid;
    private int          ServerOrder;
    private OrderHowTo   todo;
    private DataSet      dataset1;
    private bool         done_flag;

    /// <summary>
    /// Holds the text to sign; after a GetSignature run with sig_error 0 it is replaced by the text
    /// with its placeholders filled.
    /// </summary>
    private string       eafdss_src;
    private string       eafdss_sig;
    /// <summary>
    /// Stays -2 until a reply table carries a SIGERROR column.
    /// </summary>
    private int          sig_error;

    public cISHOP1(string svr, int x) : base(svr)
    {
      // For example, x = 3 gives "/pda/cedata3.php".
      url_path = "/pda/cedata" + x.ToString() + ".php";
      trid = 0;
      reselid = 0;
      whouseid = 0;
      ServerOrder = 0;
      todo = OrderHowTo.TestOnly;
      dataset1 = null;
      done_flag = false;
      sig_error = -2;
    }


    public bool      AddQuantity(string icode, string isubcode, decimal quantity)
    {
      if( isrunning ) return false;

      // A new batch starts only when no placeholders exist. The base realex_leaving clears queries
      // after each run, so the first call after a run drops the previous items.
      if( queries.Count == 0 )
      {
        reset();
        trid = 0;
        done_flag = false;
        queries.Add("q1");
        queries.Add("q2");
        paramList.Add( new ArrayList() );
      }
      // Each item is stored as three consecutive parameters, which prepare_query reads back in
      // groups of three.
      AddParam(icode);
      AddParam(isubcode);
      // Sent with a '.' decimal point whatever the machine's culture, as the dataset path does.
      AddParam(quantity.ToString(System.Globalization.CultureInfo.InvariantCulture));

      return true;
    }

    public void      AddSigString(string s1)
    {
      eafdss_src = s1;
    }
    public void      AddOrderToCancel(int ordertocancel)
    {
      ServerOrder = ordertocancel;
    }

    public bool         AddDataSet(DataSet xds1)
    {
      if( isrunning ) return false;

      if( queries.Count == 0 )
      {
        reset();
        trid = 0;
        done_flag = false;
        queries.Add("q1");
        queries.Add("q2");
        // The dataset path allocates three reply slots instead of two.
        queries.Add("q3");
        paramList.Add( new ArrayList() );
      }

      // Only the reference is kept, and prepare_query reads the tables at execution time, so the
      // set must be filled by then.
      dataset1 = xds1;
      return true;
    }

    public int    TransactionId
    {
      get { return trid; }
    }
    public int     ResellerId
    {
      get { return reselid; }
      set { reselid = value; }
    }
    public int     PrID
    {
      get { return prid; }
      set { prid = value; }
    }
    public OrderHowTo   ToDo
    {
      get { return todo; }
      set { todo = value; }
    }

    public override void    realex_leaving()
    {
      // Done, TransactionId and the signature fields are set before the base clears isrunning and
      // fires the finish callback, so the caller sees them.
      int       i, n = nQueries;
      iQuery    iq;
      for(i = 0; i < n; i++)
      {
        iq = Query(i);
        if( iq == null || iq.nFields == 0 ) continue;

        // The first column name identifies the reply table. A_O_N holds an integer, and any
        // nonzero value makes Done true.
        if( iq.GetField(0).Name == "A_O_N" &&
            iq.nRecords > 0 )
        {
          string    s1 = iq.GetRecord(0)[0];
          int       x  = System.Convert.ToInt32(s1);
          done_flag = System.Convert.ToBoolean(x);
        }
        else if( iq.GetField(0).Name == "TRANSID" &&
                 iq.nRecords > 0 )
        {
          trid = System.Convert.ToInt32( iq.GetRecord(0)[0] );
        }
        else if( iq.nFields >= 2 )
        {
          // SIGERROR may be in either of the first two columns.
          for(int tt = 0; tt < 2; tt++)
            if( iq.GetField(tt).Name == "SIGERROR" &&
                    iq.nRecords > 0 )
            {
              sig_error = System.Convert.ToInt32( iq.GetRecord(0)[tt] );
              // The signature is read from the other column.
              eafdss_sig = iq.GetRecord(0)[1 - tt];
              break;
            }
        }
      }
      // Otherwise SignedDoc keeps the text as given.
      if( todo == OrderHowTo.GetSignature && sig_error == 0 )
      {
        eafdss_src = GetStringConverted(eafdss_src, eafdss_sig);
      }
      base.realex_leaving();
    }

    /// <summary>
    /// Fills each "$$EAFDSS...$$" tag in orig_str with the next slice of data_str of the same
    /// length, padding data_str with spaces when it runs short.
    /// </summary>
    private string GetStringConverted(string orig_str, string data_str)
    {
      // Output general format
      // .$$EAFDSS.........$$.

      int beg_pos = 0;
      int cur_pos, sz;
      int conv_pos = 0;
      string tag, rep;
      string orig_s = orig_str;

      while(true)
      {
        cur_pos = orig_s.IndexOf("$$EAFDSS", beg_pos);
        beg_pos = cur_pos;
        // Nine characters from the tag start are needed before the closing "$$" is searched for.
        if( cur_pos < 0 || orig_s.Length < beg_pos + 9 ) break;

        if( (cur_pos = orig_s.IndexOf("$$", beg_pos + 8)) < 0 ) break;

        // For example, a tag starting at 2 whose closing "$$" is at 12 gives sz = 12; tag and
        // slice are both 12 characters long.
        sz = cur_pos - beg_pos + 2;
        tag = orig_s.Substring(beg_pos, sz);
        if( data_str.Length <= conv_pos + sz )
          data_str = data_str.PadRight( conv_pos + sz, ' ' );
        rep = data_str.Substring(conv_pos, sz);
        if( rep.Length < sz )
          rep = rep.PadRight( sz, ' ' );
        // Because rep has the tag's length, the string length never changes and cur_pos stays
        // valid. Replace swaps every identical tag, and all of them get the same slice.
        orig_s = orig_s.Replace(tag, rep);

        beg_pos = cur_pos + 2;
        // Successive tags take consecutive slices of data_str.
        conv_pos += sz;

      }
      return orig_s;
    }

    public string    Signature
    {
      get { return eafdss_sig; }
    }
    public int    SignError
    {
      get { return sig_error; }
    }
    public string SignedDoc
    {
      get { return eafdss_src; }
    }

    public bool   Done
    {
      get { return done_flag; }
    }

    public override byte[] prepare_query()
    {
      int       i, j;
      ArrayList bb = new ArrayList();
      Encoding  Utf8 = Encoding.UTF8;

      bb.AddRange( Utf8.GetBytes( String.Format("RESELID={0}",      reselid) ) );
      bb.AddRange( Utf8.GetBytes( String.Format("&WAREHOUSEID={0}", whouseid) ) );
      // The enum member name is sent, not its number.
      bb.AddRange( Utf8.GetBytes( String.Format("&TODO={0}",        todo.ToString()) ) );

      switch(ToDo)
      {
        case OrderHowTo.TestOnly:
          if( paramList.Count == 0 ) j = 0;
          else
            j = ((ArrayList)paramList[0]).Count;
          // For example, two items make six parameters and give ITEM0[] three times, then ITEM1[]
          // three times.
          for(i = 0; i < j; i+= 3)
          {
            byte[]    pref = Utf8.GetBytes( String.Format("&ITEM{0}[]=", i / 3) );
            for(int m = 0; m < 3; m++)
            {
              bb.AddRange( pref );
              bb.AddRange( URL_Encode( Utf8.GetBytes( (string)((ArrayList)paramList[0])[i + m] ) ) );
            }
          }
          break;

        case OrderHowTo.GetSignature:
          if( prid > 0 )
            bb.AddRange( Utf8.GetBytes(String.Format("&PRID={0}", prid) ) );

          bb.AddRange( Utf8.GetBytes("&EAFDSS_SRC=") );
          // With an all-space data string, every tag is blanked with spaces of its own length
          // before sending.
          bb.AddRange( URL_Encode( Utf8.GetBytes(
            GetStringConverted(eafdss_src, new string(' ', 80))
            ) ) );
          break;

        case OrderHowTo.Available:
        case OrderHowTo.Backorder:
        case OrderHowTo.AllOrNothing:
        case OrderHowTo.Invoicing:
        case OrderHowTo.Receipt:
        case OrderHowTo.Transactions:
          int       row, rowCount, colCount, k;
          // dataset1 must have been set through AddDataSet for these modes.
          j = dataset1.Tables.Count;
          for(i = 0; i < j; i++)
          {
            DataTable dt1 = dataset1.Tables[i];
            bb.AddRange( Utf8.GetBytes( String.Format("&TABLE[{0}]=", i) ) );
            bb.AddRange( URL_Encode( Utf8.GetBytes( dt1.TableName ) ) );
            foreach(DataColumn dc in dt1.Columns)
            {
              bb.AddRange( Utf8.GetBytes( String.Format("&F{0}[]=", i) ) );
              bb.AddRange( URL_Encode( Utf8.GetBytes( dc.ColumnName ) ) );
            }
            rowCount = dt1.Rows.Count;
            for(row = 0; row < rowCount; row++)
            {
              object[]  ar1 = dt1.Rows[row].ItemArray;
              string    str;
              colCount = ar1.Length;
              for(k = 0; k < colCount; k++)
              {
                // A DBNull cell is sent as an empty value.
                if( ar1[k] == System.DBNull.Value )
                  str = "";
                else if( ar1[k] is byte[] )
                {
                  byte[]    ba = ar1[k] as byte[];
                  str = string.Empty;
                  foreach(byte b in ba)
                    str += b.ToString("X2");
                }
                else if( ar1[k] is System.DateTime )
                {
                  System.DateTime   dt = (System.DateTime)ar1[k];
                  // The "u" format gives "yyyy-MM-dd HH:mm:ssZ" without converting to UTC.
                  str = dt.ToString("u");
                }
                else
                {
                  str = ar1[k].ToString();
                  string          fnm = ar1[k].GetType().FullName;
                  // Culture formatting may give a comma, so "1,5" becomes "1.5".
                  if( fnm == "System.Decimal" ||
                      fnm == "System.Double" )
                    str = str.Replace(',', '.');
                }
                // Each cell is keyed by table and row, and its order matches the F{i}[] column
                // names.
                bb.AddRange( Utf8.GetBytes( String.Format("&T{0}R{1}[]=", i, row) ) );
                bb.AddRange( URL_Encode( Utf8.GetBytes( str ) ) );
              }
            }
          }
          break;
      }


      byte[]    obb = new byte[bb.Count];
      bb.CopyTo( obb );
      return( obb );
    }

	}
}
