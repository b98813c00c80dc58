using System;
using System.Data;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace com.bratanix
{
	/// <summary>
	/// A post to the shop server at a URL, with the user and password, run on the caller's thread
	/// (Synchronous) or on a thread of its own; Finished is raised when it is over.
	/// </summary>
	public class iRemotePost : iADO
	{
		private string user;
		private string password;
		private bool error;

		public object Tag;
		public bool Synchronous = true;
		/// <summary>
		/// Milliseconds to wait for the answer; 0 leaves iADO's own time limits.
		/// </summary>
		public int Timeout;
		public event EventHandler Finished;

		public iRemotePost(Control owner, string url, string user, string password)
			: base(null)
		{
			Uri u = new Uri(url);
			Protocol = u.Scheme;
			Server = u.Authority;
			url_path = u.PathAndQuery;
			this.user = user;
			this.password = password;
		}

		public bool Abort
		{
			get { return Interrupted; }
			set { if (value) Stop(); }
		}

		public bool Error
		{
			get { return error; }
		}

		public void Send()
		{
			if (Synchronous)
				Run();
			else
			{
				Thread t = new Thread(new ThreadStart(Run));
				t.IsBackground = true;
				t.Start();
			}
		}

		private void Run()
		{
			bool done = true;
			if (Timeout > 0)
			{
				Thread t = new Thread(new ThreadStart(delegate { ExecuteSync(); }));
				t.IsBackground = true;
				t.Start();
				if (!t.Join(Timeout))
				{
					Stop();
					done = false;
				}
			}
			else
				ExecuteSync();
			error = !done || !ret || nQueries == 0 || Query(0) == null || !Query(0).Ret;
			Received();
			if (Finished != null)
				Finished(this, EventArgs.Empty);
		}

		/// <summary>
		/// Reads the answer once it is in, before Finished is raised.
		/// </summary>
		protected virtual void Received()
		{
		}

		public override byte[] prepare_query()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(Encoding.UTF8.GetString(base.prepare_query()));
			sb.Append("&USER=").Append(Encoding.ASCII.GetString(URL_Encode(Encoding.UTF8.GetBytes(user ?? string.Empty))));
			sb.Append("&PASSWD=").Append(Encoding.ASCII.GetString(URL_Encode(Encoding.UTF8.GetBytes(password ?? string.Empty))));
			return Encoding.UTF8.GetBytes(sb.ToString());
		}
	}

	/// <summary>
	/// One SQL query with its values as parameters.
	/// </summary>
	public class iRemoteQuery : iRemotePost
	{
		private DataSet ds = new DataSet();
		private int affected = -1;

		public iRemoteQuery(Control owner, string url, string user, string password, string sql, params object[] values)
			: base(owner, url, user, password)
		{
			AddQuery(sql);
			foreach (object o in values)
				AddParam(o);
		}

		public iRemoteQuery(Control owner, string url, string user, string password, int timeout, string sql, params object[] values)
			: this(owner, url, user, password, sql, values)
		{
			Timeout = timeout * 1000;
		}

		public DataSet DataSet
		{
			get { return ds; }
		}

		/// <summary>
		/// The rows that a statement changed (the server's AFFECTED answer), -1 when unknown.
		/// </summary>
		public int AffectedRecords
		{
			get { return affected; }
		}

		protected override void Received()
		{
			if (Error)
				return;
			iQuery q = Query(0);
			NameColumns(q);
			ds = q.DataSet;
			if (q.nFields == 1 && q.GetField(0).Name == "AFFECTED" && q.nRecords == 1)
				int.TryParse(q.GetRecord(0)[0], out affected);
		}

		/// <summary>
		/// A marker column "_xx" names the table alias of the columns after it; a name met again
		/// becomes "xx.NAME", so that the DataSet, which refuses repeated names, can be made.
		/// </summary>
		public static void NameColumns(iQuery q)
		{
			System.Collections.Generic.List<string> seen = new System.Collections.Generic.List<string>();
			string alias = null;
			for (int i = 0; i < q.nFields; i++)
			{
				iFieldInfo f = q.GetField(i);
				string n = f.name.ToUpper();
				if (n.StartsWith("_"))
					alias = n.Substring(1);
				else if (seen.Contains(n) && alias != null)
					f.name = n = alias + "." + n;
				seen.Add(n);
			}
		}
	}
}
