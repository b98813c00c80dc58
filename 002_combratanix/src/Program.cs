/*
 * Starts the application's main form, passing it false only when the first argument is exactly
 * /notop.
 */
using System;
using System.Windows.Forms;

namespace com.bratanix {
    static class Program {
        /// <summary>
        /// Σημείο εισόδου της εφαρμογής
        /// </summary>
        [STAThread]
        static void Main(string[] args) {
            Application.EnableVisualStyles();
            Application.Run(new Form1(args.Length==0||args[0]!="/notop"));
        }
    }
}
