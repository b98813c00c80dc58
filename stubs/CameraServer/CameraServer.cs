// STAND-IN: the front desk's network camera (a device) is not rebuilt. This small HTTP server
// serves a multipart JPEG stream as the camera does, each frame drawn with the current pan, tilt
// and zoom (a white square that moves with pan and tilt and grows with zoom, and the numbers),
// and obeys the pan/tilt/zoom commands by changing that position.
//
// mono CameraServer.exe [port]      (8090 by default; the front desk's CameraIP is then "localhost:8090")
//   /image?speed=<fps>                                  the stream: parts after --myboundary, with DataLen: and CamPos:
//   /command/ptzf.cgi?Move=up|down|left|right,0         pan or tilt one step
//   /command/ptzf.cgi?Move=tele|wide,8                  zoom in or out one step
//   /command/ptzf.cgi?Move=stop,motor|zoom              stops (each move is one step)
//   /command/ptzf.cgi?AreaZoom=x,y,0,0                  centres on the point of the picture and zooms in
//   /command/presetposition.cgi?HomePos=ptz-recall      back home
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace CameraServer
{
	public static class Program
	{
		public const int Width = 320, Height = 240, Step = 10;
		static int pan, tilt, zoom = 1;
		static readonly object position = new object();

		public static void Main(string[] args)
		{
			HttpListener l = new HttpListener();
			l.Prefixes.Add(string.Format("http://*:{0}/", args.Length > 0 ? args[0] : "8090"));
			l.Start();
			while (true)
			{
				HttpListenerContext c = l.GetContext();
				new Thread(Serve).Start(c);
			}
		}

		static void Serve(object o)
		{
			HttpListenerContext c = (HttpListenerContext)o;
			try
			{
				if (c.Request.Url.AbsolutePath == "/image")
					Stream(c.Response, c.Request.QueryString["speed"]);
				else
				{
					bool ok = Command(c.Request.Url.AbsolutePath, c.Request.QueryString);
					c.Response.StatusCode = ok ? 200 : 404;
					byte[] b = Encoding.ASCII.GetBytes(ok ? "OK" : "Not found");
					c.Response.OutputStream.Write(b, 0, b.Length);
				}
				c.Response.Close();
			}
			catch (Exception)
			{
			}
		}

		static bool Command(string path, System.Collections.Specialized.NameValueCollection q)
		{
			lock (position)
			{
				if (path == "/command/presetposition.cgi" && q["HomePos"] == "ptz-recall")
				{
					pan = tilt = 0;
					zoom = 1;
					return true;
				}
				if (path != "/command/ptzf.cgi")
					return false;
				string[] area = (q["AreaZoom"] ?? string.Empty).Split(',');
				if (area.Length == 4)
				{
					pan += (int.Parse(area[0]) - Width / 2) / zoom;
					tilt += (Height / 2 - int.Parse(area[1])) / zoom;
					zoom++;
					return true;
				}
				switch ((q["Move"] ?? string.Empty).Split(',')[0])
				{
					case "up": tilt += Step; break;
					case "down": tilt -= Step; break;
					case "left": pan -= Step; break;
					case "right": pan += Step; break;
					case "tele": zoom++; break;
					case "wide": zoom = Math.Max(1, zoom - 1); break;
					case "stop": break;
					default: return false;
				}
				return true;
			}
		}

		static void Stream(HttpListenerResponse r, string speed)
		{
			int fps;
			if (!int.TryParse(speed, out fps) || fps <= 0)
				fps = 5;
			r.ContentType = "multipart/x-mixed-replace;boundary=myboundary";
			r.SendChunked = true;
			Stream s = r.OutputStream;
			while (true)
			{
				string pos;
				byte[] jpeg = Frame(out pos);
				byte[] head = Encoding.ASCII.GetBytes(string.Format("--myboundary\r\nContent-Type: image/jpeg\r\nDataLen: {0:D7}\r\nCamPos: {1}\r\n\r\n", jpeg.Length, pos));
				s.Write(head, 0, head.Length);
				s.Write(jpeg, 0, jpeg.Length);
				s.Write(new byte[] { 13, 10 }, 0, 2);
				s.Flush();
				Thread.Sleep(1000 / fps);
			}
		}

		/// <summary>
		/// The picture at the current position: the square's centre is (160 + pan, 120 - tilt)
		/// and its side 10 times the zoom.
		/// </summary>
		public static byte[] Frame(out string pos)
		{
			int p, t, z;
			lock (position)
			{
				p = pan;
				t = tilt;
				z = zoom;
			}
			pos = string.Format("{0},{1},{2}", p, t, z);
			using (Bitmap b = new Bitmap(Width, Height))
			using (Graphics g = Graphics.FromImage(b))
			using (MemoryStream m = new MemoryStream())
			{
				g.Clear(Color.Black);
				g.FillRectangle(Brushes.White, Width / 2 + p - 5 * z, Height / 2 - t - 5 * z, 10 * z, 10 * z);
				g.DrawString(pos, SystemFonts.DefaultFont, Brushes.Yellow, 4, 4);
				b.Save(m, ImageFormat.Jpeg);
				return m.ToArray();
			}
		}
	}
}
