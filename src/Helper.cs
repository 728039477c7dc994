/*
 * Turns reflection metadata into C#-like source text: type and member modifiers, parameter and
 * return type names, and literal field values. Name builds a type's name, recursing through
 * element types and generic arguments. Parameter, ParameterType and ReturnType pass that name
 * through FixTypes, which swaps an exact framework primitive name for its C# keyword. FieldValue
 * formats a field's value as a literal, and FixValue rewrites backtick arity markers into
 * placeholder parameter lists. The Details methods hand their results back through ref strings,
 * each either empty or ending in a space, so a caller can join them directly.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Configuration.Assemblies;
using System.Data.SqlTypes;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Principal;

namespace xNetBuilder
{
	public static class Helper
	{
		/// <summary>
		/// Replaces only when value equals pattern1 as a whole. A different length returns value
		/// untouched, and with equal lengths a contained match can only be the full string, so
		/// "Int32" becomes "int" but "Int32[]" is left for its own entry.
		/// </summary>
		internal static string Replace(string value, string pattern1, string pattern2)
		{
			if (value.Length != pattern1.Length)
				return value;

			value = value.Replace(pattern1, pattern2);

			return value;
		}

		internal static string FixValue(string name)
		{
			string s = name;

			if (s.Contains("`"))
			{
				// The longest markers go first, so "`18" is rewritten before "`1" can match its
				// prefix and leave a stray 8. For example, "Func`3" becomes "Func<T1, T2, T3>".
				s = s.Replace("`18", "<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18>");
				s = s.Replace("`17", "<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17>");
				s = s.Replace("`16", "<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16>");
				s = s.Replace("`15", "<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15>");
				s = s.Replace("`14", "<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14>");
				s = s.Replace("`13", "<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13>");
				s = s.Replace("`12", "<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12>");
				s = s.Replace("`11", "<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>");
				s = s.Replace("`10", "<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>");
				s = s.Replace("`9", "<T1, T2, T3, T4, T5, T6, T7, T8, T9>");
				s = s.Replace("`8", "<T1, T2, T3, T4, T5, T6, T7, T8>");
				s = s.Replace("`7", "<T1, T2, T3, T4, T5, T6, T7>");
				s = s.Replace("`6", "<T1, T2, T3, T4, T5, T6>");
				s = s.Replace("`5", "<T1, T2, T3, T4, T5>");
				s = s.Replace("`4", "<T1, T2, T3, T4>");
				s = s.Replace("`3", "<T1, T2, T3>");
				// Every two-argument marker gets the names TKey and TValue, whatever the type is.
				s = s.Replace("`2", "<TKey, TValue>");
				s = s.Replace("`1", "<T>");
			}

			return s;
		}

		/// <summary>
		/// Each entry needs an exact match (see Replace), so a compound name such as
		/// "List&lt;Int32&gt;" is not touched. Once a name has been swapped, no later entry equals
		/// the result, so at most one swap happens per call.
		/// </summary>
		internal static string FixTypes(string name)
		{
			string s = name;

			s = Replace(s, "Boolean", "bool");
			s = Replace(s, "Boolean*", "bool*");
			s = Replace(s, "Boolean[]", "bool[]");
			s = Replace(s, "Byte", "byte");
			s = Replace(s, "Byte*", "byte*");
			s = Replace(s, "Byte[]", "byte[]");
			s = Replace(s, "Char", "char");
			s = Replace(s, "Char*", "char*");
			s = Replace(s, "Char[]", "char[]");
			s = Replace(s, "Decimal", "decimal");
			s = Replace(s, "Decimal*", "decimal*");
			s = Replace(s, "Decimal[]", "decimal[]");
			s = Replace(s, "Double", "double");
			s = Replace(s, "Double*", "double*");
			s = Replace(s, "Double[]", "double[]");
			s = Replace(s, "Int16", "short");
			s = Replace(s, "Int16*", "short*");
			s = Replace(s, "Int16[]", "short[]");
			s = Replace(s, "Int32", "int");
			s = Replace(s, "Int32*", "int*");
			s = Replace(s, "Int32[]", "int[]");
			s = Replace(s, "Int64", "long");
			s = Replace(s, "Int64*", "long*");
			s = Replace(s, "Int64[]", "long[]");
			s = Replace(s, "Object", "object");
			s = Replace(s, "Object*", "object*");
			s = Replace(s, "Object[]", "object[]");
			s = Replace(s, "SByte", "sbyte");
			s = Replace(s, "SByte*", "sbyte*");
			s = Replace(s, "SByte[]", "sbyte[]");
			s = Replace(s, "Single", "float");
			s = Replace(s, "Single*", "float*");
			s = Replace(s, "Single[]", "float[]");
			s = Replace(s, "String", "string");
			s = Replace(s, "String*", "string*");
			s = Replace(s, "String[]", "string[]");
			s = Replace(s, "UInt16", "ushort");
			s = Replace(s, "UInt16*", "ushort*");
			s = Replace(s, "UInt16[]", "ushort[]");
			s = Replace(s, "UInt32", "uint");
			s = Replace(s, "UInt32*", "uint*");
			s = Replace(s, "UInt32[]", "uint[]");
			s = Replace(s, "UInt64", "ulong");
			s = Replace(s, "UInt64*", "ulong*");
			s = Replace(s, "UInt64[]", "ulong[]");
			s = Replace(s, "Void", "void");
			s = Replace(s, "Void*", "void*");
			s = Replace(s, "Void[]", "void[]");
			s = Replace(s, "group", "grp");

			s = s.Trim();

			// A trailing '&' marks a by-ref name and becomes a ref prefix. Because the table above
			// needs an exact match, "Int32&" comes out as "ref Int32".
			if (s.EndsWith("&"))
				s = "ref " + s.Remove(s.Length - 1, 1);

			return s;
		}

		/// <summary>
		/// Builds a space-separated list such as "public sealed". Visibilities with no branch of
		/// their own, such as top-level non-public and both family/assembly combinations, fall
		/// through to public.
		/// </summary>
		public static string Attributes(Type type)
		{
			string text = "";

			// The visibility values are numbers, not flags, so they are compared whole.
			TypeAttributes visibility = type.Attributes & TypeAttributes.VisibilityMask;

			if (visibility == TypeAttributes.Public || visibility == TypeAttributes.NestedPublic)
			{
				text += " public";
			}
			else if (visibility == TypeAttributes.NestedPrivate)
			{
				text += " private";
			}
			else if (visibility == TypeAttributes.NestedFamily)
			{
				text += " protected";
			}
			else if (visibility == TypeAttributes.NestedAssembly)
			{
				text += " internal";
			}
			else
			{
				text += " public";
			}

			// The runtime marks a C# static class as both abstract and sealed, so that pair is
			// reported once as static instead of as "sealed abstract".
			if (type.IsClass && type.IsSealed && type.IsAbstract)
				text += " static";
			else
			{
				if ((type.Attributes & TypeAttributes.Sealed) == TypeAttributes.Sealed)
					text += " sealed";

				if ((type.Attributes & TypeAttributes.Abstract) == TypeAttributes.Abstract)
					text += " abstract";
			}

			return text.Trim();
		}

		/// <summary>
		/// Only a static field has its value read, since no instance is available. A read that
		/// throws leaves value null.
		/// </summary>
		public static void FieldDetails(FieldInfo field, ref string modifier, ref string accessModifier, ref object value)
		{
			try
			{
				value = field.IsStatic ? field.GetValue(null) : null;
			}
			catch (Exception)
			{
				value = null;
			}

			modifier = "";
			accessModifier = "";

			FieldAttributes attr = field.Attributes;

			// The access values are numbers, not flags, so they are compared whole.
			FieldAttributes access = attr & FieldAttributes.FieldAccessMask;

			bool isPrivate = access == FieldAttributes.Private;
			bool isFamily = access == FieldAttributes.Family;
			bool isLiteral = (attr & FieldAttributes.Literal) == FieldAttributes.Literal;
			bool isPublic = access == FieldAttributes.Public;
			bool isStatic = (attr & FieldAttributes.Static) == FieldAttributes.Static;
			bool isInitOnly = (attr & FieldAttributes.InitOnly) == FieldAttributes.InitOnly;

			// InitOnly is checked before literal, and a const gets no static word even though
			// constants carry the static flag in metadata.
			if (isInitOnly)
				modifier += isStatic ? "static readonly " : "readonly ";
			else if (isLiteral)
				modifier += "const ";
			else if (isStatic)
				modifier += "static ";

			// An access value of zero matches none of these checks and leaves the string empty.
			// Family-and-assembly and family-or-assembly both print as "protected internal".
			if (isPrivate)
				accessModifier = "private ";

			if (isFamily)
				accessModifier = "protected ";

			if (access == FieldAttributes.Assembly)
				accessModifier = "internal ";

			if (access == FieldAttributes.FamORAssem)
				accessModifier = "protected internal ";

			if (access == FieldAttributes.FamANDAssem)
				accessModifier = "protected internal ";

			if (isPublic) accessModifier = "public ";
		}

		/// <summary>
		/// Clears both ref strings and then fills them; the return value tells whether the method
		/// is abstract.
		/// </summary>
		public static bool MethodDetails(MethodBase method, ref string modifier, ref string accessModifier)
		{
			modifier = "";
			accessModifier = "";

			MethodAttributes attr = method.Attributes;

			// The access values are numbers, not flags, so they are compared whole.
			MethodAttributes access = attr & MethodAttributes.MemberAccessMask;

			bool isAbstract = (attr & MethodAttributes.Abstract) == MethodAttributes.Abstract;
			bool isFamily = access == MethodAttributes.Family;
			bool isFinal = (attr & MethodAttributes.Final) == MethodAttributes.Final;
			bool isPrivate = access == MethodAttributes.Private;
			bool isPublic = access == MethodAttributes.Public;
			bool isStatic = (attr & MethodAttributes.Static) == MethodAttributes.Static;
			bool isVirtual = (attr & MethodAttributes.Virtual) == MethodAttributes.Virtual;
			bool isNewSlot = (attr & MethodAttributes.NewSlot) == MethodAttributes.NewSlot;

			// For example, a public virtual method that is not final and lacks the new-slot flag,
			// such as an override of ToString, yields "override " and "public ".
			modifier += isStatic ? "static " : "";
			modifier += isAbstract ? "abstract " : "";

			// A virtual final method gets no modifier. One with the new-slot flag is written as
			// virtual, and the rest, which reuse a base slot, as override.
			if (!isAbstract && isVirtual == true)
			{
				if (isFinal) modifier = (modifier ?? "");
				else if (isNewSlot) modifier += "virtual ";
				else modifier += "override ";
			}

			if (isPrivate) accessModifier = "private ";
			if (isFamily) accessModifier = "protected ";
			if (access == MethodAttributes.Assembly) accessModifier = "internal ";
			if (access == MethodAttributes.FamORAssem) accessModifier = "protected internal ";
			if (access == MethodAttributes.FamANDAssem) accessModifier = "protected internal ";
			if (isPublic) accessModifier = "public ";

			return isAbstract;
		}

		/// <summary>
		/// Takes the first accessor found in this order: public getter, any getter, public setter,
		/// any setter. It then reports that accessor's modifiers through MethodDetails, so a
		/// property with a public getter and a private setter reads as public.
		/// </summary>
		public static void PropertyDetails(PropertyInfo property, ref string modifier, ref string accessModifier)
		{
			MethodInfo m = property.CanRead ? property.GetGetMethod() : null;

			m = m == null ? property.GetGetMethod(true) : m;
			m = m == null ? property.GetSetMethod() : m;
			m = m == null ? property.GetSetMethod(true) : m;

			if (m != null)
			{
				Helper.MethodDetails(m, ref modifier, ref accessModifier);
				return;
			}

			// there is no get or set methods so likely custom
			// add what we can

			Type t = property.PropertyType;

			// This path is taken when there is no accessor at all. Modifiers are derived from the
			// property's type and appended to whatever the caller passed in, because this path
			// does not clear them.
			modifier += t.IsAbstract ? "abstract " : "";

			if (t.IsPublic == true || t.IsNestedPublic == true)
			{
				// A sealed public type gives public only at top level; a sealed nested public type
				// gives protected. Any type that is not public gives protected.
				if (t.IsSealed == true)
					accessModifier = t.IsPublic == true ? "public " : "protected ";
				else
					accessModifier = "public ";
			}
			else
			{
				accessModifier = "protected ";
			}
		}

		/// <summary>
		/// For example, List`1 closed over Int32 goes through Name, whose argument is named by this
		/// same method as "int", giving "List&lt;int&gt;". A plain Int32 becomes "int".
		/// </summary>
		public static string Parameter(Type param)
		{
			int tickMark = param.Name.IndexOf('`');

			if (param.IsGenericType || tickMark != -1)
				return FixTypes(Helper.Name(param, true));
			else
				return FixTypes(param.Name);
		}

		/// <summary>
		/// Renders one declaration such as "out int count". ParamArrayAttribute marks params, and a
		/// by-ref type is written as out only when it is flagged out and not in; otherwise it is
		/// written as ref.
		/// </summary>
		public static string Parameter(ParameterInfo info)
		{
			bool isParam = info.GetCustomAttributes(typeof(ParamArrayAttribute), false).Length > 0;
			string modifier = "";

			modifier += isParam ? "params " : "";
			modifier += info.ParameterType.IsByRef ? (info.IsOut && !info.IsIn ? "out " : "ref ") : "";

			string name = info.Name;

			// A parameter named object is renamed obj so it is not read as the keyword.
			if (name == "object")
				name = "obj";

			return string.Format(
				"{0}{1} {2}",
				modifier,
				ParameterType(info.ParameterType, isParam),
				name);
		}

		public static string ParameterType(Type type, bool isParam)
		{
			// The '&' of a by-ref type is dropped here because the caller adds the "ref " or "out "
			// prefix.
			string name = Name(type, true).Replace("&", "");

			name = FixTypes(name);

			// A params parameter is shown as an array; "[]" is added only when the name lacks it.
			if (isParam == true)
			{
				if (name.EndsWith("[]") == false)
					name += "[]";
			}

			return name;
		}

		/// <summary>
		/// For example, System.Void becomes "void", and Int32[] becomes "int[]".
		/// </summary>
		public static string ReturnType(Type type)
		{
			return FixTypes(Helper.Name(type, true));
		}

		/// <summary>
		/// Returns the literal text for a field value, or null when the value should be left out.
		/// Types printed through ToString are quoted. The listed framework types, and any other
		/// reference type, give null. Remaining value types such as numbers and enums keep their
		/// ToString text.
		/// </summary>
		public static object FieldValue(Type type, object value)
		{
			if (type == typeof(Guid) ||
				type == typeof(OpCode) ||
				type == typeof(string) ||
				type == typeof(DateTime) ||
				type == typeof(SqlDateTime) ||
				type == typeof(TimeSpan) ||
				type == typeof(DateTimeOffset))
			{
				string s = value.ToString();
				// Text containing a CRLF gets an @ prefix to make a verbatim string. Embedded
				// double quotes become single quotes so the literal keeps exactly one pair of
				// delimiters.
				string at = (s.IndexOf("\r\n") != -1 ? "@" : "");

				if (s.IndexOf('"') != -1)
					s = s.Replace("\"", "'");

				value = at + "\"" + s + "\"";

				// A value whose text is Null becomes the null keyword instead of a quoted word.
				if (value.ToString() == "\"Null\"")
					value = "null";
			}
			else if (type == typeof(AssemblyHash) ||
					type == typeof(BinaryWriter) ||
					type == typeof(char[]) ||
					type == typeof(EventArgs) ||
					type == typeof(EventToken) ||
					type == typeof(FieldToken) ||
					type == typeof(MethodToken) ||
					type == typeof(ParameterToken) ||
					type == typeof(MemberFilter) ||
					type == typeof(PropertyToken) ||
					type == typeof(SignatureToken) ||
					type == typeof(TypeToken) ||
					type == typeof(Missing) ||
					type == typeof(ModuleHandle) ||
					type == typeof(Stream) ||
					type == typeof(StreamReader) ||
					type == typeof(StreamWriter) ||
					type == typeof(TextReader) ||
					type == typeof(TypeFilter))
			{
				value = null;
			}
			else if (type == typeof(char))
			{
				// Code 0 or any code above 255 is written as quoted hex: 0 gives "0x00", and 300
				// (0x12C) gives "0x012C". Other chars are put in single quotes, and an apostrophe
				// is escaped, giving '\''.
				int iValue = Convert.ToInt32(value);
				if (iValue == 0 || iValue > 255)
				{
					value = string.Format("\"0x0{0:X}\"", iValue);
				}
				else
				{
					if (value.ToString() == "'") value = "\\'";
					value = string.Format("'{0}'", value);
				}
			}
			else
			{
				if (type.IsValueType == false)
					value = null;
			}

			if (value == null)
				return null;

			// Even the formatted literal goes through FixValue, so a backtick marker inside it
			// becomes a parameter list.
			return FixValue(value.ToString());
		}

		/// <summary>
		/// Returns Type.Name as it is unless the type is generic or its name has a backtick. In
		/// that case the arity suffix is cut off and, when wantGenerics is set, the arguments are
		/// appended, so Dictionary`2 over String and Int32 becomes "Dictionary&lt;string, int&gt;".
		/// </summary>
		public static string Name(Type type, bool wantGenerics)
		{
			int tickMark = type.Name.IndexOf('`');

			// For example, List<int>[] is named "List`1[]" and its element "List`1". The
			// six-character prefix is dropped, and the remaining "[]" is appended to "List<int>".
			if (type.IsGenericType || tickMark != -1)
			{
				// An array, pointer or by-ref type names its element type, followed by its own suffix.
				if (type.HasElementType)
					return Name(type.GetElementType(), wantGenerics) + type.Name.Substring(type.GetElementType().Name.Length);

				string name = tickMark != -1 ? type.Name.Substring(0, tickMark) : type.Name;

				if (wantGenerics == true)
				{
					Type[] types = type.GetGenericArguments();

					// Each argument goes through Parameter, which gives it its keyword spelling
					// and recurses into nested generics.
					return name + "<" + string.Join(", ", Array.ConvertAll<Type, string>(types, item => Helper.Parameter(item))) + ">";
				}

				return name;
			}

			return type.Name;
		}
	}
}
