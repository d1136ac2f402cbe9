// Stand-in for the maker's BInfo library, which is not to be had: only what the form calls.
// Compiled into the program, so its own assembly is the program's.
using System;
using System.Reflection;
using System.Windows.Forms;

namespace BInfo
{
	public class BInfoMenuStrip : MenuStrip
	{
		public void ShowInfo()
		{
			Assembly assembly = typeof(BInfoMenuStrip).Assembly;
			AssemblyProductAttribute product = (AssemblyProductAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyProductAttribute));
			AssemblyCopyrightAttribute copyright = (AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyCopyrightAttribute));
			string name = product != null ? product.Product : assembly.GetName().Name;
			string text = name + Environment.NewLine + "Version " + assembly.GetName().Version;
			if (copyright != null) text += Environment.NewLine + copyright.Copyright;

			MessageBox.Show(text, "Info", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
	}
}
