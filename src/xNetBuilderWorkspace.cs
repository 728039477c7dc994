/*
 * Writes a workspace (.zwi) and a project (.zpi) for the Zeus IDE from a list of assemblies, then
 * hands the workspace to the native tag builder. Dump creates the output folder and its Assemblies
 * subfolder and passes that subfolder to each item's Dump. Every file produced is listed in the
 * project. Dump returns the native result, or -1 when nothing was produced or an exception was
 * caught; in the exception case, szErrorMessage holds the details.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace xNetBuilder
{
	public class xNetBuilderWorkspace
	{
		#region Zeus 

		protected const string strImportDll = "xTags.dll";

		[DllImport(strImportDll, CharSet = CharSet.Ansi,
			   CallingConvention = CallingConvention.Cdecl)]
		static extern int BuildTagWorkspace(System.IntPtr hwnd,
											string szFileName,
											int sCaseSensitive);
		#endregion

		public string szErrorMessage = "";

		#region "Private"

		// workspace (.zwi)
		protected string strWorkspace = "<!-- Workspace file for the Zeus IDE. -->\n" +
			"<Workspace name=\"{0}\" sorted=\"Yes\">\n" +
			"    <Project name=\"{0}\">{0}.zpi</Project>\n" +
			"</Workspace>\n";

		protected string strProject = "<!-- Project file for the Zeus IDE.-->\n" +
			"<TagDatabaseDir>.\\</TagDatabaseDir>\n" +
			"<Project name=\"{0}\" sorted=\"Yes\">\n" +
			"    <Folder name=\"Source Files\" sorted=\"Yes\">\n" +
			"{1}\n" +
			"    </Folder>\n" +
			"</Project>\n";

		protected string strFile = "        <File>{0}</File>\n";

		#endregion
		#region "Constructors"

		public xNetBuilderWorkspace()
		{
		}

		#endregion

		#region "Public"

		/// <summary>
		/// strDirectory must end with a backslash, because every path here is built by plain
		/// concatenation.
		/// </summary>
		public int Dump(string strWorkspaceName, string strDirectory,
						System.Windows.Forms.ListBox.ObjectCollection Items,
						ProgressIndicator progress)
		{
			szErrorMessage = "";

			int retValue;

			try
			{
				// Create the new files (workspace and tag database project) 

				// create a place to store the output

				string strAssemblyDirectory = strDirectory + @"Assemblies\";

				// create the directory
				if (!Directory.Exists(strDirectory))
					Directory.CreateDirectory(strDirectory);

				// create the child
				if (!Directory.Exists(strAssemblyDirectory))
					Directory.CreateDirectory(strAssemblyDirectory);

				// go through the assemblies and write each one out
				string strOutput;
				// Each entry ends in "\n". The last one is trimmed before insertion because the
				// project template already puts a newline after {1}.
				StringBuilder strFiles = new StringBuilder();

				foreach (AssemblyItem item in Items)
				{
					// write out the assembly
					strOutput = item.Dump(strAssemblyDirectory, progress);

					// A null result leaves the item out of the project, but progress is still
					// raised for it.
					if (strOutput != null)
						strFiles.Append(string.Format(strFile, ".\\Assemblies\\" + strOutput));

					progress(this, null);
				}

				// write the output

				if (strFiles.Length > 0)
				{
					// remove newline at end.
					strFiles.Remove(strFiles.Length - 1, 1);

					// write the workspace
					string strWorkspacePath = strDirectory + strWorkspaceName + ".zwi";
					using (StreamWriter streamWorkspace = new StreamWriter(strWorkspacePath, false))
						streamWorkspace.Write(string.Format(strWorkspace, strWorkspaceName));

					// write the project
					string strProjectPath = strDirectory + strWorkspaceName + ".zpi";
					using (StreamWriter streamProject = new StreamWriter(strProjectPath, false))
						streamProject.Write(string.Format(strProject, strWorkspaceName, strFiles.ToString()));

					// Passes no window handle and 0 for sCaseSensitive; the native return value
					// becomes Dump's result.
					retValue = BuildTagWorkspace(System.IntPtr.Zero, strWorkspacePath, 0);
				}
				else
				{
					retValue = -1;
				}
			}
			catch (System.Exception ex)
			{
				// The message and stack trace are stored for the caller, which shows them when -1
				// comes back.
				szErrorMessage = ex.Message + "\n\n" + ex.StackTrace;
				retValue = -1;
			}

			return retValue;
		}
		#endregion
	}
}
