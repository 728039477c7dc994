/*
 * Tests the main form through one xNetBuilder window, built on a fresh temporary folder and shared
 * by every test in the class. The tests cover the assembly list the window fills at start, the
 * check box that sets Query.ExportPrivate, and AssemblyItem.DumpTest writing a sample outline file
 * into the folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace xNetBuilder.Tests
{
	public class WindowFixture : IDisposable
	{
		/// <summary>
		/// The trailing backslash lets the test build a path by plain concatenation, as in Folder +
		/// "DumpTest.cs".
		/// </summary>
		public readonly string Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + "\\";
		public readonly xNetBuilder Window;

		public WindowFixture()
		{
			Window = new xNetBuilder(Folder);
		}

		public void Dispose()
		{
			Window.Dispose();
			// The folder is only created by a test that needs it, so it is deleted only if it
			// exists.
			if (Directory.Exists(Folder))
				Directory.Delete(Folder, true);
		}
	}

	/// <summary>
	/// xUnit shares one fixture across this class's tests, so each test that changes the window
	/// puts its state back.
	/// </summary>
	public class WindowTests : IClassFixture<WindowFixture>
	{
		readonly WindowFixture fixture;

		public WindowTests(WindowFixture fixture)
		{
			this.fixture = fixture;
		}

		[Fact]
		public void ListAtStartHoldsOneEntryPerFileName()
		{
			var names = fixture.Window.Controls.OfType<ListBox>().Single().Items
				.Cast<AssemblyItem>().Select(item => Path.GetFileName(item.FileName)).ToList();

			Assert.Contains("mscorlib.dll", names);
			// No file name may appear twice in the list.
			Assert.Equal(names.Count, names.Distinct().Count());
		}

		[Fact]
		public void ExportPrivateCheckBoxSetsTheQuery()
		{
			CheckBox check = fixture.Window.Controls.OfType<CheckBox>().Single();
			bool saved = Query.ExportPrivate;
			try
			{
				// The box starts out matching the query's current value.
				Assert.Equal(saved, check.Checked);
				check.Checked = !saved;
				Assert.Equal(!saved, Query.ExportPrivate);
			}
			finally
			{
				check.Checked = saved;
			}
		}

		[Fact]
		public void DumpTestWritesTheLinkedListNodeOutline()
		{
			Directory.CreateDirectory(fixture.Folder);
			string szFileName = new AssemblyItem(fixture.Window).DumpTest(fixture.Folder, (sender, e) => { });

			Assert.Equal(fixture.Folder + "DumpTest.cs", szFileName);
			string text = File.ReadAllText(szFileName);
			Assert.Contains("namespace System.Collections.Generic", text);
			Assert.Contains("public sealed class LinkedListNode<string>", text);
		}
	}
}
