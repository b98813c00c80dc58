/*
 * Runs a background loop that shares parsing state and the command fields with the form. On each
 * pass it sends at most one queued pan, tilt or zoom command to the camera at master.lanIP, then
 * reads one response from Url. It scans the growing byte buffer for a boundary marker, a DataLen:
 * header and a CamPos: line. The payload that follows is copied into master.ms2 and de1 is invoked
 * on the form's thread. Execute clears Terminated and starts the thread; setting Terminated stops
 * it after the current read or pass.
 */
using System.IO.Ports;
using System.Windows.Forms;
using System;
using System.Drawing;
using System.Net;
using System.IO;

namespace com.bratanix
{
    public class cTHREADING
    {
        System.Delegate de1;                                                 /// Ο κώδικας που ελέγχει το ανέβασμα του jpg στο master
        Form1 master;                                                        /// || ` ||
        byte[] byteArray;                                                    /// το jpeg που κατεβάζει
        int byteMax;                                                         /// το jpeg που κατεβάζει
        int startPos;                                                        /// το jpeg που κατεβάζει
        /// <summary>
        /// The marker bytes dataEnough searches for, with their lengths cached in keyLen, l2 and
        /// l3.
        /// </summary>
        private byte[] key;
        private byte[] key2;
        private byte[] key3;
        private int keyLen;
        private int l2;
        private int l3;
        public string Url;
        /// <summary>
        /// Other code sets this. The worker reads it and resets it to Nothing at the start of each
        /// pass, so only the latest value set before that point is carried out.
        /// </summary>
        public ToDo todo;
        public Point azoom;
        public bool Terminated;
        int reclen;                                                          /// το jpeg που κατεβάζει
        byte[] bread;

        public cTHREADING(System.Delegate dex,Form1 f1x)
        {
            Terminated=true;
            Url=null;
            de1=dex;
            master=f1x;
            byteArray=new byte[reclen];
            reclen=64000;
            todo=ToDo.Nothing;
            azoom=new Point(0,0);

            key=System.Text.Encoding.ASCII.GetBytes("--myboundary");
            keyLen=key.Length;
            key2=System.Text.Encoding.ASCII.GetBytes("DataLen:");
            l2=key2.Length;
            key3=System.Text.Encoding.ASCII.GetBytes("CamPos:");
            l3=key3.Length;

            // Per-read chunk buffer of reclen bytes. Each chunk is appended to byteArray.
            bread=new byte[reclen];
        }

        /// <summary>
        /// Resets the fill count and the search start before the new thread reads them.
        /// </summary>
        public void Execute()
        {
            Terminated=false;
            byteMax=0;
            startPos=keyLen;
            System.Threading.Thread t=new System.Threading.Thread(realexec);
            t.Start();
        }

        /// <summary>
        /// Returns 0 when every byte of key matches ba starting at i1, and -1 at the first
        /// mismatch. It does no bounds check, so callers keep i1 plus the key length within the
        /// data.
        /// </summary>
        static int memcmp(byte[] ba,int i1,byte[] key)
        {
            int i;
            int l=key.Length;
            for(i=0;i<l;i++)
            {
                if(key[i]!=ba[i1+i])
                    return -1;
            }
            return 0;
        }

        /// <summary>
        /// Returns true once a complete frame has been handed to master.ms2. Otherwise it returns
        /// false so the caller reads more data. When the scan stops, startPos records where the
        /// boundary search should resume on the next call.
        /// </summary>
        private bool dataEnough()
        {
            int i,i2;
            for(i=startPos;i<byteMax-keyLen;i++)
            {
                if(memcmp(byteArray,i,key)==0)
                {
                    for(i=keyLen;i<byteMax-l2;i++)
                    {
                        if(memcmp(byteArray,i,key2)==0)
                        {
                            i+=l2;
                            // Leading spaces and zeros are skipped. For example, "DataLen: 01234"
                            // yields "1234", while "DataLen: 0" yields an empty string that fails
                            // to parse and becomes 0.
                            for(;i<byteMax&&(byteArray[i]==' '||byteArray[i]=='0');i++);
                            string s="";
                            for(;i<byteMax&&byteArray[i]!=13&&byteArray[i]!=10;i++)
                                s+=((char)byteArray[i]).ToString();
                            // The length line has not fully arrived yet, so it waits for more
                            // bytes.
                            if(i>=byteMax)
                                return false;
                            for(;i<byteMax-l3;i++)
                            {
                                if(memcmp(byteArray,i,key3)==0)
                                {
                                    i+=l3;
                                    for(;i<byteMax&&byteArray[i]!=13&&byteArray[i]!=10;i++);
                                    // After the CamPos line and its line breaks, i points at the
                                    // first payload byte.
                                    for(;i<byteMax&&(byteArray[i]==13||byteArray[i]==10);i++);
                                    if(i>=byteMax)
                                        return false;

                                    try {
                                        i2=Int32.Parse(s);
                                    } catch {
                                        i2=0;
                                    }
                                    if(i2<0)
                                        i2=0;
                                    // Returns false until the whole payload of i2 bytes is in the
                                    // buffer.
                                    if(i2>byteMax-i)
                                        return false;
                                    master.ms2.Seek(0,System.IO.SeekOrigin.Begin);
                                    master.ms2.Write(byteArray,i,i2);
                                    // Truncating to the payload length drops leftover bytes from a
                                    // longer earlier frame.
                                    master.ms2.SetLength(i2);
                                    // Invoke runs de1 on the form's thread and waits for it. It is
                                    // skipped once Terminated is set.
                                    if(!Terminated)
                                        master.Invoke(de1);
                                    return true;
                                }
                            }
                            break;
                        }
                    }
                    break;
                }
            }
            startPos=i;
            return false;
        }

        private void realexec()
        {
            while(!Terminated)
            {
                // Each pass starts with an empty buffer, so it parses one fresh response.
                byteMax=0;
                startPos=keyLen;
                // The command is taken before the slow camera calls, so one queued meanwhile waits
                // for the next pass.
                ToDo t=todo;
                todo=ToDo.Nothing;
                switch(t)
                {
                    case ToDo.GoHone:
                        lanGoHome();
                        break;

                    case ToDo.MoveDown:
                    case ToDo.MoveLeft:
                    case ToDo.MoveRight:
                    case ToDo.MoveUp:
                        lanMove(t);
                        break;

                    case ToDo.ZoomIn:
                        lanZoom("tele");
                        break;

                    case ToDo.ZoomOut:
                        lanZoom("wide");
                        break;

                    case ToDo.AreaZoom:
                        lanAreaZoom();
                        break;
                }
                realexec_sub();
                System.Threading.Thread.Sleep(30);
            }
        }

        /// <summary>
        /// Makes one GET to Url with a 30-second timeout. It reads up to reclen bytes at a time
        /// into byteArray until dataEnough succeeds, the stream ends or Terminated is set. A
        /// failure to get a response silently ends the pass, and a read exception is treated as the
        /// end of the stream.
        /// </summary>
        private void realexec_sub()
        {
            HttpWebRequest hwrx;
            try {
                hwrx=(HttpWebRequest)WebRequest.Create(Url);
            } catch (System.Exception e) {
                MessageBox.Show(string.Format("WebRequest failed: {0}", e.Message), "Camera Viewer");
                return;
            }
            hwrx.Timeout=30000;
            WebResponse wrx=null;
            try {
                wrx=hwrx.GetResponse();
            } catch {
                return;
            }
            try {
                Stream sm=wrx.GetResponseStream();
                BinaryReader br=new BinaryReader(sm,System.Text.Encoding.ASCII);
                int l;
                try 
                {
                    l=br.Read(bread,0,reclen);
                } catch {
                    l=0;
                }
                while(l>0) {
                    if(byteMax+l>byteArray.Length)
                    {
                        // The buffer grows to the needed size plus 10000 spare bytes. For example,
                        // 64000 held plus a 64000-byte chunk becomes 138000.
                        byte[] b2=new byte[byteMax+l+10000];
                        System.Array.Copy(byteArray,0,b2,0,byteMax);
                        byteArray=b2;
                    }
                    System.Array.Copy(bread,0,byteArray,byteMax,l);
                    byteMax+=l;
                    if(dataEnough()||Terminated)
                        break;
                    try 
                    {
                        l=br.Read(bread,0,reclen);
                    } catch {
                        l=0;
                    }
                }
                // Aborting the request before closing lets the pass end without draining the rest
                // of the response.
                hwrx.Abort();
                br.Close();
                sm.Close();
            } finally {
                wrx.Close();
            }
        }

        /// <summary>
        /// Sends a zoom move in the given direction ("tele" or "wide") and then a zoom stop right
        /// after, so each command is a short burst.
        /// </summary>
        private void lanZoom(string s_where)
        {
            string s=string.Format("http://{0}/command/ptzf.cgi?Move={1},8",master.lanIP,s_where);
            MyWeb web=new MyWeb(s);
            web.getResponse(null);
            web.Url=new System.Uri(string.Format("http://{0}/command/ptzf.cgi?Move=stop,zoom",master.lanIP));
            web.getResponse(null);
        }

        /// <summary>
        /// Sends the stored azoom point to the camera's AreaZoom command.
        /// </summary>
        private void lanAreaZoom()
        {
            string s=string.Format("http://{0}/command/ptzf.cgi?AreaZoom={1},{2},0,0",master.lanIP,azoom.X,azoom.Y);
            MyWeb web=new MyWeb(s);
            web.getResponse(null);
        }
        
        private void lanMove(ToDo td_where)
        {
            string s_where=null;                
            switch(td_where)
            {
                case ToDo.MoveDown:
                    s_where="down";
                    break;

                case ToDo.MoveLeft:
                    s_where="left";
                    break;

                case ToDo.MoveRight:
                    s_where="right";
                    break;

                case ToDo.MoveUp:
                    s_where="up";
                    break;
            }
            string s=string.Format("http://{0}/command/ptzf.cgi?Move={1},0",master.lanIP,s_where);
            MyWeb web=new MyWeb(s);
            web.getResponse(null);
            web.Url=new System.Uri(string.Format("http://{0}/command/ptzf.cgi?Move=stop,motor",master.lanIP));
            web.getResponse(null);
        }

        /// <summary>
        /// Asks the camera to recall its home preset position.
        /// </summary>
        private void lanGoHome()
        {
            System.Uri u=new System.Uri(string.Format("http://{0}/command/presetposition.cgi?HomePos=ptz-recall",master.lanIP));
            MyWeb web=new MyWeb(u);
            web.getResponse(null);
        }
    }
}
