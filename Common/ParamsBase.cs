using System;
using System.ComponentModel;
using Microsoft.Win32;

namespace com.bratanix
{
	/// <summary>
	/// Settings kept in the user's registry under Software\&lt;key&gt;.
	/// </summary>
	public abstract class ParamsBase : ICloneable
	{
		private string m_Key;
		private RegistryKey m_Write;

		public ParamsBase(string key)
		{
			m_Key = key;
		}

		[Browsable(false)]
		public string RegistryString
		{
			get { return m_Key; }
		}

		/// <summary>
		/// The key opened for reading; null while it does not exist.
		/// </summary>
		protected RegistryKey rk
		{
			get { return Registry.CurrentUser.OpenSubKey(@"Software\" + m_Key); }
		}

		/// <summary>
		/// The key opened for writing; it is created when missing.
		/// </summary>
		protected RegistryKey rkw
		{
			get
			{
				if (m_Write == null)
					m_Write = Registry.CurrentUser.CreateSubKey(@"Software\" + m_Key);
				return m_Write;
			}
		}

		protected void SaveValue(string name, string value)
		{
			rkw.SetValue(name, value == null ? string.Empty : value);
			rkw.Flush();
		}

		protected void SaveValue(string name, int value)
		{
			rkw.SetValue(name, value);
			rkw.Flush();
		}

		protected string LoadString(string name, string def)
		{
			RegistryKey k = rk;
			object o = k == null ? null : k.GetValue(name);
			return o == null ? def : o.ToString();
		}

		protected int LoadInt(string name, int def)
		{
			int i;
			return int.TryParse(LoadString(name, null), out i) ? i : def;
		}

		public abstract void Save();
		public abstract void Load();
		public abstract object Clone();
	}
}
