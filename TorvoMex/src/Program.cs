using System;
using System.Windows.Forms;
using MapLibNET;

namespace  TorvoMex
{
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			// Visual styles must be enabled before any form is created.
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new TorvoMex.Form1());
		}

	}
}
