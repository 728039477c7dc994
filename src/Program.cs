/*
 * Opens the builder window only when exactly one command-line argument is given, taking it as the
 * output folder; otherwise Main returns at once.
 */
using System;
using System.Windows.Forms;

namespace xNetBuilder
{
	static class Program
	{
		static string strDirectory;

		public static bool ParseCommandLine()
		{
			bool retValue = false;
			string[] szArgs = Environment.GetCommandLineArgs();

			if (szArgs.Length == 2)
			{
				strDirectory = szArgs[1];

				// The trailing backslash lets later code append file and folder names by plain
				// concatenation.
				if (!strDirectory.EndsWith("\\"))
					strDirectory += "\\";

				retValue = true;
			}

			return retValue;
		}

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			if (ParseCommandLine())
			{
				Application.EnableVisualStyles();
				Application.SetCompatibleTextRenderingDefault(false);
				Application.Run(new xNetBuilder(strDirectory));
			}
		}
	}
}
