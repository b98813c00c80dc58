// STAND-IN: the shop server (the PHP pages on the shop's web server and its MySQL database) is
// not part of this product. This small program answers the same requests that the suite sends,
// running the queries on MariaDB. The signing device (ΕΑΦΔΣΣ) behind GetSignature is a device
// and is not rebuilt: a plain stand-in signature is made from a hash of the text, the date and a
// counter.
//
// mono ShopServer.exe [port] [connection string]
//   port defaults to 80; the connection string to SHOP_DB or
//   "Server=localhost;User ID=shop;Password=shop;Database=shop".
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using MySqlConnector;

namespace ShopServer
{
	public static class Program
	{
		static string connection;
		static int signatures;

		/// <summary>
		/// Where each scan posted to restau_scan.php is recorded, one line each.
		/// </summary>
		public static readonly string ScanLog = Path.Combine(Path.GetTempPath(), "shop-scans.txt");

		public static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 80;
			connection = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("SHOP_DB") ?? "Server=localhost;User ID=shop;Password=shop;Database=shop";
			HttpListener l = new HttpListener();
			l.Prefixes.Add(string.Format("http://*:{0}/", port));
			l.Start();
			Console.WriteLine("Shop server stand-in on port {0}", port);
			while (true)
			{
				HttpListenerContext c = l.GetContext();
				ThreadPool.QueueUserWorkItem(Serve, c);
			}
		}

		static void Serve(object o)
		{
			HttpListenerContext c = (HttpListenerContext)o;
			string answer;
			try
			{
				string body;
				using (StreamReader r = new StreamReader(c.Request.InputStream, Encoding.UTF8))
					body = r.ReadToEnd();
				NameValueCollection form = HttpUtility.ParseQueryString(body, Encoding.UTF8);
				switch (c.Request.Url.AbsolutePath)
				{
					case "/ishop/ishop_xml.php":
					case "/pda/cedata.php":
						answer = Queries(form);
						break;
					case "/pda/cedata1.php":
						answer = form["TODO"] == "GetSignature" ? Signature(form["EAFDSS_SRC"] ?? string.Empty)
							: "<root><query><ret>0</ret><errordes>" + SecurityElement.Escape("Not supported: " + form["TODO"]) + "</errordes></query></root>";
						break;
					case "/ishop/restau_scan.php":
						File.AppendAllText(ScanLog, body + "\n");
						answer = "OK";
						break;
					default:
						c.Response.StatusCode = 404;
						answer = "Not found";
						break;
				}
			}
			catch (Exception e)
			{
				c.Response.StatusCode = 500;
				answer = e.Message;
			}
			byte[] b = Encoding.UTF8.GetBytes(answer);
			c.Response.ContentType = "text/xml; charset=utf-8";
			c.Response.ContentLength64 = b.Length;
			c.Response.OutputStream.Write(b, 0, b.Length);
			c.Response.Close();
		}

		/// <summary>
		/// Runs QUERY0, QUERY1, … each with its DATA&lt;i&gt;_&lt;j&gt; values as parameters.
		/// </summary>
		static string Queries(NameValueCollection form)
		{
			StringBuilder sb = new StringBuilder("<root>");
			using (MySqlConnection db = new MySqlConnection(connection))
			{
				db.Open();
				for (int i = 0; form["QUERY" + i] != null; i++)
				{
					sb.Append("<query>");
					try
					{
						using (MySqlCommand cmd = new MySqlCommand(form["QUERY" + i], db))
						{
							for (int j = 0; form[string.Format("DATA{0}_{1}", i, j)] != null; j++)
								cmd.Parameters.Add(new MySqlParameter { Value = form[string.Format("DATA{0}_{1}", i, j)] });
							using (MySqlDataReader rd = cmd.ExecuteReader())
								sb.Append(Answer(rd));
						}
					}
					catch (MySqlException e)
					{
						sb.Append("<ret>0</ret><errordes>").Append(SecurityElement.Escape(e.Message)).Append("</errordes>");
					}
					sb.Append("</query>");
				}
			}
			return sb.Append("</root>").ToString();
		}

		static string Answer(MySqlDataReader rd)
		{
			StringBuilder sb = new StringBuilder("<ret>1</ret>");
			if (rd.FieldCount == 0)
			{
				sb.Append(Fields(new string[] { "AFFECTED" }, new string[] { "int" }, new string[] { "I" }));
				return sb.Append("<records total=\"1\"><rec><fx0>").Append(rd.RecordsAffected).Append("</fx0></rec></records>").ToString();
			}
			int n = rd.FieldCount;
			string[] names = new string[n], types = new string[n], metas = new string[n];
			for (int i = 0; i < n; i++)
			{
				names[i] = rd.GetName(i);
				types[i] = rd.GetDataTypeName(i).ToLower();
				metas[i] = Meta(rd.GetFieldType(i), types[i]);
			}
			sb.Append(Fields(names, types, metas));
			StringBuilder recs = new StringBuilder();
			int count = 0;
			while (rd.Read())
			{
				count++;
				recs.Append("<rec>");
				for (int i = 0; i < n; i++)
					recs.AppendFormat("<fx{0}>{1}</fx{0}>", i, SecurityElement.Escape(Text(rd.GetValue(i), metas[i])));
				recs.Append("</rec>");
			}
			return sb.AppendFormat("<records total=\"{0}\">", count).Append(recs).Append("</records>").ToString();
		}

		static string Fields(string[] names, string[] types, string[] metas)
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("<fields total=\"{0}\">", names.Length);
			for (int i = 0; i < names.Length; i++)
				sb.AppendFormat("<fx{0}><name>{1}</name><type>{2}</type><max_length>-1</max_length><meta>{3}</meta></fx{0}>", i, SecurityElement.Escape(names[i]), types[i], metas[i]);
			return sb.Append("</fields>").ToString();
		}

		/// <summary>
		/// The letters that iQuery reads: C text, X long text, D date, T date-time (and a time,
		/// by its type), N decimal, I integer.
		/// </summary>
		static string Meta(Type t, string type)
		{
			if (type == "time")
				return "T";
			if (t == typeof(DateTime))
				return type == "date" ? "D" : "T";
			if (t == typeof(decimal) || t == typeof(double) || t == typeof(float))
				return "N";
			if (t == typeof(int) || t == typeof(long) || t == typeof(short) || t == typeof(sbyte) || t == typeof(byte) || t == typeof(uint) || t == typeof(ushort) || t == typeof(ulong) || t == typeof(bool))
				return "I";
			return type.Contains("text") ? "X" : "C";
		}

		static string Text(object v, string meta)
		{
			if (v == null || v is DBNull)
				return string.Empty;
			if (v is DateTime)
				return ((DateTime)v).ToString(meta == "D" ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
			if (v is TimeSpan)
				return ((TimeSpan)v).ToString(@"hh\:mm\:ss");
			if (v is bool)
				return (bool)v ? "1" : "0";
			return Convert.ToString(v, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// The stand-in of the signing device: SIGERROR 0 and a signature of a hash of the text,
		/// the date and time, and a counter.
		/// </summary>
		static string Signature(string src)
		{
			string hash;
			using (SHA1 sha = SHA1.Create())
				hash = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(src))).Replace("-", string.Empty);
			string sig = string.Format("{0} {1:ddMMyyHHmm} {2:D6} STANDIN1", hash, DateTime.Now, Interlocked.Increment(ref signatures));
			return "<root><query><ret>1</ret>" + Fields(new string[] { "SIGERROR", "SIGNATURE" }, new string[] { "int", "varchar" }, new string[] { "I", "C" })
				+ "<records total=\"1\"><rec><fx0>0</fx0><fx1>" + SecurityElement.Escape(sig) + "</fx1></rec></records></query></root>";
		}
	}
}
