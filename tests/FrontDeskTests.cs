/*
 * Runs the front desk form under fixed per-user registry settings and checks its startup and home
 * page. It also checks the camera view over HTTP on port 8091, incoming numbers on a TCP port, and
 * the settings dialog. Serial-port value checks and the frame parser, fed through reflection, are
 * tested as well. Settings deletes and rewrites the key before each test, so no test depends on
 * values another one saved. The saved field wraps the key for the lifetime of one test instance
 * and is disposed at its end.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Linq;
using System.Windows.Forms;
using com.bratanix;
using Microsoft.Win32;
using Xunit;
using Desk = com.bratanix.Form1;

namespace Tests {
	/// <summary>
	/// The front desk's Form1, with the camera stand-in on port 8091.
	/// </summary>
	public class FrontDeskTests : IDisposable {
		/// <summary>
		/// TCP port for incoming numbers, written to the Port registry value.
		/// </summary>
		const int Port = 11101;
		const string Key = @"Software\ComBratanix";
		/// <summary>
		/// xUnit builds one instance per test, so each test is paired with exactly one Dispose of
		/// this value.
		/// </summary>
		readonly IDisposable saved = Ui.KeepKey(Registry.CurrentUser, Key);

		public void Dispose() {
			saved.Dispose();
		}
		/// <summary>
		/// Params is looked up by name, and its properties are reached only through reflection, via
		/// Get and Set.
		/// </summary>
		static readonly Type ParamsType = typeof(Desk).Assembly.GetType("com.bratanix.Params");

		static void Settings() {
			// DeleteSubKeyTree with false raises no error when the key is absent.
			Registry.CurrentUser.DeleteSubKeyTree(Key, false);
			using (RegistryKey k = Registry.CurrentUser.CreateSubKey(Key)) {
				k.SetValue("HomePage", "http://localhost/ishop/home.htm");
				k.SetValue("CameraIP", "localhost:8091");
				k.SetValue("Fps", 10);
				k.SetValue("Port", Port);
			}
		}

		static Desk Start(bool topmost) {
			Desk f = new Desk(topmost);
			f.Show();
			Application.DoEvents();
			return f;
		}

		static string Address(Desk f) {
			return Ui.Field<ToolStripStatusLabel>(f, "address").Text;
		}

		static object Get(object o, string name) {
			return ParamsType.GetProperty(name).GetValue(o, null);
		}

		static void Set(object o, string name, object value) {
			ParamsType.GetProperty(name).SetValue(o, value, null);
		}

		[Fact]
		public void StartsTopmostUnlessToldAndLoadsTheHomePage() {
			Settings();
			Ui.Run(() => {
				Desk f = Start(true);
				Assert.True(f.TopMost);
				Assert.Equal("http://localhost/ishop/home.htm", Address(f));
				f.Close();
				f = Start(false);
				Assert.False(f.TopMost);
				f.Close();
			});
		}

		// The white square of the stand-in's picture: its centre and side.
		static Rectangle Square(Image image) {
			Bitmap b = new Bitmap(image);
			// Scans every pixel for near-white, with each channel over 200, and keeps the bounding
			// box. The result packs the centre into X and Y and the side into Width, leaving
			// Height 0; white from x 155 to 164 gives X (155+164+1)/2 = 160 and Width 10.
			int x0 = b.Width, y0 = b.Height, x1 = -1, y1 = -1;
			for (int y = 0; y < b.Height; y++)
				for (int x = 0; x < b.Width; x++) {
					Color c = b.GetPixel(x, y);
					if (c.R > 200 && c.G > 200 && c.B > 200) {
						x0 = Math.Min(x0, x); y0 = Math.Min(y0, y);
						x1 = Math.Max(x1, x); y1 = Math.Max(y1, y);
					}
				}
			return new Rectangle((x0 + x1 + 1) / 2, (y0 + y1 + 1) / 2, x1 - x0 + 1, 0);
		}

		[Fact]
		public void TheCameraShowsFramesAndFollowsTheButtonsAndClicks() {
			Settings();
			// Starts the camera server under mono on port 8091, matching CameraIP; the finally
			// block kills it even when an assertion fails.
			Process cam = Process.Start(new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/CameraServer/bin/Debug/net48/CameraServer.exe") + " 8091") { UseShellExecute = false });
			try {
				Ui.Run(() => {
					Desk f = Start(false);
					iPictBoxEx pict = Ui.Field<iPictBoxEx>(f, "pict");
					Func<Rectangle> square = () => pict.Image == null ? Rectangle.Empty : Square(pict.Image);
					// Each step waits for the expected square: it starts centred at 160,120 with
					// side 10, each arrow moves it by 10 pixels, plus doubles the side and minus
					// halves it.
					Ui.Until(() => square() == new Rectangle(160, 120, 10, 0));
					Ui.ButtonOf(f, "►").PerformClick();
					Ui.Until(() => square().X == 170);
					Ui.ButtonOf(f, "▲").PerformClick();
					Ui.Until(() => square().Y == 110);
					Ui.ButtonOf(f, "+").PerformClick();
					Ui.Until(() => square().Width == 20);
					Ui.ButtonOf(f, "-").PerformClick();
					Ui.Until(() => square().Width == 10);
					// A click asks to centre that point, and zooms in.
					Ui.Call(f, "pict_MouseClick", pict, new MouseEventArgs(MouseButtons.Left, 1, 200, 100, 0));
					Ui.Until(() => square() == new Rectangle(210, 90, 20, 0));
					Ui.ButtonOf(f, "◄").PerformClick();
					Ui.Until(() => square().X == 200);
					Ui.ButtonOf(f, "▼").PerformClick();
					Ui.Until(() => square().Y == 100);
					Ui.ButtonOf(f, "⌂").PerformClick();
					Ui.Until(() => square() == new Rectangle(160, 120, 10, 0));
					f.Close();
					// Closing the form must set the camera thread's Terminated flag.
					Assert.True(Ui.Field<cTHREADING>(f, "cam").Terminated);
				});
			} finally {
				cam.Kill();
			}
		}

		[Fact]
		public void ACallLoadsTheCallPageForTheNumber() {
			Settings();
			Ui.Run(() => {
				Desk f = Start(false);
				// The number goes as one line to the listening port, and the address bar must then
				// show the call page with that number as TEL.
				Ui.SendLine(Port, "2101234567");
				Ui.Until(() => Address(f) == "http://localhost/ishop/restau_tel.php?TEL=2101234567");
				f.Close();
				// Closed, the listener takes no more calls.
				Assert.Throws<SocketException>(() => new TcpClient("localhost", Port));
			});
		}

		[Fact]
		public void SettingsWithTheSerialPortsAreSavedAndLoaded() {
			Settings();
			Ui.Run(() => {
				Desk f = Start(false);
				Ui.Answer(d => {
					// The settings dialog's PropertyGrid holds the Params being edited; Comm and
					// PostUser are set through reflection before OK.
					object p = ((PropertyGrid)Ui.All(d).First(c => c is PropertyGrid)).SelectedObject;
					CommParams c1 = new CommParams();
					c1.Name = "com3";
					c1.BaudRate = 19200;
					Set(p, "Comm", new[] { c1, new CommParams() });
					Set(p, "PostUser", 5);
					Ui.Press("Εντάξει")(d);
				});
				Ui.ButtonOf(f, "Παράμετροι").PerformClick();
				f.Close();
			});
			// A fresh Params loads what OK saved: com3 was upper-cased to COM3, and the second,
			// default CommParams reads as COM1.
			ParamsBase q = (ParamsBase)Activator.CreateInstance(ParamsType, "ComBratanix");
			q.Load();
			Assert.Equal(5, Get(q, "PostUser"));
			CommParams[] comm = (CommParams[])Get(q, "Comm");
			Assert.Equal("COM3", comm[0].Name);
			Assert.Equal(19200, comm[0].BaudRate);
			Assert.Equal("COM1", comm[1].Name);
			// A clone has serial settings of its own.
			ParamsBase c2 = (ParamsBase)q.Clone();
			((CommParams[])Get(c2, "Comm"))[0].BaudRate = 1200;
			// The original's baud rate is unchanged, so the clone's Comm entries are its own,
			// while PostUser is carried over.
			Assert.Equal(19200, comm[0].BaudRate);
			Assert.Equal(5, Get(c2, "PostUser"));
		}

		[Fact]
		public void CommParamsKeepOnlyValidValues() {
			CommParams c = new CommParams();
			// Names outside COM1 to COM255, or not of the form COMn, fall back to COM1; lower case
			// is accepted and upper-cased.
			foreach (string bad in new[] { "COM0", "COM256", "LPT1", "COMx" }) {
				c.Name = bad;
				Assert.Equal("COM1", c.Name);
			}
			c.Name = "com255";
			Assert.Equal("COM255", c.Name);
			c.DataBits = 4;
			c.DataBits = 9;
			// Neither 4 nor 9 is kept: after both, DataBits reads 8, while 5 is accepted.
			Assert.Equal(8, c.DataBits);
			c.DataBits = 5;
			Assert.Equal(5, c.DataBits);
			// A null name throws NullReferenceException instead of falling back.
			Assert.Throws<NullReferenceException>(() => c.Name = null);
		}

		/// <summary>
		/// Builds one multipart frame: a boundary line, headers with DataLen given as text, a blank
		/// line, the data and a CRLF. DataLen is a string so that padded forms such as 0000005 and
		/// "   3" can be tried.
		/// </summary>
		static byte[] Part(string len, string data) {
			return Encoding.ASCII.GetBytes("--myboundary\r\nContent-Type: image/jpeg\r\nDataLen: " + len + "\r\nCamPos: 1,2,3\r\n\r\n" + data + "\r\n");
		}

		[Fact]
		public void AFrameIsTakenOnceItIsWholeAndTheNextPartBegins() {
			Settings();
			Ui.Run(() => {
				Desk f = new Desk(false);
				cTHREADING t = new cTHREADING(new MethodInvoker(() => { }), f);
				// Two parts back to back; feed installs the whole buffer but sets byteMax to the
				// number of bytes counted as received, then calls dataEnough.
				byte[] stream = Part("0000005", "ABCDE").Concat(Part("   3", "XYZ")).ToArray();
				Type ty = typeof(cTHREADING);
				Func<int, bool> feed = n => {
					ty.GetField("byteArray", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(t, stream);
					ty.GetField("byteMax", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(t, n);
					return (bool)Ui.Call(t, "dataEnough");
				};
				// "--myboundary" is 12 characters long, so startPos 12 points just past the first
				// boundary text.
				ty.GetField("startPos", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(t, 12);
				// The first part is whole only when the next boundary has come.
				int first = Part("0000005", "ABCDE").Length;
				// 40 bytes stop inside the headers, and the first part's exact length still lacks
				// the next boundary. 20 more bytes reach past the second part's "--myboundary", so
				// the frame is taken and f.ms2 holds exactly ABCDE.
				Assert.False(feed(40));
				Assert.False(feed(first));
				Assert.True(feed(first + 20));
				Assert.Equal("ABCDE", Encoding.ASCII.GetString(f.ms2.ToArray()));
				f.Dispose();
			});
		}

		[Fact]
		public void ACameraThatDropsTheConnectionIsAskedAgain() {
			Settings();
			// A plain listener on 8092 takes the camera's place and accepts twice, so the thread
			// must connect again after the first drop.
			TcpListener l = new TcpListener(System.Net.IPAddress.Loopback, 8092);
			l.Start();
			Ui.Run(() => {
				Desk f = new Desk(false);
				cTHREADING t = new cTHREADING(new MethodInvoker(() => { }), f);
				t.Url = "http://localhost:8092/image";
				t.Execute();
				// Each time the stream's headers come and then the connection is reset.
				for (int i = 0; i < 2; i++)
					using (Socket s = l.AcceptSocket()) {
						s.Receive(new byte[4096]);
						s.Send(Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\nContent-Type: multipart/x-mixed-replace;boundary=myboundary\r\n\r\n"));
						System.Threading.Thread.Sleep(300);
						// Lingering with a timeout of 0 makes the close send a reset instead of a
						// graceful shutdown.
						s.LingerState = new LingerOption(true, 0);
					}
				// The second AcceptSocket returning shows that a reconnect happened; Terminated is
				// set before the listener stops.
				t.Terminated = true;
				l.Stop();
				f.Dispose();
			});
		}
	}
}
