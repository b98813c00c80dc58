namespace com.bratanix
{
    using Microsoft.Win32;
    using SpeechLib;
    using System;
    using System.ComponentModel;
    using System.Configuration.Install;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Runtime.InteropServices;
    using System.Security;
    using System.ServiceProcess;
    using System.Text;
    using System.Web;

    public class Service1 : ServiceBase
    {
        private AsyncCallback acb;
        private string basePath;
        private IContainer components = null;
        private int n = 0;
        private AsyncCallback rcb;
        private AsyncCallback scb;
        private Socket so1 = null;

        public Service1()
        {
            this.InitializeComponent();
            this.acb = new AsyncCallback(this.AcceptCallback);
            this.rcb = new AsyncCallback(this.ReadCallback);
            this.scb = new AsyncCallback(this.SendCallback);
            this.StartListening();
        }

        public void AcceptCallback(IAsyncResult ar)
        {
            Socket asyncState = (Socket) ar.AsyncState;
            Socket soClient;
            try
            {
                soClient = asyncState.EndAccept(ar);
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            asyncState.BeginAccept(this.acb, asyncState);
            StateObject state = new StateObject(System.Threading.Interlocked.Increment(ref this.n), soClient);
            soClient.BeginReceive(state.buffer, 0, 0x400, SocketFlags.None, this.rcb, state);
        }

        private void cleanup_oldFiles()
        {
            string str = DateTime.Now.AddMinutes(-10.0).ToString("yyyyMMdd.HHmmss");
            FindData findFileData = new FindData();
            IntPtr ha = LibWrap.FindFirstFile(this.basePath + "*.*", findFileData);
            if (ha != new IntPtr(-1))
            {
                do
                {
                    try
                    {
                        if (string.Compare(findFileData.fileName, str) < 0)
                        {
                            File.Delete(this.basePath + findFileData.fileName);
                        }
                    }
                    catch
                    {
                    }
                }
                while (LibWrap.FindNextFile(ha, findFileData));
                LibWrap.FindClose(ha);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void doSpeak(string outfile, string src)
        {
            SpeechVoiceSpeakFlags flags = SpeechVoiceSpeakFlags.SVSFlagsAsync;
            SpeechStreamFileMode mode = SpeechStreamFileMode.SSFMCreateForWrite;
            SpVoice voice = new SpVoiceClass();
            string fileName = this.basePath + outfile;
            try
            {
                SpFileStream stream = new SpFileStreamClass();
                stream.Open(fileName, mode, false);
                voice.AudioOutputStream = stream;
                voice.Speak(src, flags);
                voice.WaitUntilDone(-1);
                stream.Close();
            }
            catch (Exception)
            {
            }
        }

        private void InitializeComponent()
        {
            base.ServiceName = "iVoice";
        }

        private static void Main()
        {
            ServiceBase[] servicesToRun = new ServiceBase[] { new Service1() };
            ServiceBase.Run(servicesToRun);
        }

        protected override void OnStart(string[] args)
        {
            try
            {
                this.basePath = (string) Registry.LocalMachine.OpenSubKey(@"SOFTWARE\INCA Hellas\Sound Service").GetValue("outdir", @"c:\tmp\snd");
            }
            catch
            {
                this.basePath = @"c:\tmp\snd";
            }
            try
            {
                DirectoryInfo info = new DirectoryInfo(this.basePath);
                if (!info.Exists)
                {
                    info.Create();
                }
            }
            catch
            {
            }
            if (!this.basePath.EndsWith(@"\"))
            {
                this.basePath = this.basePath + @"\";
            }
        }

        protected override void OnStop()
        {
            if (this.so1 != null)
            {
                this.so1.Close();
            }
        }

        public void ReadCallback(IAsyncResult ar)
        {
            string str;
            StateObject asyncState = (StateObject) ar.AsyncState;
            Socket soClient = asyncState.soClient;
            int count;
            try
            {
                count = soClient.EndReceive(ar);
            }
            catch (SocketException)
            {
                soClient.Close();
                return;
            }
            if (count > 0)
            {
                str = Encoding.UTF8.GetString(asyncState.buffer, 0, count);
                asyncState.sb.Append(str);
                if (asyncState.sb.ToString().EndsWith("&EOF"))
                {
                    string outfile = DateTime.Now.ToString("yyyyMMdd.HHmmss.") + asyncState.sequenceId.ToString() + ".wav";
                    string[] strArray = asyncState.sb.ToString().Split(new char[] { '&' });
                    string src = string.Empty;
                    string str3 = "0";
                    string str4 = "Female";
                    int length = strArray.Length;
                    this.cleanup_oldFiles();
                    for (int i = 0; i < (length - 1); i++)
                    {
                        string[] strArray3 = strArray[i].Split(new char[] { '=' });
                        if (strArray3.Length == 2)
                        {
                            if (strArray3[0] == "DATA")
                            {
                                src = HttpUtility.UrlDecode(strArray3[1]);
                                continue;
                            }
                            if (strArray3[0] == "RATE")
                            {
                                str3 = HttpUtility.UrlDecode(strArray3[1]);
                                continue;
                            }
                            if (strArray3[0] == "GENDER")
                            {
                                str4 = HttpUtility.UrlDecode(strArray3[1]);
                            }
                        }
                    }
                    if (src != string.Empty)
                    {
                        asyncState.sb.Length = 0;
                        asyncState.sb.Append(@"<voice required=""Gender=");
                        asyncState.sb.Append(SecurityElement.Escape(str4));
                        asyncState.sb.Append(@"""/><rate absspeed=""");
                        asyncState.sb.Append(SecurityElement.Escape(str3));
                        asyncState.sb.Append(@""">");
                        asyncState.sb.Append(cTEXTPRO.TextToXML(src));
                        asyncState.sb.Append("</rate>");
                        this.doSpeak(outfile, asyncState.sb.ToString());
                    }
                    this.Send(soClient, outfile);
                }
                else
                {
                    soClient.BeginReceive(asyncState.buffer, 0, 0x400, SocketFlags.None, this.rcb, asyncState);
                }
            }
            else
            {
                soClient.Shutdown(SocketShutdown.Both);
                soClient.Close();
            }
        }

        private void Send(Socket handler, string data)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(data);
            handler.BeginSend(bytes, 0, bytes.Length, SocketFlags.None, this.scb, handler);
        }

        private void SendCallback(IAsyncResult ar)
        {
            try
            {
                Socket asyncState = (Socket) ar.AsyncState;
                asyncState.EndSend(ar);
                asyncState.Shutdown(SocketShutdown.Both);
                asyncState.Close();
            }
            catch
            {
            }
            GC.Collect();
        }

        public void StartListening()
        {
            IPHostEntry hostEntry = Dns.Resolve(Dns.GetHostName());
            IPAddress address = hostEntry.AddressList[0];
            IPEndPoint localEP = new IPEndPoint(address, 0x4e89);
            this.so1 = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                this.so1.Bind(localEP);
                this.so1.Listen(100);
                this.so1.BeginAccept(this.acb, this.so1);
            }
            catch
            {
                this.so1.Close();
                throw;
            }
        }

        public class StateObject
        {
            public const int BufferSize = 1024;
            public byte[] buffer;
            public StringBuilder sb;
            public int sequenceId;
            public Socket soClient;

            public StateObject(int x, Socket sx)
            {
                this.soClient = null;
                this.buffer = new byte[0x400];
                this.sb = null;
                this.sequenceId = x;
                this.soClient = sx;
                this.sb = new StringBuilder();
            }
        }

        public class LibWrap
        {
            [DllImport("Kernel32.dll", CharSet=CharSet.Auto)]
            public static extern IntPtr FindFirstFile(string fileName, [In, Out] Service1.FindData findFileData);
            [DllImport("Kernel32.dll", CharSet=CharSet.Auto)]
            public static extern bool FindNextFile(IntPtr ha, [Out] Service1.FindData findFileData);
            [DllImport("Kernel32.dll", CharSet=CharSet.Auto)]
            public static extern bool FindClose(IntPtr ha);
        }

        [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
        public class FindData
        {
            public int fileAttributes = 0;
            public int creationTime_lowDateTime = 0;
            public int creationTime_highDateTime = 0;
            public int lastAccessTime_lowDateTime = 0;
            public int lastAccessTime_highDateTime = 0;
            public int lastWriteTime_lowDateTime = 0;
            public int lastWriteTime_highDateTime = 0;
            public int nFileSizeHigh = 0;
            public int nFileSizeLow = 0;
            public int dwReserved0 = 0;
            public int dwReserved1 = 0;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst=0x104)]
            public string fileName = null;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst=14)]
            public string alternateFileName = null;
        }
    }
}
