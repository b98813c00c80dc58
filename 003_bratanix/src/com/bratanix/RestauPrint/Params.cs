/*
 * Keeps the program's communication and printing settings and presents them as properties that a
 * property grid can edit. The Category, DisplayName, Description and Editor attributes group and
 * label each property there. Load reads each setting through the base class helpers, passing the
 * current value as the fallback, so defaults survive a missing entry. Save writes the same names
 * back, and printer positions are stored as one string of three-line groups. Clone makes an
 * independent copy, including new PrinterPosition objects.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.IO;
using System.Text;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Windows.Forms.Design;

namespace com.bratanix.RestauPrint
{
	[CLSCompliant(true)]
	public class Params : ParamsBase
	{
		/// <summary>
		/// Field initialisers below use these defaults, and matching DefaultValue attributes let
		/// the grid tell an unchanged value from an edited one.
		/// </summary>
		private const string POST_URL = "http://localhost/ishop/ishop_xml.php";
		private const string EAFDSS_URL = "localhost";
		private const int DEFAULT_POLL = 0;
		private const int DEFAULT_PORT = 11000;

		private const string CTG_COMMUNICATION = "Επικοινωνία";
		private const string CTG_MISC = "Διάφορα";

		private const string TAM_FOLDER = @"C:\TEMP";

		private int m_Port = DEFAULT_PORT;
		private int m_PostUser;
		private int m_PollingPeriod;
		private string m_PostURL = POST_URL;
		private string m_PostPassword;
		private string m_EafdssURL = EAFDSS_URL;
		private string m_TamFolder = TAM_FOLDER;
		private ArrayList m_PrinterPositions = new ArrayList();

		/// <summary>
		/// Neither Save nor Load touches this; only Clone carries it over.
		/// </summary>
		internal int AgentID;

		public Params(string key)
			: base(key)
		{
		}

		~Params()
		{
			m_PrinterPositions.Clear();
		}

		/// <summary>
		/// Splits the stored multiline string into groups of three lines: position number, name,
		/// printer. For example, "1\r\nBar\r\nP1\r\n" gives one PrinterPosition(1, "Bar", "P1"). A
		/// trailing group with fewer than three lines is dropped. When the value is missing or is
		/// not a string, def is returned unchanged.
		/// </summary>
		private ArrayList LoadPrinterPositions(string val_name, ArrayList def)
		{
			object o = null;

			if (rk != null)
			{
				o = rk.GetValue(val_name, null);
			}

			if (o != null && o is string)
			{
				string line;
				string name = null;
				ArrayList posnames = new ArrayList();
				StringReader rd = new StringReader(o as string);
				int mod = 0;
				int pos_no = 0;

				do
				{
					line = rd.ReadLine();

					if (line != null)
					{
						if (mod % 3 == 0)
						{
							// A number that fails to parse leaves pos_no at 0 for that group.
							int.TryParse(line, out pos_no);
						}
						else if (mod % 3 == 1)
						{
							name = line;
						}
						else
						{
							posnames.Add(new PrinterPosition(pos_no, name, line));
						}

						mod++;
					}
				} while (line != null);

				rd.Close();

				return posnames;
			}

			return def;
		}

		private void SavePrinterPositions(string val_name, ArrayList o)
		{
			if (o == null || o.Count == 0)
			{
				// An empty list removes the value instead of writing an empty string, so the next
				// Load falls back to the current list.
				rkw.DeleteValue(val_name, false);
			}
			else
			{
				StringBuilder sb = new StringBuilder();

				foreach (PrinterPosition pn in o)
				{
					// This mirrors the three-line reading in LoadPrinterPositions, so a name or
					// printer containing a line break would shift every later group.
					sb.AppendFormat("{0}\r\n{1}\r\n{2}\r\n", pn.Pos, pn.Name, pn.Printer);
				}

				rkw.SetValue(val_name, sb.ToString());
			}
		}

		public override void Save()
		{
			SaveValue("PostURL", PostURL);
			SaveValue("PostUser", PostUser);
			SaveValue("PostPassword", PostPassword);
			SaveValue("EafdssURL", EafdssURL);
			SaveValue("PollingPeriod", PollingPeriod);
			SaveValue("Port", Port);
			SaveValue("TamFolder", TamFolder);
			SavePrinterPositions("PrinterPositions", PrinterPositions);
		}

		public override void Load()
		{
			// Each assignment goes through its setter, so an out-of-range stored Port or a
			// negative PollingPeriod is corrected on load.
			PostURL = LoadString("PostURL", PostURL);
			PostUser = LoadInt("PostUser", PostUser);
			PostPassword = LoadString("PostPassword", PostPassword);
			EafdssURL = LoadString("EafdssURL", EafdssURL);
			PollingPeriod = LoadInt("PollingPeriod", PollingPeriod);
			Port = LoadInt("Port", Port);
			TamFolder = LoadString("TamFolder", TamFolder);
			PrinterPositions = LoadPrinterPositions("PrinterPositions", PrinterPositions);
		}

		[Category(CTG_COMMUNICATION)]
		[DefaultValue(TAM_FOLDER)]
		[DisplayName("Διαδρομή αρχείων ταμειακής")]
		[Description("Ο φάκελος στον οποίο αποθηκεύονται αρχεία για την επικοινωνία με την ταμειακή μηχανή")]
		[Editor(typeof(FolderNameEditor), typeof(UITypeEditor))]
		public string TamFolder
		{
			get { return m_TamFolder; }
			set { m_TamFolder = value; }
		}

		[Category(CTG_COMMUNICATION)]
		[DefaultValue(EAFDSS_URL)]
		[DisplayName("Η/Υ ΕΑΦΔΣΣ")]
		[Description("Η/Υ επικοινωνίας για λήψη ψηφιακής υπογραφής")]
		public string EafdssURL
		{
			get { return m_EafdssURL; }
			set { m_EafdssURL = value; }
		}

		[Category(CTG_COMMUNICATION)]
		[DefaultValue(POST_URL)]
		[DisplayName("Σελίδα υποβολής ερωτημάτων")]
		[Description("URL στο οποίο γίνεται υποβολή των ερωτημάτων")]
		public string PostURL
		{
			get { return m_PostURL; }
			set { m_PostURL = value; }
		}

		[Category(CTG_COMMUNICATION)]
		[DisplayName("Κωδικός πρόσβασης")]
		[Description("Κωδικός πρόσβασης στη σελίδα υποβολής")]
		[PasswordPropertyText(true)]
		public string PostPassword
		{
			get { return m_PostPassword; }
			set { m_PostPassword = value; }
		}
		
		[Category(CTG_COMMUNICATION)]
		[DisplayName("Kωδικός χρήστη")]
		[Description("Κωδικός χρήστη για πρόσβαση στη σελίδα υποβολής")]
		public int PostUser
		{
			get { return m_PostUser; }
			set { m_PostUser = value; }
		}

		[Category(CTG_MISC)]
		[DefaultValue(DEFAULT_POLL)]
		[DisplayName("Περίοδος ελέγχου")]
		[Description("Δευτερόλεπτα μεταξύ περιοδικών ελέγχων")]
		public int PollingPeriod
		{
			get { return m_PollingPeriod; }
			set
			{
				// A negative period is stored as 0, the same value as DEFAULT_POLL.
				if (value < 0)
				{
					value = 0;
				}

				m_PollingPeriod = value;
			}
		}

		[Category(CTG_MISC)]
		[DefaultValue(DEFAULT_PORT)]
		[DisplayName("Θύρα ειδοποίησης")]
		[Description("Αν δεν γίνεται περιοδικός έλεγχος, το πρόγραμμα δέχεται ειδοποιήσεις στη θύρα αυτή.")]
		public int Port
		{
			get { return m_Port; }
			set
			{
				// Any port outside 1..65535 falls back to DEFAULT_PORT; for example, 0 or 70000
				// both become 11000.
				if (value <= 0 || value > 65535)
				{
					value = DEFAULT_PORT;
				}				
				
				m_Port = value;
			}
		}

		[Category(CTG_MISC)]
		[DisplayName("Θέσεις εκτύπωσης")]
		[Description("Καθορισμός εκτυπωτή ανά θέση εκτύπωσης")]
		[Editor(typeof(PrinterPositionEditor), typeof(UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ArrayList PrinterPositions
		{
			get { return m_PrinterPositions; }
			set { m_PrinterPositions = value; }
		}

		public override object Clone()
		{
			// The copy starts with the same key string and the field defaults, then each guarded
			// value below overwrites them.
			Params p = new Params(RegistryString);

			p.AgentID = AgentID;

			if (PostURL != null)
			{
				p.PostURL = new string(PostURL.ToCharArray());
			}

			if (PostUser != 0)
			{
				p.PostUser = PostUser;
			}

			if (PostPassword != null)
			{
				p.PostPassword = new string(PostPassword.ToCharArray());
			}

			if (EafdssURL != null)
			{
				p.EafdssURL = new string(EafdssURL.ToCharArray());
			}

			if (TamFolder != null)
			{
				p.TamFolder = new string(TamFolder.ToCharArray());
			}

			if (PollingPeriod >= 0)
			{
				p.PollingPeriod = PollingPeriod;
			}
			
			if (Port >= 0 && Port <= 65535)
			{
				p.Port = Port;
			}

			if (PrinterPositions != null)
			{
				// Fresh PrinterPosition objects keep later edits in the copy's list from reaching
				// this instance.
				p.PrinterPositions = new ArrayList();

				foreach (PrinterPosition pn in PrinterPositions)
				{
					p.PrinterPositions.Add(new PrinterPosition(pn.Pos, pn.Name, pn.Printer));
				}
			}

			return p;
		}
	}
}
