/*
 * A main window shows a browser pane, a side panel with a camera picture and camera buttons, and a
 * status bar with the current address. Settings are loaded at construction. Load then opens the
 * home page, starts the camera reader, which calls ShowFrame through the form, opens each
 * configured serial port and starts a TCP listener for call notifications. Buttons and picture
 * clicks only set fields on the camera reader. Closing sets the reader's Terminated flag, closes
 * the ports and stops the listener, which ends the accept chain.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using com.bratanix.IncaControls;

namespace com.bratanix {
    /// <summary>
    /// The front desk: the shop's pages in a browser, the camera with its moves, the barcode
    /// scanners and the phone-call pages.
    /// </summary>
    public class Form1:Form
    {
        /// <summary>
        /// ShowFrame decodes the whole of this stream as one image, so it must hold exactly one
        /// complete frame whenever ShowFrame runs.
        /// </summary>
        public MemoryStream ms2=new MemoryStream();
        public string lanIP;
        private Params prm;
        private WebBrowser web;
        private iPictBoxEx pict;
        private ToolStripStatusLabel address;
        private cTHREADING cam;
        /// <summary>
        /// Holds only the ports that opened, so those are the ones closed when the form closes.
        /// </summary>
        private List<SerialPort> ports=new List<SerialPort>();
        private TcpListener calls;

        public Form1(bool topmost)
        {
            TopMost=topmost;
            Text="Υποδοχή";
            ClientSize=new Size(1000,600);
            prm=new Params("ComBratanix");
            prm.Load();

            web=new WebBrowser();
            web.Dock=DockStyle.Fill;
            Panel side=new Panel();
            side.Dock=DockStyle.Right;
            side.Width=340;
            pict=new iPictBoxEx();
            pict.SetBounds(10,10,320,240);
            pict.MouseClick+=new MouseEventHandler(pict_MouseClick);
            side.Controls.Add(pict);
            int i=0;
            foreach(KeyValuePair<string,ToDo> b in new Dictionary<string,ToDo>{{"▲",ToDo.MoveUp},{"▼",ToDo.MoveDown},{"◄",ToDo.MoveLeft},
                {"►",ToDo.MoveRight},{"+",ToDo.ZoomIn},{"-",ToDo.ZoomOut},{"⌂",ToDo.GoHone}})
                AddButton(side,b.Key,10+(i++)*46,260).Tag=b.Value;
            // This button has no Tag, which is how Button_Click sends it to the settings dialog;
            // the width replaces the 40 set by AddButton.
            AddButton(side,"Παράμετροι",10,300).Width=130;
            StatusStrip status=new StatusStrip();
            address=new ToolStripStatusLabel();
            status.Items.Add(address);
            // The browser is added first so it docks last and fills the space the side panel and
            // the status strip leave.
            Controls.Add(web);
            Controls.Add(side);
            Controls.Add(status);
            Load+=new EventHandler(Form1_Load);
            FormClosing+=new FormClosingEventHandler(Form1_FormClosing);
        }

        private Button AddButton(Control c,string text,int x,int y)
        {
            Button b=new Button();
            b.Text=text;
            b.SetBounds(x,y,40,30);
            b.Click+=new EventHandler(Button_Click);
            c.Controls.Add(b);
            return b;
        }

        private void Form1_Load(object sender,EventArgs e)
        {
            Go(prm.HomePage);

            lanIP=prm.CameraIP;
            cam=new cTHREADING(new MethodInvoker(ShowFrame),this);
            // With an Fps of 5 the URL ends in "/image?speed=5".
            cam.Url=string.Format("http://{0}/image?speed={1}",lanIP,prm.Fps);
            cam.Execute();

            // When Comm is null, no serial port is opened.
            if(prm.Comm!=null)
                foreach(CommParams c in prm.Comm)
                {
                    SerialPort sp=new SerialPort(c.Name,c.BaudRate,c.Parity,c.DataBits,c.StopBits);
                    sp.DataReceived+=new SerialDataReceivedEventHandler(Scanner_DataReceived);
                    try {
                        sp.Open();
                        ports.Add(sp);
                    } catch(Exception ex) {
                        address.Text=string.Format("{0}: {1}",c.Name,ex.Message);
                    }
                }

            calls=new TcpListener(IPAddress.Any,prm.Port);
            calls.Start();
            // Only one accept is pending at a time, and Call_Accepted starts the next one.
            calls.BeginAcceptTcpClient(new AsyncCallback(Call_Accepted),null);
        }

        private void Go(string url)
        {
            address.Text=url;
            web.Navigate(url);
        }

        private void ShowFrame()
        {
            Image old=pict.Image;
            // The bytes are copied into a stream of their own for the new image. The old image is
            // disposed only after it has been replaced, so the picture box never shows a disposed
            // image.
            pict.Image=Image.FromStream(new MemoryStream(ms2.ToArray()));
            if(old!=null)
                old.Dispose();
        }

        private void Button_Click(object sender,EventArgs e)
        {
            Button b=(Button)sender;
            // Camera buttons only set the next action on the camera reader. The other button edits
            // a clone of the settings, and prm changes only if that dialog ends with OK.
            if(b.Tag is ToDo)
                cam.todo=(ToDo)b.Tag;
            else
            {
                ParamsBase p=prm;
                ParamForm.Show(ref p);
                prm=(Params)p;
            }
        }

        private void pict_MouseClick(object sender,MouseEventArgs e)
        {
            // The click point, in picture-box coordinates, is stored before the AreaZoom action
            // that uses it.
            cam.azoom=e.Location;
            cam.todo=ToDo.AreaZoom;
        }

        /// <summary>
        /// Each scanned code is submitted to the scan page with the user and password.
        /// </summary>
        private void Scanner_DataReceived(object sender,SerialDataReceivedEventArgs e)
        {
            // Surrounding whitespace and line ends are trimmed, so a reading of " 123\r\n" is
            // posted as CODE=123 and an empty reading posts nothing. The result of the POST is not
            // used.
            string code=((SerialPort)sender).ReadExisting().Trim();
            if(code.Length>0)
                new MyWeb(prm.ScanPage).getResponse(string.Format("USER={0}&PASSWD={1}&CODE={2}",prm.PostUser,
                    HttpUtility.UrlEncode(prm.PostPassword),HttpUtility.UrlEncode(code)));
        }

        /// <summary>
        /// A call notification is the caller's number as text; the call page is loaded for it.
        /// </summary>
        private void Call_Accepted(IAsyncResult ar)
        {
            TcpClient c;
            try {
                // After calls.Stop the pending accept completes, and EndAcceptTcpClient throws
                // ObjectDisposedException, which ends the callback chain here.
                c=calls.EndAcceptTcpClient(ar);
            } catch(ObjectDisposedException) {
                return;
            }
            // The next accept starts before this client is read, so a slow sender does not hold up
            // later calls.
            calls.BeginAcceptTcpClient(new AsyncCallback(Call_Accepted),null);
            using(c)
            using(StreamReader r=new StreamReader(c.GetStream(),Encoding.ASCII))
            {
                string phone=r.ReadLine();
                if(!string.IsNullOrEmpty(phone))
                    BeginInvoke(new Action<string>(Go),prm.CallPage.Replace("{PHONE}",phone.Trim()));
            }
        }

        private void Form1_FormClosing(object sender,FormClosingEventArgs e)
        {
            // Sets the camera reader's Terminated flag before the ports and the listener are
            // released.
            cam.Terminated=true;
            foreach(SerialPort sp in ports)
                sp.Close();
            calls.Stop();
        }
    }
}
