/*
 * Declares gdi32 entry points for text drawing on a device context: building a font from a
 * LOGFONT, selecting objects, setting the text colour, reading the alignment and drawing text with
 * ExtTextOut. A font handle from CreateFontIndirect is a GDI object that has to be released with
 * DeleteObject once it is no longer selected.
 */
using System;
using System.Runtime.InteropServices;

namespace com.bratanix.RestauPrint
{
	/// <summary>
	/// The gdi32 calls of the printer test page.
	/// </summary>
	internal static class iGDI
	{
		/// <summary>
		/// Being a class, it is passed by reference as the pointer the API expects. Its field order
		/// must match LOGFONT, and CharSet Auto matches the CreateFontIndirect declaration so the
		/// face-name width agrees.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		public class LogFont
		{
			public int lfHeight;
			public int lfWidth;
			public int lfEscapement;
			public int lfOrientation;
			public int lfWeight;
			public byte lfItalic;
			public byte lfUnderline;
			public byte lfStrikeOut;
			public byte lfCharSet;
			public byte lfOutPrecision;
			public byte lfClipPrecision;
			public byte lfQuality;
			public byte lfPitchAndFamily;
			/// <summary>
			/// 32 characters include the terminator, so at most 31 are usable.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string lfFaceName;
		}

		[StructLayout(LayoutKind.Sequential)]
		public class Rect
		{
			public int left;
			public int top;
			public int right;
			public int bottom;

			/// <summary>
			/// Turns position and size into edges: (10,20,100,30) gives left 10, top 20, right 110,
			/// bottom 50.
			/// </summary>
			public Rect(int x, int y, int width, int height)
			{
				left = x;
				top = y;
				right = x + width;
				bottom = y + height;
			}
		}

		[DllImport("gdi32.dll", CharSet = CharSet.Auto)]
		public static extern IntPtr CreateFontIndirect([In] LogFont lf);
		[DllImport("gdi32.dll")]
		public static extern IntPtr GetStockObject(int fnObject);
		[DllImport("gdi32.dll")]
		public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);
		[DllImport("gdi32.dll")]
		public static extern bool DeleteObject(IntPtr hObject);
		[DllImport("gdi32.dll")]
		public static extern uint SetTextColor(IntPtr hdc, uint crColor);
		[DllImport("gdi32.dll")]
		public static extern int GetTextAlign(IntPtr hdc);
		/// <summary>
		/// cbCount is the number of characters of lpString to draw.
		/// </summary>
		[DllImport("gdi32.dll", CharSet = CharSet.Auto)]
		public static extern bool ExtTextOut(IntPtr hdc, int X, int Y, uint fuOptions, [In] Rect lprc, string lpString, uint cbCount, int[] lpDx);
	}
}
