/*
 * Runs a Windows service that turns text sent over TCP into WAV files with the SAPI speech engine.
 * The constructor starts an asynchronous accept loop on port 20105. Each connection gets its own
 * StateObject, and ReadCallback collects bytes until the request text ends with "&EOF". It then
 * parses DATA, RATE and GENDER fields and speaks the text into a file under basePath. The service
 * replies with that file's name and closes the socket. Each complete request first deletes files
 * in basePath whose names sort before a cutoff ten minutes in the past.
 */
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
        /// <summary>
        /// The three callbacks are created once in the constructor and reused for every accept,
        /// receive and send.
        /// </summary>
        private AsyncCallback acb;
        /// <summary>
        /// Set in OnStart and always given a trailing backslash, because file names and the search
        /// pattern are appended to it directly.
        /// </summary>
        private string basePath;
        private IContainer components = null;
        /// <summary>
        /// Incremented atomically for each accepted connection and used to make output file names
        /// unique.
        /// </summary>
        private int lastSequenceId = 0;
        private AsyncCallback rcb;
        private AsyncCallback scb;
        private Socket listener = null;

        public Service1()
        {
            this.InitializeComponent();
            this.acb = new AsyncCallback(this.AcceptCallback);
            this.rcb = new AsyncCallback(this.ReadCallback);
            this.scb = new AsyncCallback(this.SendCallback);
            // Listening begins when Main constructs the service, which is before OnStart has set
            // basePath.
            this.StartListening();
        }

        public void AcceptCallback(IAsyncResult ar)
        {
            Socket socket = (Socket) ar.AsyncState;
            Socket soClient;
            try
            {
                // Once OnStop closes the listener, the pending accept completes with
                // ObjectDisposedException, and returning here ends the accept chain.
                soClient = socket.EndAccept(ar);
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            // The next accept is queued before this client is handled, so other clients can
            // connect while this one is served.
            socket.BeginAccept(this.acb, socket);
            StateObject state = new StateObject(System.Threading.Interlocked.Increment(ref this.lastSequenceId), soClient);
            soClient.BeginReceive(state.buffer, 0, StateObject.BufferSize, SocketFlags.None, this.rcb, state);
        }

        private void cleanup_oldFiles()
        {
            // The cutoff uses the same timestamp format that starts each output file name, so the
            // names of earlier outputs sort below it.
            string oldest = DateTime.Now.AddMinutes(-10.0).ToString("yyyyMMdd.HHmmss");
            FindData findFileData = new FindData();
            // FindFirstFile returns INVALID_HANDLE_VALUE, which is -1, when nothing matches, and
            // the loop is skipped.
            IntPtr handle = LibWrap.FindFirstFile(this.basePath + "*.*", findFileData);
            if (handle != new IntPtr(-1))
            {
                do
                {
                    try
                    {
                        // This compares names as strings, so any file in basePath whose name sorts
                        // below the cutoff is deleted, whether or not this service wrote it.
                        if (string.Compare(findFileData.fileName, oldest) < 0)
                        {
                            // A failed delete is ignored for that file only, and the scan goes on
                            // to the next entry.
                            File.Delete(this.basePath + findFileData.fileName);
                        }
                    }
                    catch
                    {
                    }
                }
                while (LibWrap.FindNextFile(handle, findFileData));
                LibWrap.FindClose(handle);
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
            SpVoice voice = new SpVoiceClass();
            string fileName = this.basePath + outfile;
            try
            {
                SpFileStream stream = new SpFileStreamClass();
                stream.Open(fileName, SpeechStreamFileMode.SSFMCreateForWrite, false);
                voice.AudioOutputStream = stream;
                // Speak is asynchronous, but WaitUntilDone(-1) waits without limit, so the file is
                // complete and closed before ReadCallback sends its name.
                voice.Speak(src, SpeechVoiceSpeakFlags.SVSFlagsAsync);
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
                // If the key is missing, OpenSubKey returns null and the resulting exception is
                // caught. If only the value is missing, GetValue returns the same default.
                this.basePath = (string) Registry.LocalMachine.OpenSubKey(@"SOFTWARE\INCA Hellas\Sound Service").GetValue("outdir", @"c:\tmp\snd");
            }
            catch
            {
                this.basePath = @"c:\tmp\snd";
            }
            try
            {
                // Errors while creating the folder are ignored. A later write failure is then
                // swallowed inside doSpeak.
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
            if (this.listener != null)
            {
                // Closing the listener completes the outstanding BeginAccept, and AcceptCallback
                // then stops re-arming.
                this.listener.Close();
            }
        }

        public void ReadCallback(IAsyncResult ar)
        {
            StateObject state = (StateObject) ar.AsyncState;
            Socket soClient = state.soClient;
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
                state.sb.Append(Encoding.UTF8.GetString(state.buffer, 0, count));
                // A request is complete only when all the text received so far ends with "&EOF".
                // Otherwise another receive is queued with the same state.
                if (state.sb.ToString().EndsWith("&EOF"))
                {
                    // The sequence id keeps two requests in the same second from writing to the
                    // same file.
                    string outfile = DateTime.Now.ToString("yyyyMMdd.HHmmss.") + state.sequenceId.ToString() + ".wav";
                    string[] fields = state.sb.ToString().Split(new char[] { '&' });
                    string src = string.Empty;
                    string rate = "0";
                    string gender = "Female";
                    this.cleanup_oldFiles();
                    // The last field, the EOF marker, is skipped. For
                    // "DATA=hi%20there&RATE=2&EOF", src becomes "hi there", rate becomes "2" and
                    // gender stays "Female". A later duplicate key overwrites an earlier one.
                    for (int i = 0; i < (fields.Length - 1); i++)
                    {
                        string[] pair = fields[i].Split(new char[] { '=' });
                        // A field whose value holds an unencoded '=' splits into more than two
                        // parts and is ignored.
                        if (pair.Length == 2)
                        {
                            if (pair[0] == "DATA")
                            {
                                src = HttpUtility.UrlDecode(pair[1]);
                                continue;
                            }
                            if (pair[0] == "RATE")
                            {
                                rate = HttpUtility.UrlDecode(pair[1]);
                                continue;
                            }
                            if (pair[0] == "GENDER")
                            {
                                gender = HttpUtility.UrlDecode(pair[1]);
                            }
                        }
                    }
                    if (src != string.Empty)
                    {
                        // The same StringBuilder is reused to build the SAPI XML, giving for
                        // example <voice required="Gender=Female"/><rate absspeed="2">...</rate>.
                        state.sb.Length = 0;
                        state.sb.Append(@"<voice required=""Gender=");
                        // Gender and rate are escaped because they sit inside XML attribute
                        // values.
                        state.sb.Append(SecurityElement.Escape(gender));
                        state.sb.Append(@"""/><rate absspeed=""");
                        state.sb.Append(SecurityElement.Escape(rate));
                        state.sb.Append(@""">");
                        state.sb.Append(cTEXTPRO.TextToXML(src));
                        state.sb.Append("</rate>");
                        this.doSpeak(outfile, state.sb.ToString());
                    }
                    // The reply is sent even when no DATA field was given, so the client then
                    // receives the name of a file that was never written.
                    this.Send(soClient, outfile);
                }
                else
                {
                    soClient.BeginReceive(state.buffer, 0, StateObject.BufferSize, SocketFlags.None, this.rcb, state);
                }
            }
            else
            {
                // A zero count means the peer closed before sending "&EOF", so no file is made and
                // no reply is sent.
                soClient.Shutdown(SocketShutdown.Both);
                soClient.Close();
            }
        }

        private void Send(Socket handler, string data)
        {
            // The reply is only the bare file name without basePath, and nothing is sent after it.
            byte[] bytes = Encoding.ASCII.GetBytes(data);
            handler.BeginSend(bytes, 0, bytes.Length, SocketFlags.None, this.scb, handler);
        }

        private void SendCallback(IAsyncResult ar)
        {
            try
            {
                Socket handler = (Socket) ar.AsyncState;
                handler.EndSend(ar);
                // Shutdown and Close run only if EndSend succeeds. Any exception here is
                // swallowed.
                handler.Shutdown(SocketShutdown.Both);
                handler.Close();
            }
            catch
            {
            }
            // A full garbage collection is forced after every reply.
            GC.Collect();
        }

        public void StartListening()
        {
            // Only the first address resolved for this host's name is bound, not every interface.
            IPHostEntry hostEntry = Dns.Resolve(Dns.GetHostName());
            IPAddress address = hostEntry.AddressList[0];
            IPEndPoint localEP = new IPEndPoint(address, 20105);
            this.listener = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                this.listener.Bind(localEP);
                this.listener.Listen(100);
                this.listener.BeginAccept(this.acb, this.listener);
            }
            catch
            {
                // The exception is rethrown after cleanup, so the constructor fails when the port
                // cannot be bound.
                this.listener.Close();
                throw;
            }
        }

        /// <summary>
        /// Holds one connection's socket, receive buffer, accumulated text and sequence id across
        /// its chain of callbacks.
        /// </summary>
        public class StateObject
        {
            public const int BufferSize = 1024;
            public byte[] buffer;
            public StringBuilder sb;
            public int sequenceId;
            public Socket soClient;

            public StateObject(int sequenceId, Socket soClient)
            {
                this.buffer = new byte[BufferSize];
                this.sequenceId = sequenceId;
                this.soClient = soClient;
                this.sb = new StringBuilder();
            }
        }

        public class LibWrap
        {
            [DllImport("Kernel32.dll", CharSet=CharSet.Auto)]
            public static extern IntPtr FindFirstFile(string fileName, [In, Out] Service1.FindData findFileData);
            [DllImport("Kernel32.dll", CharSet=CharSet.Auto)]
            public static extern bool FindNextFile(IntPtr handle, [Out] Service1.FindData findFileData);
            [DllImport("Kernel32.dll", CharSet=CharSet.Auto)]
            public static extern bool FindClose(IntPtr handle);
        }

        /// <summary>
        /// Mirrors the Win32 WIN32_FIND_DATA structure. Field order and sizes must match it
        /// exactly, since it is marshalled sequentially; 260 is MAX_PATH and 14 is the size of the
        /// short-name buffer.
        /// </summary>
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
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst=260)]
            public string fileName = null;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst=14)]
            public string alternateFileName = null;
        }
    }
}
