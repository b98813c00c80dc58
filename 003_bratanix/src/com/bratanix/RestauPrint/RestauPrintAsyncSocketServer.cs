using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace com.bratanix.RestauPrint
{
	/// <summary>
	/// Takes notifications on the port: each connection sends a printer position number as text,
	/// and that position is checked. It returns once the form aborts its threads.
	/// </summary>
	public class RestauPrintAsyncSocketServer
	{
		private Form1 form;
		private int port;

		public RestauPrintAsyncSocketServer(Form1 form, int port)
		{
			this.form = form;
			this.port = port;
		}

		public void StartListening()
		{
			TcpListener listener = new TcpListener(IPAddress.Any, port);
			listener.Start();
			try
			{
				while (!form.AbortThreads)
				{
					if (!listener.Pending())
					{
						Thread.Sleep(100);
						continue;
					}
					using (TcpClient c = listener.AcceptTcpClient())
					{
						c.ReceiveTimeout = 5000;
						byte[] buffer = new byte[1024];
						StringBuilder sb = new StringBuilder();
						try
						{
							int n;
							NetworkStream ns = c.GetStream();
							while (sb.ToString().IndexOf('\n') < 0 && (n = ns.Read(buffer, 0, buffer.Length)) > 0)
								sb.Append(Encoding.ASCII.GetString(buffer, 0, n));
						}
						catch (Exception)
						{
						}
						int pos;
						if (int.TryParse(sb.ToString().Trim(), out pos))
							form.CheckPrinter(pos);
					}
				}
			}
			finally
			{
				listener.Stop();
			}
		}
	}
}
