#region
using System;
using System.Windows.Forms;
#endregion

namespace com.bratanix.RestauPrint
{
	internal static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			// Visual styles must be enabled before the first form is created, or controls use the
			// classic look.
			Application.EnableVisualStyles();
			Application.Run(new Form1());
		}
	}
}
