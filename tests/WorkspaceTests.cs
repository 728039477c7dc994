/*
 * Runs xNetBuilderWorkspace.Dump over a list holding one AssemblyItem and checks the files it
 * writes under a temporary folder. For the test assembly, Dump returns 0 and writes an outline, a
 * workspace file, a project file and a tag file, each named after "Tests". For a file that is not
 * an assembly, Dump returns -1 and no workspace file is written. Each test deletes its own folder
 * in Dispose.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace xNetBuilder.Tests
{
	public class WorkspaceTests : IDisposable
	{
		// The program's folder ends with a backslash, as ParseCommandLine leaves it.
		readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

		public void Dispose()
		{
			if (Directory.Exists(folder))
				Directory.Delete(folder, true);
		}

		/// <summary>
		/// Dump takes the items collection of a ListBox, so the item is placed in one. The progress
		/// handler does nothing.
		/// </summary>
		int Dump(AssemblyItem item)
		{
			ListBox listBox = new ListBox();
			listBox.Items.Add(item);
			return new xNetBuilderWorkspace().Dump("Tests", folder + "\\", listBox.Items, (sender, e) => { });
		}

		[Fact]
		public void DumpWritesTheOutlineWorkspaceProjectAndTagFile()
		{
			Assert.Equal(0, Dump(new AssemblyItem(typeof(WorkspaceTests).Assembly.Location)));

			Assert.Contains("public class Sample", File.ReadAllText(Path.Combine(folder, "Assemblies", "xNetBuilder.Tests.cs")));
			Assert.Contains("<Project name=\"Tests\">Tests.zpi</Project>", File.ReadAllText(Path.Combine(folder, "Tests.zwi")));
			Assert.Contains("<File>.\\Assemblies\\xNetBuilder.Tests.cs</File>", File.ReadAllText(Path.Combine(folder, "Tests.zpi")));
			// A tag line starts with the type name followed by a tab.
			Assert.Contains("\nSample\t", File.ReadAllText(Path.Combine(folder, "Tests.tags")));
		}

		[Fact]
		public void DumpOfOnlyABrokenItemWritesNoWorkspace()
		{
			Directory.CreateDirectory(folder);
			string file = Path.Combine(folder, "broken.dll");
			File.WriteAllText(file, "not an assembly");
			AssemblyItem item = new AssemblyItem(file);

			// An AssemblyItem made from a file that is not an assembly still builds, and it shows
			// itself as broken.
			Assert.StartsWith("Broken: ", item.ToString());
			Assert.Equal(-1, Dump(item));
			Assert.False(File.Exists(Path.Combine(folder, "Tests.zwi")));
		}
	}
}
