using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace com.bratanix
{
	/// <summary>
	/// Lays an XML data file out with a layout ("flex" file, as FlexUtil saves it) into printer
	/// text in code page 1253.
	/// </summary>
	public class iFlex
	{
		private const int ACCUMULATORS = 30;

		/// <summary>
		/// The printer's escape codes: &lt;esccodes&gt;&lt;code name="BOLD"&gt;27 69&lt;/code&gt;&lt;/esccodes&gt;, each
		/// code a list of character numbers; a spec whose field is "##BOLD" prints it. A missing
		/// file means no codes.
		/// </summary>
		public string CodesFile;

		private flex fx;
		private XmlElement root;
		private Dictionary<string, string> codes;
		private decimal[] acc;
		private List<string> output;

		public bool ProcessFile(string layoutfile, string datafile, string outfile)
		{
			try
			{
				using (FileStream f = new FileStream(layoutfile, FileMode.Open, FileAccess.Read))
					fx = (flex)new XmlSerializer(typeof(flex)).Deserialize(f);
				XmlDocument xd = new XmlDocument();
				xd.XmlResolver = null;
				xd.Load(datafile);
				root = xd.DocumentElement;
				LoadCodes();
				acc = new decimal[ACCUMULATORS + 1];
				output = new List<string>();
				Layout();
				using (StreamWriter w = new StreamWriter(outfile, false, Encoding.GetEncoding(1253)))
					w.Write(string.Join("\r\n", output.ToArray()) + "\r\n");
				return true;
			}
			catch
			{
				return false;
			}
		}

		private void LoadCodes()
		{
			codes = new Dictionary<string, string>();
			if (string.IsNullOrEmpty(CodesFile) || !File.Exists(CodesFile))
				return;
			XmlDocument xd = new XmlDocument();
			xd.Load(CodesFile);
			foreach (XmlElement e in xd.GetElementsByTagName("code"))
			{
				StringBuilder sb = new StringBuilder();
				foreach (string n in e.InnerText.Split(new char[] { ' ', ',', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
					sb.Append((char)int.Parse(n, CultureInfo.InvariantCulture));
				codes[e.GetAttribute("name")] = sb.ToString();
			}
		}

		/// <summary>
		/// The case of a part: FlexInstructions/FI&lt;name&gt;/@case of the data, 0 when absent.
		/// </summary>
		private int CaseOf(XmlElement e, string attr)
		{
			int c;
			return e != null && int.TryParse(e.GetAttribute(attr), out c) ? c : 0;
		}

		private XmlElement Instruction(string name)
		{
			return root.SelectSingleNode("FlexInstructions/FI" + name) as XmlElement;
		}

		private void Layout()
		{
			int pagelines = fx.pagelines > 0 ? fx.pagelines : int.MaxValue;
			int max = fx.line != null ? fx.line.max : 0;
			int hcase = CaseOf(Instruction("Header"), "case");
			int fcase = CaseOf(Instruction("Footer"), "case");
			int rfcase = CaseOf(Instruction("ReportFooter"), "case");
			List<XmlElement> details = new List<XmlElement>();
			XmlElement fil = Instruction("Line");
			string key = fil == null ? string.Empty : fil.GetAttribute("keyField");
			if (key.Length > 0)
				foreach (XmlNode n in root.OwnerDocument.SelectNodes("/" + key))
					details.Add((XmlElement)n);
			int footer = Height(fx.footer, fcase);
			int i = 0;
			for (int page = 1; ; page++)
			{
				int start = output.Count;
				if (page == 1)
					Print(fx.reportheader, CaseOf(Instruction("ReportHeader"), "case"), root, false);
				Print(fx.header, hcase, root, false);
				// At least one detail line goes on each page, so that a page too short for its
				// parts still ends.
				int count;
				for (count = 0; i < details.Count && (max == 0 || count < max); count++, i++)
				{
					int lcase = CaseOf(details[i], "case");
					if (count > 0 && output.Count - start + Height(fx.line, lcase) + footer > pagelines)
						break;
					Print(fx.line, lcase, details[i], true);
				}
				bool last = i >= details.Count && (count == 0 || output.Count - start + Height(fx.reportfooter, rfcase) <= pagelines);
				if (last)
					Print(fx.reportfooter, rfcase, root, false);
				else
					Print(fx.footer, fcase, root, false);
				if (pagelines != int.MaxValue)
					while (output.Count - start < pagelines)
						output.Add(string.Empty);
				if (last)
					return;
			}
		}

		private static string FixedText(part p, int cse)
		{
			if (p != null && p.fixedlines != null)
				foreach (partFixedlines fl in p.fixedlines)
					if (fl.@case == cse && fl.Value != null)
						return fl.Value.Replace("\r\n", "\n");
			return null;
		}

		private static List<spec> Specs(part p, int cse)
		{
			List<spec> l = new List<spec>();
			if (p != null && p.spec != null)
				foreach (spec sp in p.spec)
					if (sp.@case == cse)
						l.Add(sp);
			return l;
		}

		/// <summary>
		/// The fixed text's line count or the highest spec row, whichever is larger.
		/// </summary>
		private static int Height(part p, int cse)
		{
			string t = FixedText(p, cse);
			int h = t == null ? 0 : t.Split('\n').Length;
			foreach (spec sp in Specs(p, cse))
				h = Math.Max(h, sp.row);
			return h;
		}

		private void Print(part p, int cse, XmlElement context, bool detail)
		{
			int h = Height(p, cse);
			if (h == 0)
				return;
			List<spec> specs = Specs(p, cse);
			if (detail)
				foreach (spec sp in specs)
					if (sp.num && sp.accIdx >= 1 && sp.accIdx <= ACCUMULATORS)
						acc[sp.accIdx] += Number(Value(sp, context));
			StringBuilder[] rows = new StringBuilder[h];
			string t = FixedText(p, cse);
			string[] fixd = t == null ? new string[0] : t.Split('\n');
			for (int r = 0; r < h; r++)
				rows[r] = new StringBuilder(r < fixd.Length ? fixd[r] : string.Empty);
			List<spec> escapes = new List<spec>();
			foreach (spec sp in specs)
			{
				if (sp.row < 1 || sp.col < 1)
					continue;
				if (IsCode(sp))
				{
					escapes.Add(sp);
					continue;
				}
				StringBuilder row = rows[sp.row - 1];
				string v = Format(sp, context);
				if (row.Length < sp.col - 1 + v.Length)
					row.Append(' ', sp.col - 1 + v.Length - row.Length);
				row.Remove(sp.col - 1, v.Length).Insert(sp.col - 1, v);
			}
			// Escape codes take no place on paper: they are inserted, from the rightmost, so that
			// the printed columns stay where the layout puts them.
			escapes.Sort((a, b) => b.col.CompareTo(a.col));
			foreach (spec sp in escapes)
			{
				StringBuilder row = rows[sp.row - 1];
				if (row.Length < sp.col - 1)
					row.Append(' ', sp.col - 1 - row.Length);
				row.Insert(sp.col - 1, codes[sp.field.Substring(2)]);
			}
			foreach (StringBuilder row in rows)
				output.Add(row.ToString().TrimEnd(' '));
		}

		private bool IsCode(spec sp)
		{
			return sp.field != null && sp.field.StartsWith("##") && codes.ContainsKey(sp.field.Substring(2));
		}

		private static int Accumulator(string field)
		{
			int n;
			if (field != null && field.StartsWith("##ACC") && int.TryParse(field.Substring(5), out n) && n >= 1 && n <= ACCUMULATORS)
				return n;
			return 0;
		}

		/// <summary>
		/// The raw text of a spec: the field text itself when lit, an accumulator for "##ACC&lt;n&gt;",
		/// else the idx-th element whose path ends with the field's path.
		/// </summary>
		private string Value(spec sp, XmlElement context)
		{
			if (sp.lit)
				return sp.field ?? string.Empty;
			int n = Accumulator(sp.field);
			if (n > 0)
				return acc[n].ToString(CultureInfo.InvariantCulture);
			if (string.IsNullOrEmpty(sp.field))
				return string.Empty;
			string[] path = sp.field.Trim('/').Split('/');
			int idx = Math.Max(1, (int)sp.idx);
			foreach (XmlNode x in context.GetElementsByTagName(path[path.Length - 1]))
			{
				XmlNode a = x;
				int k = path.Length - 1;
				while (k > 0 && (a = a.ParentNode) != null && a.Name == path[k - 1])
					k--;
				if (k == 0 && --idx == 0)
					return x.InnerText;
			}
			return string.Empty;
		}

		private static decimal Number(string s)
		{
			decimal d;
			return decimal.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out d) ? d : 0;
		}

		/// <summary>
		/// offset skips the value's first characters; a number gets dec decimals and is
		/// right-aligned (mask 2: blanks for zero); width then cuts or pads (0: its own length).
		/// </summary>
		private string Format(spec sp, XmlElement context)
		{
			string v = Value(sp, context);
			if (sp.offset > 0)
				v = sp.offset < v.Length ? v.Substring(sp.offset) : string.Empty;
			if (sp.num || Accumulator(sp.field) > 0)
			{
				decimal d = Number(v);
				v = d.ToString("F" + sp.dec, CultureInfo.InvariantCulture);
				if (sp.mask == 2 && d == 0)
					v = new string(' ', v.Length);
				if (sp.width > 0)
					v = v.PadLeft(sp.width);
			}
			if (sp.width > 0)
				v = v.PadRight(sp.width).Substring(0, sp.width);
			return v;
		}
	}
}
