using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests {
	/// <summary>
	/// Runs window code on an STA thread of its own and answers the modal dialogs it opens.
	/// </summary>
	static class Ui {
		static readonly System.Collections.Concurrent.BlockingCollection<Action> work = new System.Collections.Concurrent.BlockingCollection<Action>();

		// One thread for all windows, as a program has: WinForms keeps per-thread state.
		static Ui() {
			Thread t = new Thread(() => { foreach (Action a in work.GetConsumingEnumerable()) a(); });
			t.SetApartmentState(ApartmentState.STA);
			t.IsBackground = true;
			t.Start();
		}

		public static void Run(Action body) {
			Exception error = null;
			ManualResetEvent done = new ManualResetEvent(false);
			work.Add(() => { try { body(); } catch (Exception e) { error = e; } done.Set(); });
			if (!done.WaitOne(120000))
				throw new TimeoutException("UI thread did not finish");
			if (error != null)
				throw new Exception(error.Message, error);
		}

		/// <summary>
		/// Each modal form shown from now on is handed to the next step in turn; the caption and
		/// text of every message box are recorded in Shown.
		/// </summary>
		public static List<string> Answer(params Action<Form>[] steps) {
			List<string> shown = new List<string>();
			List<Form> seen = new List<Form>(EachOpenForm());
			seen.RemoveAll(f => !f.Visible);
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			int i = 0;
			timer.Interval = 50;
			timer.Tick += (s, e) => {
				seen.RemoveAll(f => !f.Visible);
				foreach (Form f in new List<Form>(EachOpenForm()))
					if (f.Visible && !seen.Contains(f)) {
						seen.Add(f);
						shown.Add(TextOf(f));
						if (i < steps.Length)
							steps[i++](f);
					}
			};
			timer.Start();
			return shown;
		}

		static IEnumerable<Form> EachOpenForm() {
			foreach (Form f in Application.OpenForms)
				yield return f;
		}

		static string TextOf(Form f) {
			return f.Text + "|" + Field<string>(f, "msgbox_text");
		}

		public static IEnumerable<Control> All(Control c) {
			foreach (Control x in c.Controls) {
				yield return x;
				foreach (Control y in All(x))
					yield return y;
			}
		}

		public static Button ButtonOf(Control c, string text) {
			foreach (Control x in All(c))
				if (x is Button && x.Text == text)
					return (Button)x;
			return null;
		}

		/// <summary>
		/// Sends one line of text to a program's port on this machine, as a notification does.
		/// </summary>
		public static void SendLine(int port, string text) {
			using (System.Net.Sockets.TcpClient c = new System.Net.Sockets.TcpClient("localhost", port)) {
				byte[] b = System.Text.Encoding.ASCII.GetBytes(text + "\n");
				c.GetStream().Write(b, 0, b.Length);
			}
		}

		public static Action<Form> Press(string text) {
			return f => {
				Button b = ButtonOf(f, text);
				if (b != null) {
					b.PerformClick();
					return;
				}
				f.DialogResult = text == "Yes" ? DialogResult.Yes : text == "No" ? DialogResult.No : DialogResult.OK;
			};
		}

		public static T Field<T>(object o, string name) {
			for (Type t = o.GetType(); t != null; t = t.BaseType) {
				FieldInfo fi = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				if (fi != null)
					return (T)fi.GetValue(o);
			}
			return default(T);
		}

		public static object Call(object o, string name, params object[] args) {
			MethodInfo mi = o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			try {
				return mi.Invoke(o, args);
			} catch (TargetInvocationException e) {
				throw e.InnerException;
			}
		}

		/// <summary>
		/// Keeps a registry key as it is now, with its values, its subkeys and whether it exists at all,
		/// and puts it back so when disposed: a test class takes one in its constructor and gives it
		/// back in Dispose, which xunit calls after each test, passed or failed.
		/// </summary>
		public static IDisposable KeepKey(RegistryKey root, string name) {
			return new SavedKey(root, name);
		}

		sealed class SavedKey : IDisposable {
			readonly RegistryKey root;
			readonly string name;
			readonly Dictionary<string, KeyValuePair<object, RegistryValueKind>> values;
			readonly Dictionary<string, SavedKey> subkeys;

			public SavedKey(RegistryKey root, string name) {
				this.root = root;
				this.name = name;
				using (RegistryKey k = root.OpenSubKey(name)) {
					if (k == null)
						return;
					values = new Dictionary<string, KeyValuePair<object, RegistryValueKind>>();
					subkeys = new Dictionary<string, SavedKey>();
					foreach (string v in k.GetValueNames())
						values[v] = new KeyValuePair<object, RegistryValueKind>(k.GetValue(v, null, RegistryValueOptions.DoNotExpandEnvironmentNames), k.GetValueKind(v));
					foreach (string s in k.GetSubKeyNames())
						subkeys[s] = new SavedKey(k, s);
				}
			}

			public void Dispose() {
				root.DeleteSubKeyTree(name, false);
				if (values != null)
					using (RegistryKey k = root.CreateSubKey(name))
						Restore(k);
			}

			void Restore(RegistryKey k) {
				foreach (KeyValuePair<string, KeyValuePair<object, RegistryValueKind>> v in values)
					k.SetValue(v.Key, v.Value.Key, v.Value.Value);
				foreach (KeyValuePair<string, SavedKey> s in subkeys)
					using (RegistryKey sub = k.CreateSubKey(s.Key))
						s.Value.Restore(sub);
			}
		}

		/// <summary>
		/// Pumps the window messages until the condition holds; false after the time-out.
		/// </summary>
		public static void Until(Func<bool> cond, int ms = 20000, [System.Runtime.CompilerServices.CallerLineNumber] int line = 0) {
			DateTime end = DateTime.Now.AddMilliseconds(ms);
			while (!cond()) {
				if (DateTime.Now > end)
					throw new TimeoutException("waited in vain at line " + line);
				Application.DoEvents();
				// DoEvents raises no Idle, as the message loop of Application.Run would.
				Application.RaiseIdle(EventArgs.Empty);
				Thread.Sleep(20);
			}
		}
	}
}
