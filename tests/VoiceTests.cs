/*
 * Starts iVoice.exe under mono-service in a network namespace of its own, talks to it on port
 * 20105 through bash /dev/tcp, and checks the WAV files it writes and the names it replies with.
 * The text functions of cTEXTPRO are also tested directly. The service's registry key is captured
 * when each test's instance is built and restored in Dispose, because some tests set the outdir
 * value and others delete it. Shell runs each process in the build folder and fails the test on a
 * nonzero exit code.
 */
using System;
using System.Diagnostics;
using System.IO;
using com.bratanix;
using Microsoft.Win32;
using Xunit;

namespace Tests {
	public class VoiceTests : IDisposable {
		/// <summary>
		/// xunit builds one instance per test, so the key is captured before each test and restored
		/// after it.
		/// </summary>
		readonly IDisposable saved = Ui.KeepKey(Registry.LocalMachine, @"SOFTWARE\INCA Hellas\Sound Service");
		static readonly string Bin = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../004_com/bin/Debug/net48"));

		static string Shell(string file, string args) {
			ProcessStartInfo si = new ProcessStartInfo(file, args);
			si.UseShellExecute = false;
			si.RedirectStandardOutput = true;
			si.WorkingDirectory = Bin;
			si.EnvironmentVariables["MONO_IOMAP"] = "all";
			using (Process p = Process.Start(si)) {
				// Standard output is read to the end before WaitForExit, so a full pipe cannot
				// stall the child process.
				string output = p.StandardOutput.ReadToEnd();
				p.WaitForExit();
				Assert.Equal(0, p.ExitCode);
				return output;
			}
		}

		// The service listens at the first address of the host name: in a network namespace of
		// its own that is the loopback address, which the client then reaches. It runs in the
		// output folder, which a test makes anew.
		const string Start = @"ip link set lo up
rm -rf $OUT; mkdir $OUT
start() { rm -f $LOCK; mono-service -l:$LOCK -d:$OUT $PWD/iVoice.exe; }
stop() { p=$(cat $LOCK); kill $p; while kill -0 $p 2>/dev/null; do sleep 0.2; done; }
start
for i in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/20105) 2>/dev/null && break; sleep 0.2; done
ask() { exec 3<>/dev/tcp/127.0.0.1/20105; printf '%s' ""$1"" >&3; cat <&3; echo; exec 3<&-; }
";

		static readonly string Outdir = Path.Combine(Path.GetTempPath(), "ivoice-tests");

		static string[] Service(string script) {
			string file = Path.Combine(Path.GetTempPath(), "ivoice-client.sh");
			// $LOCK and $OUT are replaced here before bash sees the script, and $PWD is Bin. Each
			// ask prints the reply plus a newline, so stdout has one line per ask.
			File.WriteAllText(file, (Start + script).Replace("$LOCK", Path.Combine(Path.GetTempPath(), "ivoice-tests.lock")).Replace("$OUT", Outdir));
			return Shell("unshare", "-n bash " + file).Trim().Split('\n');
		}

		public void Dispose() {
			saved.Dispose();
		}

		[Fact]
		public void TheServiceSpeaksTextIntoANewWavFileAndRemovesOldOnes() {
			// The name uses the service's file-name pattern and is dated 11 minutes back, so the
			// service removes it.
			string old = DateTime.Now.AddMinutes(-11).ToString("yyyyMMdd.HHmmss") + ".1.wav";
			using (RegistryKey k = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\INCA Hellas\Sound Service"))
				k.SetValue("outdir", Outdir);
			// A client that resets its connection leaves the service running; an encoded & or = is
			// part of the text.
			string[] names = Service(@"touch $OUT/" + old + @"
python3 -c ""import socket, struct, time
s = socket.create_connection(('127.0.0.1', 20105)); s.send(b'DATA=x'); time.sleep(0.3)
s.setsockopt(socket.SOL_SOCKET, socket.SO_LINGER, struct.pack('ii', 1, 0)); s.close()""
sleep 1
ask 'DATA=%CE%A4%CF%81%CE%B1%CF%80%CE%AD%CE%B6%CE%B9%2012%20%CE%BC%CE%B5%201234&RATE=2&GENDER=Male&EOF'
ask 'RATE=0&GENDER=Female&EOF'
ask 'DATA=%CE%BA%3D%CE%BB%26%CE%BC&EOF'
stop");
			// There is one line for each ask; the reset connection adds none. The file of the
			// request without DATA is gone afterwards, while the third file remains.
			Assert.Equal(3, names.Length);
			Assert.Matches(@"^\d{8}\.\d{6}\.\d+\.wav$", names[0]);
			Assert.NotEqual(names[0], names[1]);
			Assert.False(File.Exists(Path.Combine(Outdir, old)));
			Assert.False(File.Exists(Path.Combine(Outdir, names[1])));
			Assert.True(File.Exists(Path.Combine(Outdir, names[2])));
			byte[] wav = File.ReadAllBytes(Path.Combine(Outdir, names[0]));
			Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(wav, 0, 4));
			// Bytes 40 to 43 of the 44-byte WAV header hold the length of the sample data.
			Assert.Equal(wav.Length - 44, BitConverter.ToInt32(wav, 40));
			// One tone or pause for each symbol of the markup: the longer the text, the longer the sound.
			int symbols = cTEXTPRO.TextToXML("Τραπέζι 12 με 1234").Split(new[] { ' ', '"' }, StringSplitOptions.RemoveEmptyEntries).Length;
			Assert.True(wav.Length > 44 + symbols * 1000);
		}

		[Fact]
		public void TheServiceStartsWithoutAnOutdirButNotOnABusyPort() {
			using (RegistryKey k = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\INCA Hellas\Sound Service"))
				k.DeleteValue("outdir", false);
			// A run without outdir still answers with a file name. Then a socket holds port 20105
			// for 6 seconds, and the restarted service must exit within 50 polls of 0.2 s.
			string[] lines = Service(@"ask 'RATE=0&EOF'
stop
python3 -c ""import socket, time
s = socket.socket(); s.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1); s.bind(('127.0.0.1', 20105)); s.listen(1); time.sleep(6)"" &
sleep 1; start
for i in $(seq 50); do pgrep -f iVoice.exe >/dev/null || break; sleep 0.2; done; pgrep -f iVoice.exe >/dev/null && echo running || echo stopped");
			Assert.Matches(@"^\d{8}\.\d{6}\.\d+\.wav$", lines[0]);
			Assert.Equal("stopped", lines[1]);
		}

		[Fact]
		public void InstallUtilRunsTheProjectInstaller() {
			// The install run's output must name both installer events, and the uninstall run
			// afterwards must also exit with 0.
			string output = Shell("mono", "/usr/lib/mono/4.5/installutil.exe iVoice.exe");
			Assert.Contains("OnAfterInstall", output);
			Assert.Contains("OnCommitted", output);
			Shell("mono", "/usr/lib/mono/4.5/installutil.exe /u iVoice.exe");
		}

		[Fact]
		public void TextBecomesPronunciationMarkup() {
			// Greek words and numbers become PRON SYM phoneme strings, other text passes through
			// with XML escaping, and "_" pause symbols appear between the pieces.
			Assert.Equal("<PRON SYM=\" k k aa l iy s p eh r aa 1\"/><PRON SYM=\"_\"/>ok<PRON SYM=\"_\"/>" +
				"<PRON SYM=\" _ dh ow dh eh k k aa 1\"/><PRON SYM=\"_\"/>a&lt;b&gt;&amp;c<PRON SYM=\"_\"/>", cTEXTPRO.TextToXML("Καλησπέρα, ok! 12 a<b>&c"));
			// Digraphs are read before their single letters.
			Assert.Equal("<PRON SYM=\" iy y uh g aa eh ah f iy ae 1\"/>", cTEXTPRO.WordToXml("ΕΙΓΟΥΓΚΑΑΙΑΥΙΑ"));
		}

		[Fact]
		public void NumbersAreReadInTriadsWithTheEuroGender() {
			// The flag picks between two sets of word forms, as the two readings of 1234 show.
			Assert.Equal(" ΧΙΛΙΑ ΔΙΑΚΟΣΙΑ ΤΡΙΑΝΤΑ ΤΕΣΕΡΑ", cTEXTPRO.iNumberToString("1234", true));
			Assert.Equal(" ΧΙΛΙΕΣ ΔΙΑΚΟΣΙΕΣ ΤΡΙΑΝΤΑ ΤΕΣΕΡΕΙΣ", cTEXTPRO.iNumberToString("1234", false));
			// Digits are read in groups of three from the right, here 1, 112 and 100.
			Assert.Equal(" ΕΝΑ ΕΚΑΤΟΜΜΥΡΙΟ ΕΚΑΤΟΝ ΔΩΔΕΚΑ ΧΙΛΙΑΔΕΣ ΕΚΑΤΟ", cTEXTPRO.iNumberToString("1112100", false));
			Assert.Equal(" ΔΥΟ ΕΚΑΤΟΜΜΥΡΙΑ ΜΙΑ", cTEXTPRO.iNumberToString("2000001", false));
			// Input with non-digits reads as zero, and a ten-digit number gives a fixed phrase
			// instead of words.
			Assert.Equal(" ΜΗΔΕΝ", cTEXTPRO.iNumberToString("12abc", true));
			Assert.Equal("πολύ μεγάλο νούμερο", cTEXTPRO.iNumberToString("1000000000", true));
		}
	}
}
