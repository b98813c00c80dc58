/*
 * Holds the program's settings: page URLs, camera address and frame rate, the notification port,
 * credentials for the submit page and the serial port list. Save and Load pass each value through
 * the ParamsBase helpers under a fixed key name. The serial port array is also kept as an XML
 * string, m_CommAsXml. Save writes that string and Clone copies it, not the array. Clone rebuilds
 * the array from that string, so a copy shares no CommParams objects with its source.
 */
using com.bratanix;
using System.ComponentModel;

namespace com.bratanix {
    internal class Params : ParamsBase
    {
        int m_PostUser;

        private const string HOMEPAGE="http://localhost/ishop/restau.htm";
        private const string CALLPAGE="http://localhost/ishop/restau_tel.php?TEL={PHONE}";
        private const string SCANPAGE="http://localhost/ishop/restau_scan.php";
        private const string CAMERAIP="localhost";
        private const byte FPS=25;
        private const int DEFAULT_PORT=11001;

        /// <summary>
        /// Stays null until Comm is assigned or Load deserializes stored XML.
        /// </summary>
        CommParams[] m_Comm;
        string m_HomePage=HOMEPAGE;
        string m_CallPage=CALLPAGE;        
        string m_ScanPage=SCANPAGE;
        string m_CameraIP=CAMERAIP;
        int m_Port=DEFAULT_PORT;
        string m_PostPassword=string.Empty;
        byte m_Fps=FPS;
        /// <summary>
        /// Only the Comm setter and LoadCommParams update this text. Changing an element of the
        /// array returned by Comm does not update it, so that change is not saved unless the array
        /// is assigned again.
        /// </summary>
        string m_CommAsXml=string.Empty;

        public Params(string key):base(key){}

        [DefaultValue(HOMEPAGE)]
        [DisplayName("Αρχική σελίδα")]
        [Description("URL το οποίο φορτώνεται στο ξεκίνημα")]
        public string HomePage
        {
            get { return m_HomePage; }
            set { m_HomePage=value; }
        }

        [DisplayName("Σελίδα σκαναρίσματος")]
        [DefaultValue(SCANPAGE)]
        [Description("URL στο οποίο υποβάλλονται τα σκαναρίσματα barcode")]
        public string ScanPage
        {
            get { return m_ScanPage; }
            set { m_ScanPage=value; }
        }

        [DisplayName("Σελίδα τηλεφωνήματος")]
        [DefaultValue(CALLPAGE)]
        [Description("Σελίδα που φορτώνεται με νέο τηλεφώνημα")]
        public string CallPage
        {
            get { return m_CallPage; }
            set { m_CallPage=value;}
        }

        [DefaultValue(CAMERAIP)]
        [DisplayName("Διεύθυνση κάμερας")]
        [Description("Διεύθυνση IP της κάμερας")]
        public string CameraIP
        {
            get { return m_CameraIP; }
            set { m_CameraIP=value;}
        }

        [DefaultValue(FPS)]
        [DisplayName("Fps")]
        [Description("Frames ανά δευτερόλεπτο")]
        public byte Fps
        {
            get { return m_Fps; }
            set { m_Fps=value;}
        }

        [DefaultValue(null)]
        [DisplayName("Σειριακές θύρες")]
        [Description("Ρυθμίσεις σειριακών θυρών των barcode scanners")]
        public CommParams[] Comm
        {
            get { return m_Comm; }
            // m_Comm is assigned before serializing. If serialization throws, the exception is
            // swallowed and m_CommAsXml keeps its earlier text.
            set {
                m_Comm=value;
                System.Xml.Serialization.XmlSerializer s=null;
                System.IO.StringWriter t=null;
                try
                {
                    s=new System.Xml.Serialization.XmlSerializer(typeof(CommParams[]));
                    t=new System.IO.StringWriter();
                    s.Serialize(t,m_Comm);
                    m_CommAsXml=t.ToString();
                } catch {
                } finally {
                    if(t!=null)
                        t.Close();
                }
            }
        }

        [DisplayName("Κωδικός πρόσβασης")]
        [Description("Κωδικός πρόσβασης στη σελίδα υποβολής")]
        [PasswordPropertyText(true)]
        public string PostPassword
        {
            get { return m_PostPassword; }
            set { m_PostPassword=value; }
        }

        [DisplayName("Kωδικός χρήστη")]
        [DefaultValue(0)]
        [Description("Κωδικός χρήστη για πρόσβαση στη σελίδα υποβολής")]
        public int PostUser
        {
            get { return m_PostUser; }
            set { m_PostUser=value; }
        }

        [DefaultValue(DEFAULT_PORT)]
        [DisplayName("Θύρα ειδοποίησης")]
        [Description("Το πρόγραμμα δέχεται ειδοποιήσεις στη θύρα αυτή.")]
        public int Port
        {
            get { return m_Port; }
            // An out-of-range port falls back to the default. For example, 0 or 70000 both become
            // 11001.
            set { if(value<=0||value>65535) value=DEFAULT_PORT;
                    m_Port=value;
            }
        }

        /// <summary>
        /// Comm is saved through its cached XML text, so it is written exactly as last serialized
        /// or loaded.
        /// </summary>
        public override void Save ()
        {
            SaveValue("HomePage",HomePage);
            SaveValue("CallPage",CallPage);
            SaveValue("ScanPage",ScanPage);
            SaveValue("PostUser",PostUser);
            SaveValue("PostPassword",PostPassword);
            SaveValue("CameraIP",CameraIP);
            SaveValue("Fps",Fps);
            SaveValue("Port",Port);
            SaveValue("Comm",m_CommAsXml);
        }

        /// <summary>
        /// Each value is read back under the same key Save used, with the current value passed
        /// along with the key.
        /// </summary>
        public override void Load ()
        {
            HomePage=LoadString("HomePage",HomePage);
            CallPage=LoadString("CallPage",CallPage);
            ScanPage=LoadString("ScanPage",ScanPage);
            PostUser=LoadInt("PostUser",PostUser);
            PostPassword=LoadString("PostPassword",PostPassword);
            CameraIP=LoadString("CameraIP",CameraIP);
            byte b;
            // The stored number is re-parsed as a byte, so a stored 300 or -1 fails the parse and
            // Fps keeps its current value.
            if(byte.TryParse(LoadInt("Fps",Fps).ToString(),out b))
                Fps=b;
            // Assigning through the Port setter sends a stored value outside 1 to 65535 back to
            // 11001.
            Port=LoadInt("Port",Port);
            // Without stored XML an empty string is deserialized. That throws inside
            // LoadCommParams and is swallowed, so m_Comm keeps its current value.
            LoadCommParams(this,LoadString("Comm",string.Empty));
        }

        /// <summary>
        /// Writes straight into the fields of p, skipping the Comm setter, and keeps the given XML
        /// as p's cached text. If deserialization fails, p is left unchanged.
        /// </summary>
        void LoadCommParams(Params p,string xml)
        {
            System.Xml.Serialization.XmlSerializer s=null;
            System.IO.StringReader t=null;
            try
            {
                s=new System.Xml.Serialization.XmlSerializer(typeof(CommParams[]));
                t=new System.IO.StringReader(xml);
                p.m_Comm=(CommParams[])s.Deserialize(t);
                p.m_CommAsXml=xml;
            } catch {
            } finally {
                if(t!=null) t.Close();
            }
        }
        /// <summary>
        /// Strings are copied into new string objects. Comm is rebuilt by deserializing this
        /// instance's cached XML into the clone. PostUser is copied only when non-zero, since a new
        /// instance already starts at 0.
        /// </summary>
        public override object Clone ()
        {
            Params p=new Params(this.RegistryString);
            if(HomePage!=null)
                p.HomePage=new string(HomePage.ToCharArray());
            if(CallPage!=null)
                p.CallPage=new string(CallPage.ToCharArray());
            if(ScanPage!=null)
                p.ScanPage=new string(ScanPage.ToCharArray());
            if(CameraIP!=null)
                p.CameraIP=new string(CameraIP.ToCharArray());
            if(Comm!=null)
                LoadCommParams(p,m_CommAsXml);
            if(m_PostUser!=0)
                p.m_PostUser=m_PostUser;
            if(m_PostPassword!=null)
                p.m_PostPassword=new string(m_PostPassword.ToCharArray());
            p.Fps=Fps;
            p.Port=Port;
            return p;
        }
    }
}
