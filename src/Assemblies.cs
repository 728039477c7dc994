using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;

using System;
using System.IO;

namespace xNetBuilder
{
	/// <summary>
	/// Collects assembly paths from several sources keyed by lowercase name, so the first source to
	/// supply a key wins. Valid entries are then passed to addItem in sorted order.
	/// </summary>
	class Assemblies
	{
		private AddAssemblyItem addItem;

		private Dictionary<string, string> listAssemblies = new Dictionary<string, string>();

		#region "Constructors"
		public Assemblies(AddAssemblyItem addItem)
		{
			this.addItem = addItem;
		}
		#endregion

		#region "Public"

		public void LoadCore()
		{
			// Any failure while listing loaded assemblies is ignored, and the other sources still
			// load.
			try
			{
				// combine the files with a dictionary to
				// make sure there are no duplicates.

				Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();

				// go through the assemblies and add each assembly path to the list

				foreach (Assembly assembly in assemblies)
				{
					if (assembly.GlobalAssemblyCache == true)
					{
						string szFileName = Path.GetFileName(assembly.Location).ToLower();

						if (false == listAssemblies.ContainsKey(szFileName))
							listAssemblies.Add(szFileName, assembly.Location);
					}
				}
			}
			catch (Exception)
			{

			}
		}

		private void LoadPath(string szPath, SearchOption searchOption = SearchOption.TopDirectoryOnly)
		{
			if (String.IsNullOrEmpty(szPath)) return;

			// load up and add the assemblies to the list
			if (Directory.Exists(szPath))
			{
				// Only the folder itself is searched for *.dll files, unless its subfolders are asked for.
				string[] szFiles = Directory.GetFiles(szPath, "*.dll", searchOption);

				foreach (string szFile in szFiles)
				{
					string szFileName = new FileInfo(szFile).Name.ToLower();

					if (false == listAssemblies.ContainsKey(szFileName))
						listAssemblies.Add(szFileName, szFile);
				}
			}
		}

		public void LoadAssemblyFolder(string folder)
		{
			if (String.IsNullOrEmpty(folder))
				return;

			// open the registry, if available
			// and add each folder to the dictionary

			RegistryKey rk = Registry.LocalMachine.OpenSubKey(folder, false);
			// Either value may be missing. The key's default value and "All Assemblies In" each
			// name a folder.
			object o = rk != null ? rk.GetValue("") : null;

			// see if we can get a valid path

			if (o != null)
			{
				string szPath = o.ToString();
				LoadPath(szPath);
			}

			// see if we can get a valud alternative path

			o = rk != null ? rk.GetValue("All Assemblies In") : null;

			if (o != null)
			{
				string szAlternatePath = o.ToString();
				LoadPath(szAlternatePath);
			}

			if (rk != null)
				rk.Close();
		}

		public void LoadAssemblyFolders()
		{
			string folder = "Software\\Microsoft\\.NETFramework\\AssemblyFolders\\";

			// pass in each folder that is available based on the 
			// IEnumerator

			RegistryKey rk = Registry.LocalMachine.OpenSubKey(folder, false);

			if (rk == null)
				return;

			IEnumerable<string> keys = rk.GetSubKeyNames();

			foreach (string key in keys)
			{
				// The base path ends in a backslash, so each subkey name is appended directly.
				LoadAssemblyFolder(folder + key);
			}

			rk.Close();
		}

		public void Load()
		{
			// load the core assemblies
			LoadCore();

			// load the assemblies from the assemblies folder
			LoadAssemblyFolders();

			// load assemblies from the FrameWork root
			string runtimeDirPath = RuntimeEnvironment.GetRuntimeDirectory();
			LoadPath(runtimeDirPath);

			// load assemblies from the Assembly root, whose DLLs sit in per-assembly subfolders
			string assemblyDirPath = Environment.SystemDirectory + "\\..\\Assembly\\GAC";
			LoadPath(assemblyDirPath, SearchOption.AllDirectories);

			//
			// go through the assemblies and add each assembly to the list
			// we sort them first so they are arranged 
			// alphabetically. this makes it easier for the user
			//

			List<string> szFileNames = new List<string>(listAssemblies.Keys);

			// Sorting the keys orders the list alphabetically by lowercase name.
			szFileNames.Sort();

			foreach (string szFileName in szFileNames)
			{
				AssemblyItem assemblyItem = new AssemblyItem(listAssemblies[szFileName]);

				// Entries that fail IsValid are dropped without notice. The rest are added with
				// the second argument set to false.
				if (assemblyItem.IsValid())
				{
					addItem(assemblyItem, false);
				}
			}
		}

		#endregion
	}
}
