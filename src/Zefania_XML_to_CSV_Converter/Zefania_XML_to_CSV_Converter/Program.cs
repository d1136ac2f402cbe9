/*
 * Enables visual styles and GDI+ text rendering defaults, then runs the converter window as the
 * application's main form.
 */
using System;
using System.Windows.Forms;

namespace Zefania_XML_to_CSV_Converter
{
	internal static class Program
	{
		[STAThread]
		private static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new ZefaniaXmlToCsvConverterWindow());
		}
	}
}
