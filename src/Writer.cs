/*
 * Buffers the generated source text for one type and writes it to the given StreamWriter on Close
 * or Dispose. The buffer is then dropped, so a second call writes nothing. Append indents by one
 * tab per NestedLevel, while Write and NewLine add text as it is. In Normal scope at NestedLevel
 * zero, a type that has a namespace is wrapped in a namespace block.
 */
using System;
using System.IO;
using System.Text;

namespace xNetBuilder
{
	public class Writer : IDisposable
	{
		private Type type;
		private StreamWriter sw;
		private StringBuilder sb;
		private Scope scope;
		/// <summary>
		/// WhiteSpace slices this string, so NestedLevel must stay between 0 and 1024.
		/// </summary>
		private string whiteSpace = new string('\t', 1024);
		private int nestedLevel = 0;

		public Writer(StreamWriter sw, Type type, Scope scope)
		{
			this.sw = sw;
			this.type = type;
			this.scope = scope;
			this.sb = new StringBuilder();
		}

		public void Append(MemoryStream stream)
		{
			if (stream.Length > 0)
			{
				stream.Position = 0;

				// Disposing the reader also closes the stream, so the caller cannot reuse it
				// afterwards.
				using (StreamReader reader = new StreamReader(stream))
				{
					while (reader.EndOfStream == false)
					{
						sb.Append(this.WhiteSpace);
						sb.Append(reader.ReadLine());

						// Lines are joined by CRLF with none after the last, so the caller decides
						// how the block ends.
						if (reader.EndOfStream == false)
							sb.Append("\r\n");
					}
				}
			}
		}

		public void Append(string format, params object[] values)
		{
			string text = string.Format(format, values);

			// The text must not be empty. Text that opens with a carriage return gets no indent
			// put in front of it.
			if (text[0] != '\r')
				sb.Append(this.WhiteSpace);

			sb.Append(text);
		}

		public void Write(string format, params object[] values)
		{
			sb.Append(string.Format(format, values));
		}

		public void CleanNewLine()
		{
			// Collapses a trailing blank line by cutting two final CRLFs down to one.
			if (this.EndsWith("\r\n\r\n"))
				this.Length -= 2;
		}

		public void NewLine()
		{
			sb.Append("\r\n");
		}

		public bool EndsWith(string value)
		{
			// The buffer must hold at least value.Length characters.
			string s = sb.ToString(sb.Length - value.Length, value.Length);

			if (value == s)
				return true;

			return false;
		}

		public void Close()
		{
			if (sb != null)
			{
				if (this.scope == Scope.Normal)
				{
					this.StartNamespace();
					sw.Write(sb.ToString());
					this.EndNamespace();
				}
				else
				{
					sw.Write(sb.ToString());
				}

				sb = null;
			}
		}

		public void Dispose()
		{
			this.Close();
		}

		private void EndNamespace()
		{
			if (this.NestedLevel == 0 && type.Namespace != null && type.Namespace.Length > 0)
				sw.Write("}\r\n");
		}

		private void StartNamespace()
		{
			if (this.NestedLevel == 0 && type.Namespace != null && type.Namespace.Length > 0)
			{
				sw.Write(string.Format("namespace {0}\r\n", type.Namespace));
				sw.Write("{\r\n");
			}
		}

		public int Length
		{
			get { return sb.Length; }
			set { sb.Length = value; }
		}

		public int NestedLevel
		{
			get { return nestedLevel; }
			set { nestedLevel = value; }
		}

		public StringBuilder SB
		{
			get { return sb; }
		}

		public string WhiteSpace
		{
			get { return whiteSpace.Substring(0, this.NestedLevel); }
		}
	}
}
