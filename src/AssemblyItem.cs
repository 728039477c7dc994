/*
 * Loads a .NET assembly from disk and writes a C# outline of its public types to a .cs file: a
 * banner, an empty namespace block for each namespace prefix, then one skeleton per type. Dump
 * drives the run by writing the banner, then calling DumpNamespace and then DumpTypes, which hands
 * each type to DumpType to pick enum, class, interface or struct output. Class, interface and
 * struct go through WriteType, which asks Query for each member group and writes them with
 * WriteMethod, WriteEvent, WriteProperty and WriteField, recursing through DumpType for nested
 * types. Indentation lives in the Writer's NestedLevel, which each Dump method sets to 1 before
 * writing and back to 0 after.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Windows.Forms;
using System.IO;

namespace xNetBuilder
{
    /// <summary>
    /// An instance built with the Form constructor has no assembly, so IsValid is false and Dump
    /// returns null, but DumpTest still works and uses that form as the owner of its warning box.
    /// </summary>
    public class AssemblyItem
    {
        /// <summary>
        /// Starts empty so FileName and ToString have text even when the path constructor fails
        /// before assigning it.
        /// </summary>
        private string szFileName = "";
        private Form form;
        private Assembly assembly;
        public AssemblyItem(Form form)
        {
            this.form = form;
        }
        /// <summary>
        /// Any failure while loading, such as a bad path or a file that is not an assembly, is
        /// caught and leaves assembly null, which IsValid and Dump check.
        /// </summary>
        public AssemblyItem(string szFileName)
        {
            try
            {
                // Only the stored name is lower-cased and has a "\system32\..\" hop collapsed,
                // e.g. "C:\Windows\System32\..\x.dll" becomes "c:\windows\x.dll"; LoadFrom below
                // still receives the path as passed in.
                this.szFileName = szFileName.ToLower().Replace(@"\system32\..\", @"\");
                this.assembly = Assembly.LoadFrom(szFileName);
            }
            catch (Exception)
            {
                this.assembly = null;
            }
        }
        public bool IsValid()
        {
            if (this.assembly != null) return true;
            return false;
        }
        public string FileName { get { return this.szFileName; } }
        /// <summary>
        /// Writes "event &lt;handler type&gt; &lt;name&gt;;" after looking the event up again by
        /// name on type, taking the handler type from the single parameter of the public add
        /// accessor; an event whose add accessor is not public, or does not take exactly one
        /// parameter, writes nothing.
        /// </summary>
        public void WriteEvent(Writer writer, Type type, EventInfo _event)
        {
            EventInfo _event_info = type.GetEvent(_event.Name);
            if (_event_info != null)
            {
                MethodInfo _event_add_method = _event_info.GetAddMethod();
                if (_event_add_method != null)
                {
                    if (_event_add_method.GetParameters().Length == 1)
                    {
                        string modifier = "", access = "";
                        Helper.MethodDetails(_event_add_method, ref modifier, ref access);

                        ParameterInfo _param = _event_add_method.GetParameters()[0];
                        writer.Append("{0}{1}{2}{3}{4};\r\n", new object[] {
                            access,
                            modifier,
                            "event ",
                            Helper.Name(_param.ParameterType, true) + " ",
                            _event.Name,
                            _param.Name
                        });
                    }
                }
            }
        }
        /// <summary>
        /// Writes one signature line for constructors and methods alike and ignores null; members
        /// of an interface end with ";", all others get an empty " {}" body.
        /// </summary>
        public void WriteMethod(Writer writer, Type parent, MethodBase method)
        {
            string modifier = "", access = "";
            if (method == null)
                return;
            Helper.MethodDetails(method, ref modifier, ref access);

            // A constructor is named after the reflected type and written without a return type.
            string name = method.IsConstructor ? Helper.Name(method.ReflectedType, false) : method.Name;
            string method_args = "";
            string parameters = String.Join(", ", Array.ConvertAll(method.GetParameters(), item => Helper.Parameter(item)));
            string body = parent.IsInterface ? ";" : " {}";

            // Anything that is not a constructor is cast to MethodInfo to read its return type.
            if (method.IsConstructor)
                writer.Append("{0}{1}{2}{3}({4}){5}\r\n", new object[]
                {
                    access, modifier, name, method_args , parameters, body
                });
            else
                writer.Append("{0}{1}{2} {3}{4}({5}){6}\r\n", new object[]
                {
                    access, modifier, Helper.ReturnType(((MethodInfo)method).ReturnType), name, method_args , parameters, body
                });
        }
        /// <summary>
        /// Access, modifier and any constant value come from Helper.FieldDetails; a null or empty
        /// value goes straight to the plain "&lt;access&gt;&lt;modifier&gt;&lt;type&gt;
        /// &lt;name&gt;;" form.
        /// </summary>
        public void WriteField(Writer writer, Type type, FieldInfo field)
        {
            object value = null;
            string modifier = "", access = "";
            Helper.FieldDetails(field, ref modifier, ref access, ref value);
            if (value != null && value.ToString().Length > 0)
            {
                object field_value = Helper.FieldValue(field.FieldType, value);
                field_value = null;
                if (field_value != null)
                {
                    writer.Append("{0}{1}{2} {3} = {4};\r\n", new object[]
                    {
                        access,
                        modifier,
                        Helper.ReturnType(field.FieldType),
                        field.Name,
                        field_value
                    });
                }
                else
                {
                    writer.Append("{0}{1}{2} {3};\r\n", new object[]
                    {
                        access,
                        modifier,
                        Helper.ReturnType(field.FieldType),
                        field.Name
                    });
                }
            }
            else
            {
                writer.Append("{0}{1}{2} {3};\r\n", new object[]
                {
                    access,
                    modifier,
                    Helper.ReturnType(field.FieldType),
                    field.Name
                });
            }
        }
        /// <summary>
        /// Writes a property as "&lt;access&gt;&lt;modifier&gt;&lt;type&gt; &lt;name&gt; { get;
        /// set; }", listing get and set only for the accessors the property has, whatever their
        /// accessibility.
        /// </summary>
        public void WriteProperty(Writer writer, Type type, PropertyInfo property)
        {
            string modifier = "", access = "";
            Helper.PropertyDetails(property, ref modifier, ref access);

            string param = "";
            // For a nested property type the declaring type's name and a dot are put first;
            // generic declaring types are left out because their reflection name carries a
            // backtick and arity, such as "List`1", which is not C#.
            if (property.PropertyType.IsNested && !type.Name.Contains("`"))
            {
                param = type.Name + ".";
            }

            writer.Append("{0}{1}{2}{3} {4}", new object[]
            {
                access,
                modifier,
                param,
                Helper.ReturnType(property.PropertyType),
                property.Name
            });
            // The braces are written doubled, the same escaping used in the Append format strings.
            writer.Write(" {{ ");
            if (property.CanRead) writer.Write("get; ");
            if (property.CanWrite) writer.Write("set; ");
            writer.Write("}}\r\n");
        }
        /// <summary>
        /// Writes a type header and then one commented section per member group, in the fixed order
        /// constructors, methods, events, properties, fields, extensions, nested types. A group
        /// whose query is empty writes neither heading nor blank line, and every group except
        /// constructors is sorted by name.
        /// </summary>
        public void WriteType(Writer writer, Type type, string keyword)
        {
            // base types
            string basetype = "";
            // BaseType is null for interfaces and for System.Object, so those get no base list at
            // all, not even their interfaces; otherwise every interface from GetInterfaces follows
            // the base type, inherited ones included.
            if (type.BaseType != null)
            {
                basetype = " : " + Helper.Name(type.BaseType, true);
                Type[] interfaces = type.GetInterfaces();
                if (interfaces != null && interfaces.Length > 0)
                {
                    foreach (Type item in interfaces)
                    {
                        basetype += ", " + Helper.Name(item, true);
                    }
                }
            }

            // print definition
            writer.Append("{0} {1} {2}{3}\r\n", new object[]
            {
                Helper.Attributes(type),
                keyword,
                Helper.Name(type, true),
                basetype
            });
            writer.Append("{{\r\n");
            // Members go one level deeper than the header; the level is lowered again before the
            // closing brace.
            writer.NestedLevel++;


            // print constructors
            IEnumerable<ConstructorInfo> constructors = Query.Constructors(type);
            // Count() runs the query once and the loop runs it again, so IsVisible is evaluated
            // twice for each member.
            if (constructors.Count() > 0)
            {
                writer.Append("// Constructors\r\n");
                foreach (var item in constructors)
                {
                    WriteMethod(writer, type, item);
                }
                writer.NewLine();
            }

            // print methods
            IEnumerable<MethodInfo> methods = Query.Methods(type);
            if (methods.Count() > 0)
            {
                writer.Append("// Methods\r\n");
                foreach (var item in (from item in methods orderby item.Name select item))
                {
                    WriteMethod(writer, type, item);
                }
                writer.NewLine();
            }


            // print events
            IEnumerable<EventInfo> events = Query.Events(type);
            if (events.Count() > 0)
            {
                writer.Append("// Events\r\n");
                foreach (var item in (from item in events orderby item.Name select item))
                {
                    WriteEvent(writer, type, item);
                }
                writer.NewLine();
            }


            // print properties
            IEnumerable<PropertyInfo> properties = Query.Properties(type);
            if (properties.Count() > 0)
            {
                writer.Append("// Properties\r\n");
                foreach (var item in (from item in properties orderby item.Name select item))
                {
                    WriteProperty(writer, type, item);
                }
                writer.NewLine();
            }


            // print fields
            IEnumerable<FieldInfo> fields = Query.Fields(type);
            if (fields.Count() > 0)
            {
                writer.Append("// Fields\r\n");
                foreach (var item in (from item in fields orderby item.Name select item))
                {
                    WriteField(writer, type, item);
                }
                writer.NewLine();
            }


            // print extension functions
            IEnumerable<MethodInfo> extensions = Query.ExtensionMethods(type);
            if (extensions.Count() > 0)
            {
                writer.Append("// Extensions\r\n");
                foreach (var item in (from item in extensions orderby item.Name select item))
                {
                    WriteMethod(writer, type, item);
                }
                writer.NewLine();
            }


            // Print Nested Items
            IEnumerable<Type> nested = Query.NestedTypes(type);
            if (nested.Count() > 0)
            {
                // Nested types are dumped with DumpType into a separate in-memory StreamWriter;
                // the buffer is flushed first so its Length is accurate, and the heading and copy
                // are written only when it holds text.
                using (MemoryStream memory = new MemoryStream())
                using (StreamWriter stream = new StreamWriter(memory))
                {
                    foreach (var item in (from item in nested orderby item.Name select item))
                    {
                        DumpType(stream, item, Scope.Nested);
                    }
                    stream.Flush();
                    if (memory.Length > 0)
                    {
                        writer.Append("// Nested Items\r\n");
                        // The nested Dump call already indented its output starting from its own
                        // level 1, so this writer's level is lowered by one just for the copy and
                        // restored after.
                        writer.NestedLevel--;
                        writer.Append(memory);
                        writer.NestedLevel++;
                        writer.NewLine();
                    }
                }
            }

            writer.CleanNewLine();
            writer.NestedLevel--;
            writer.Append("}}\r\n");
        }
        /// <summary>
        /// Writes one empty "namespace X { }" block for every distinct prefix of every namespace
        /// found, e.g. types in A.B.C and A.D give blocks A, A.B, A.B.C and A.D. The dictionary
        /// serves only as a set of names, and Query.Namespaces already drops types without a
        /// namespace, so Split never sees null.
        /// </summary>
        public void DumpNamespace(StreamWriter sw)
        {
            string szNamespaceText = "";
            Dictionary<string, object> seen = new Dictionary<string, object>();
            foreach (Type item in Query.Namespaces(assembly))
            {
                string name = "";
                foreach (string segment in item.Namespace.Split('.'))
                {
                    if (name.Length > 0) name += ".";
                    name += segment;
                    if (!seen.ContainsKey(name))
                        seen.Add(name, null);
                }
            }
            // Keys are sorted with the default string comparer, so a parent namespace always comes
            // right before its children.
            foreach (string item in (from item in seen.Keys orderby item select item))
            {
                szNamespaceText += string.Format("namespace {0}\r\n{{\r\n}}\r\n", item);
            }
            sw.Write(szNamespaceText);
        }

        /// <summary>
        /// Sort key for enum members: the raw constant as an Int32, or 0 when the field is null,
        /// has no constant, or its text does not parse, e.g. a uint value of 3000000000 gives 0 and
        /// sorts among the zeros.
        /// </summary>
        private static int TryToParse(FieldInfo field)
        {
            if (field == null) return 0;
            if (field.GetRawConstantValue() == null) return 0;
            int ret;
            if (!Int32.TryParse(field.GetRawConstantValue().ToString(), out ret))
                return 0;
            return ret;
        }
        /// <summary>
        /// Always writes "public enum Name" with members in TryToParse order as "Name = value,",
        /// and a bare "Name," when the value is null or has empty text.
        /// </summary>
        public void DumpEnum(StreamWriter sw, Type type, Scope scope)
        {
            using (Writer writer = new Writer(sw, type, scope))
            {
                writer.NestedLevel = 1;
                writer.Append("public enum {0}\r\n", new object[] { Helper.Name(type, false) });
                writer.Append("{{\r\n");
                // Query.Fields reads only static fields, so the enum's instance backing field is
                // not listed, only its named values.
                var fields = Query.Fields(type);
                writer.NestedLevel += 1;
                // OrderBy is stable, so members sharing a key, such as several unparsable values
                // at 0, keep reflection order.
                foreach (var item in (from item in fields orderby TryToParse(item) select item))
                {
                    object value = item.GetRawConstantValue();
                    if (value != null && value.ToString().Length > 0)
                    {
                        writer.Append("{0} = {1},\r\n", new object[] {
                            item.Name,
                            value.ToString()
                        });
                    }
                    else
                    {
                        writer.Append("{0},\r\n", new object[] { item.Name });
                    }
                }

                writer.NestedLevel--;
                writer.Append("}}\r\n");
                writer.NestedLevel = 0;
            }
        }
        /// <summary>
        /// DumpClass, DumpInterface and DumpStructure differ only in the keyword passed to
        /// WriteType; each wraps the StreamWriter in a Writer for the given type and scope and
        /// starts at level 1.
        /// </summary>
        public void DumpClass(StreamWriter sw, Type type, Scope scope)
        {
            using (Writer writer = new Writer(sw, type, scope))
            {
                writer.NestedLevel = 1;
                WriteType(writer, type, "class");
                writer.NestedLevel = 0;
            }
        }
        public void DumpInterface(StreamWriter sw, Type type, Scope scope)
        {
            using (Writer writer = new Writer(sw, type, scope))
            {
                writer.NestedLevel = 1;
                WriteType(writer, type, "interface");
                writer.NestedLevel = 0;
            }
        }
        public void DumpStructure(StreamWriter sw, Type type, Scope scope)
        {
            using (Writer writer = new Writer(sw, type, scope))
            {
                writer.NestedLevel = 1;
                WriteType(writer, type, "struct");
                writer.NestedLevel = 0;
            }
        }
        /// <summary>
        /// Enums are tested before the value-type check because enums are value types too;
        /// delegates, being classes, come out as classes, and primitive value types are not
        /// written.
        /// </summary>
        public void DumpType(StreamWriter sw, Type type, Scope scope)
        {
            if (type.IsEnum) { DumpEnum(sw, type, scope); return; }
            if (type.IsClass) { DumpClass(sw, type, scope); return; }
            if (type.IsInterface) { DumpInterface(sw, type, scope); return; }
            if (type.IsValueType && !type.IsPrimitive) { DumpStructure(sw, type, scope); return; }
        }
        /// <summary>
        /// Types are sorted by namespace, and progress is called once after each type is written.
        /// </summary>
        public void DumpTypes(StreamWriter sw, ProgressIndicator progress, Scope scope)
        {
            foreach (var type in (from item in Query.Types(assembly) orderby item.Namespace select item))
            {
                DumpType(sw, type, scope);
                progress(this, null);
            }
        }

        /// <summary>
        /// Writes a banner and the skeleton of LinkedListNode&lt;string&gt; to DumpTest.cs without
        /// using the loaded assembly. The directory is joined by plain concatenation, so "C:\out"
        /// gives "C:\outDumpTest.cs" and it needs a trailing separator. Returns the path on success
        /// and "" after a reported error; opening the file happens outside the try, so a failure
        /// there reaches the caller.
        /// </summary>
        public string DumpTest(string strDirectory, ProgressIndicator progress)
        {
            string szFileName = strDirectory + "DumpTest.cs";
            using (StreamWriter sw = new StreamWriter(szFileName, false))
            {
                try
                {
                    Assembly myAssembly = Assembly.GetExecutingAssembly();
                    sw.Write(String.Format("//--       Name: {0}\r\n", "Dump Test"));
                    sw.Write(String.Format("//--   Location: {0}\r\n", strDirectory));
                    // The runtime version shown is that of the running program, not of the type
                    // being dumped.
                    sw.Write(String.Format("//--    Version: {0}\r\n", myAssembly.ImageRuntimeVersion));
                    sw.Write(String.Format("//-- Created By: Zeus IDE\r\n\r\n"));

                    LinkedListNode<string> node = new LinkedListNode<string>("Test");
                    DumpType(sw, node.GetType(), Scope.Normal);
                }
                catch (Exception ex)
                {
                    string error = "Unexpected error exporting assembly file: " +
                        szFileName + "\n\nReason: " + ex.Message;
                    MessageBoxCentered.Show(form, error, Application.ProductName,
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return "";
                }
            }
            return szFileName;
        }

        /// <summary>
        /// Returns only "&lt;AssemblyName&gt;.cs", not the full path, e.g. "C:\out\" with assembly
        /// Foo writes C:\out\Foo.cs and returns "Foo.cs"; returns null when the assembly did not
        /// load or the dump failed. Progress is called once before and once after the namespaces
        /// and then once per type, so n types give n + 2 calls.
        /// </summary>
        public string Dump(string szDirectory, ProgressIndicator progress)
        {
            if (!IsValid())return null;

            string szAssemblyName = assembly.GetName().Name;
            string szFileName = szAssemblyName + ".cs";
            string szFullPath = szDirectory + szFileName;
            // Opened outside the try, so a failure to create the file reaches the caller; the
            // finally closes it on both paths, leaving any partial output on disk after an error.
            StreamWriter sw = new StreamWriter(szFullPath, false);
            try
            {
                // Banner
                sw.Write(String.Format("//--       Name: {0}\r\n", assembly.FullName));
                sw.Write(String.Format("//--   Location: {0}\r\n", assembly.Location));
                sw.Write(String.Format("//--    Version: {0}\r\n", assembly.ImageRuntimeVersion));
                sw.Write(String.Format("//-- Created By: Zeus IDE\r\n\r\n"));

                // Namespaces
                progress(this, null);
                DumpNamespace(sw);
                progress(this, null);

                // Items
                DumpTypes(sw, progress, Scope.Normal);
            }
            catch (Exception ex)
            {
                string error = "Unexpected error exporting assembly file: " +
                    szFullPath + "\n\nReason: " + ex.Message;
                // GetTypes throws ReflectionTypeLoadException when some types cannot be loaded;
                // its loader messages are grouped by text so each distinct message is listed once,
                // followed by a blank line.
                if (ex is ReflectionTypeLoadException)
                {
                    ReflectionTypeLoadException type_ex = ex as ReflectionTypeLoadException;

                    string exceptions = "";
                    foreach (var item in (from i in type_ex.LoaderExceptions group i by i.Message into grp select grp))
                    {
                        exceptions += item.FirstOrDefault().Message;
                        exceptions += "\n";
                        exceptions += "\n";
                    }
                    if (exceptions.Length > 0)
                    {
                        error += "\n\nLoader Exceptions\n";
                        error += "------------------------------------------------------------------------\n";
                        error += exceptions;
                    }
                }
                MessageBoxCentered.Show(form, error, Application.ProductName,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return null;
            }
            finally
            {
                sw.Close();
            }
            return szFileName;
        }

        /// <summary>
        /// Shows the assembly's simple name, or "Broken: " with the stored lower-cased path when
        /// loading failed.
        /// </summary>
        public override string ToString()
        {
            if (assembly == null)
                return "Broken: " + szFileName;
            return assembly.GetName().Name;
        }
    }
}
