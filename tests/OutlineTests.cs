/*
 * Tests the outline generator piece by piece: Helper's C# spelling of types, parameters and access
 * words; Writer's namespace block and line cleanup; Query's filter on private members; and the
 * text AssemblyItem.DumpType writes for an enum, a class and an interface. The sample types
 * declared here are the inputs. Output runs any action that writes to a StreamWriter and returns
 * what it wrote as UTF-8 text, and Dump and Write both pass through it. Tests that change
 * Query.ExportPrivate put the old value back in a finally block.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using xNetBuilder;
using Xunit;

// Query.ExportPrivate is shared by every outline, so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// This type sits outside any namespace, so the Writer test can check that such a type gets no
/// namespace block.
/// </summary>
public class GlobalSample { }

namespace xNetBuilder.Tests
{
	/// <summary>
	/// The values are declared out of order (5, 1, 3), so the enum test can see that DumpType sorts
	/// them by value: Light = 1, Medium = 3, Dark = 5.
	/// </summary>
	public enum Shade { Dark = 5, Light = 1, Medium = 3 }

	/// <summary>
	/// Sample holds public, private, internal and static members, a method with ref, out and params
	/// parameters, and nested types of four access levels, so every section and modifier of the
	/// dump has something to show.
	/// </summary>
	public class Sample
	{
		public Sample(int size) { }
		public int Size { get; set; }
		public static object Tag;
		internal static string Label;
		public event EventHandler Changed;
		public void Open() { }
		private void Secret() { }
		internal void Close() { }
		/// <summary>
		/// The out parameter must be assigned before the method returns, which is the only reason
		/// for the assignment.
		/// </summary>
		public static void Call(ref int count, out int total, params string[] names) { total = count; }

		public class Inner { }
		private class Hidden { }
		internal class Local { }
		protected class Guarded { }
	}

	public interface IShape
	{
		double Area();
	}

	public class OutlineTests
	{
		/// <summary>
		/// Flush moves the StreamWriter's buffered text into the memory stream before ToArray reads
		/// it. Without it, part or all of the output would be missing.
		/// </summary>
		static string Output(Action<StreamWriter> write)
		{
			using (MemoryStream memory = new MemoryStream())
			{
				StreamWriter sw = new StreamWriter(memory);
				write(sw);
				sw.Flush();
				return Encoding.UTF8.GetString(memory.ToArray());
			}
		}

		/// <summary>
		/// Builds an AssemblyItem from this test assembly's own path and writes just the one given
		/// type.
		/// </summary>
		static string Dump(Type type, Scope scope)
		{
			return Output(sw => new AssemblyItem(typeof(OutlineTests).Assembly.Location).DumpType(sw, type, scope));
		}

		/// <summary>
		/// Appends a single "x\r\n" line, so anything else in the result is what the Writer adds
		/// around it between construction and disposal.
		/// </summary>
		static string Write(Type type, Scope scope)
		{
			return Output(sw =>
			{
				using (Writer writer = new Writer(sw, type, scope))
					writer.Append("x\r\n");
			});
		}

		[Fact]
		public void HelperWritesKeywordsGenericsAndParameterModifiers()
		{
			Assert.Equal("int", Helper.ReturnType(typeof(int)));
			// Int32Converter must keep its full name, so a type name that only contains a
			// keyword's type name is not turned into the keyword.
			Assert.Equal("Int32Converter", Helper.ReturnType(typeof(Int32Converter)));
			Assert.Equal("Dictionary<string, int>", Helper.ReturnType(typeof(Dictionary<string, int>)));

			var parameters = typeof(Sample).GetMethod("Call").GetParameters();
			Assert.Equal("ref int count", Helper.Parameter(parameters[0]));
			Assert.Equal("out int total", Helper.Parameter(parameters[1]));
			Assert.Equal("params string[] names", Helper.Parameter(parameters[2]));

			// The NonPublic flag is needed because all three of these nested types are non-public.
			Func<string, string> nested = name => Helper.Attributes(typeof(Sample).GetNestedType(name, BindingFlags.NonPublic));
			Assert.Equal("private", nested("Hidden"));
			Assert.Equal("internal", nested("Local"));
			Assert.Equal("protected", nested("Guarded"));
		}

		[Fact]
		public void WriterAddsANamespaceBlockOnlyForNormalScopeWithANamespace()
		{
			Assert.Equal("namespace xNetBuilder.Tests\r\n{\r\nx\r\n}\r\n", Write(typeof(Sample), Scope.Normal));
			Assert.Equal("x\r\n", Write(typeof(Sample), Scope.Nested));
			Assert.Equal("x\r\n", Write(typeof(GlobalSample), Scope.Normal));
		}

		[Fact]
		public void CleanNewLineCollapsesADoubledLineBreak()
		{
			// The null stream is acceptable here because the test reads only the SB buffer.
			Writer writer = new Writer(null, typeof(Sample), Scope.Nested);
			writer.Write("x\r\n\r\n");
			writer.CleanNewLine();
			Assert.Equal("x\r\n", writer.SB.ToString());
		}

		[Fact]
		public void ExportPrivateDecidesOnPrivateMembersAndAccessors()
		{
			bool saved = Query.ExportPrivate;
			try
			{
				Query.ExportPrivate = false;
				var names = Query.Methods(typeof(Sample)).Select(m => m.Name).ToList();
				Assert.Contains("Open", names);
				Assert.DoesNotContain("Secret", names);
				Assert.DoesNotContain("get_Size", names);

				Query.ExportPrivate = true;
				names = Query.Methods(typeof(Sample)).Select(m => m.Name).ToList();
				Assert.Contains("Secret", names);
				Assert.Contains("get_Size", names);
			}
			finally
			{
				Query.ExportPrivate = saved;
			}
		}

		[Fact]
		public void DumpTypeWritesEnumsInValueOrder()
		{
			string text = Dump(typeof(Shade), Scope.Normal);
			Assert.Contains("public enum Shade", text);
			Assert.True(text.IndexOf("Light = 1") < text.IndexOf("Medium = 3"));
			Assert.True(text.IndexOf("Medium = 3") < text.IndexOf("Dark = 5"));
		}

		[Fact]
		public void DumpTypeWritesAClassWithItsSectionsAndNestedItems()
		{
			string text = Dump(typeof(Sample), Scope.Normal);
			Assert.StartsWith("namespace xNetBuilder.Tests\r\n{\r\n", text);
			Assert.Contains("public class Sample : Object", text);
			// Each section heading must appear as a comment on a line of its own.
			foreach (string section in new[] { "Constructors", "Methods", "Events", "Properties", "Fields", "Nested Items" })
				Assert.Contains("// " + section + "\r\n", text);
			Assert.Contains("public Sample(int size) {}", text);
			Assert.Contains("public int Size { get; set; }", text);
			Assert.Contains("public static void Call(ref int count, out int total, params string[] names) {}", text);
			// The leading tab checks the indent of a member inside the namespace and class.
			Assert.Contains("\tinternal void Close() {}", text);
			Assert.Contains("public event EventHandler Changed;", text);
			Assert.Contains("public static object Tag;", text);
			Assert.Contains("\tinternal static string Label;", text);
			// The nested class follows its heading one tab deeper than the members of Sample.
			Assert.Contains("// Nested Items\r\n\t\tpublic class Inner : Object", text);
			// The text must end with the closing brace of the class and then the closing brace of
			// the namespace.
			Assert.EndsWith("\t}\r\n}\r\n", text);
		}

		[Fact]
		public void DumpTypeEndsInterfaceMembersWithASemicolon()
		{
			string text = Dump(typeof(IShape), Scope.Normal);
			Assert.Contains("interface IShape", text);
			// Interface members end in a semicolon where class methods get "{}".
			Assert.Contains("double Area();", text);
		}
	}
}
