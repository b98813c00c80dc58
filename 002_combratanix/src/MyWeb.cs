using System;
using System.IO;
using System.Net;
using System.Text;

namespace com.bratanix
{
    /// <summary>
    /// One web request: a GET, or a POST of form data, returning the answer's text.
    /// </summary>
    public class MyWeb
    {
        public Uri Url;

        public MyWeb(string url):this(new Uri(url)){}

        public MyWeb(Uri url)
        {
            Url=url;
        }

        /// <summary>
        /// Sends the request, a POST when postData is given, and returns the answer, or null when
        /// the server cannot be reached.
        /// </summary>
        public string getResponse(string postData)
        {
            try
            {
                HttpWebRequest req=(HttpWebRequest)WebRequest.Create(Url);
                req.Timeout=10000;
                if(postData!=null)
                {
                    byte[] b=Encoding.UTF8.GetBytes(postData);
                    req.Method="POST";
                    req.ContentType="application/x-www-form-urlencoded";
                    req.ContentLength=b.Length;
                    using(Stream s=req.GetRequestStream())
                        s.Write(b,0,b.Length);
                }
                using(WebResponse res=req.GetResponse())
                using(StreamReader r=new StreamReader(res.GetResponseStream()))
                    return r.ReadToEnd();
            }
            catch(WebException)
            {
                return null;
            }
        }
    }
}
