// STAND-IN for SAPI (the Windows speech engine, through its COM interop SpeechLib), which is not
// to be had here and is not rebuilt. It has only what iVoice calls, and writes a valid PCM .wav
// file whose sound follows the markup it is given: a short tone for each symbol of a PRON
// element, pitched by the symbol and the voice's gender, a pause for "_", and a tone for each
// letter of plain text; the rate's absspeed (-10 to 10) shortens or lengthens them.
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace SpeechLib
{
	public enum SpeechVoiceSpeakFlags
	{
		SVSFDefault = 0,
		SVSFlagsAsync = 1
	}

	public enum SpeechStreamFileMode
	{
		SSFMOpenForRead = 0,
		SSFMCreateForWrite = 3
	}

	public interface SpFileStream
	{
		void Open(string FileName, SpeechStreamFileMode FileMode, bool DoEvents);
		void Close();
	}

	public interface SpVoice
	{
		SpFileStream AudioOutputStream { get; set; }
		int Speak(string Text, SpeechVoiceSpeakFlags Flags);
		bool WaitUntilDone(int msTimeout);
	}

	public class SpFileStreamClass : SpFileStream
	{
		public const int Rate = 16000;
		private FileStream file;
		private MemoryStream samples = new MemoryStream();

		public void Open(string FileName, SpeechStreamFileMode FileMode, bool DoEvents)
		{
			file = new FileStream(FileName, FileMode == SpeechStreamFileMode.SSFMCreateForWrite ? System.IO.FileMode.Create : System.IO.FileMode.Open);
		}

		internal void Write(short sample)
		{
			samples.WriteByte((byte)sample);
			samples.WriteByte((byte)(sample >> 8));
		}

		/// <summary>
		/// Writes the RIFF header of 16-bit mono PCM, then the samples.
		/// </summary>
		public void Close()
		{
			BinaryWriter w = new BinaryWriter(file);
			int n = (int)samples.Length;
			w.Write(new char[] { 'R', 'I', 'F', 'F' });
			w.Write(36 + n);
			w.Write(new char[] { 'W', 'A', 'V', 'E', 'f', 'm', 't', ' ' });
			w.Write(16);
			w.Write((short)1);
			w.Write((short)1);
			w.Write(Rate);
			w.Write(Rate * 2);
			w.Write((short)2);
			w.Write((short)16);
			w.Write(new char[] { 'd', 'a', 't', 'a' });
			w.Write(n);
			w.Write(samples.ToArray());
			w.Close();
		}
	}

	public class SpVoiceClass : SpVoice
	{
		private SpFileStream output;

		public SpFileStream AudioOutputStream
		{
			get { return output; }
			set { output = value; }
		}

		public int Speak(string Text, SpeechVoiceSpeakFlags Flags)
		{
			SpFileStreamClass o = (SpFileStreamClass)output;
			double basePitch = Text.Contains("Gender=Male") ? 120 : 220;
			Match rate = Regex.Match(Text, "absspeed=\"(-?\\d+)\"");
			double speed = rate.Success ? Math.Max(-10, Math.Min(10, int.Parse(rate.Groups[1].Value))) : 0;
			int length = (int)(SpFileStreamClass.Rate * 0.08 * (1 - speed / 20));
			string body = Regex.Replace(Text, "<(voice|rate|/rate)[^>]*>", string.Empty);
			foreach (Match m in Regex.Matches(body, "<PRON SYM=\"([^\"]*)\"/>|[^<\\s]"))
			{
				string[] symbols = m.Groups[1].Success ? m.Groups[1].Value.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries) : new string[] { m.Value };
				foreach (string s in symbols)
					Tone(o, s == "_" ? 0 : basePitch * (1 + (s.GetHashCode() & 0xff) / 256.0), length);
			}
			return 1;
		}

		private static void Tone(SpFileStreamClass o, double frequency, int length)
		{
			for (int i = 0; i < length; i++)
				o.Write((short)(frequency == 0 ? 0 : 8000 * Math.Sin(2 * Math.PI * frequency * i / SpFileStreamClass.Rate)));
		}

		public bool WaitUntilDone(int msTimeout)
		{
			return true;
		}
	}
}
