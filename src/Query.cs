/*
 * Decides which types and members of an assembly are exported by the dump. Most queries read
 * declared members with binding flags that include public and non-public, instance and static,
 * then filter them through IsVisible, which depends on the static ExportPrivate switch shared by
 * every caller. Types and Namespaces keep only public visible types, and Methods and
 * ExtensionMethods split a type's methods on ExtensionAttribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace xNetBuilder
{
    public static class Query
    {
        /// <summary>
        /// Defaults to true, under which IsVisible passes every member of any type that clears its
        /// type checks.
        /// </summary>
        private static bool exportPrivate = true;
        public static bool ExportPrivate { get { return exportPrivate; } set { exportPrivate = value; } }
        static BindingFlags flags =
            BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        static BindingFlags flagsEnum =
            BindingFlags.DeclaredOnly | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// Judges the declaring type first: enums always pass, and non-public types fail.
        /// IsNotPublic holds only for top-level types, so members of a nested private type are not
        /// stopped here. After the ExportPrivate shortcut each member kind has its own rule, and
        /// any kind not listed falls through to false.
        /// </summary>
        static bool IsVisible(Type type, Object obj)
        {
            if (type.IsEnum) return true;

            if (type.IsInterface && obj == null) return true;
            if (type.IsNotPublic) return false;

            if (ExportPrivate)
                return true;

            if (obj != null)
            {
                if (obj as PropertyInfo != null)
                {
                    PropertyInfo _prop = (obj as PropertyInfo);
                    // Accessor lookup order is public getter, any getter, public setter, any
                    // setter, and the first one found decides.
                    MethodInfo _prop_method = _prop.CanRead ? _prop.GetGetMethod() : null;
                    _prop_method = _prop_method == null ? _prop.GetGetMethod(true) : _prop_method;
                    _prop_method = _prop_method == null ? _prop.GetSetMethod() : _prop_method;
                    _prop_method = _prop_method == null ? _prop.GetSetMethod(true) : _prop_method;

                    if (_prop_method != null)
                    {
                        // Compiler-generated accessors carry the special-name flag, so a found
                        // accessor that is not public returns false, and the property-type test
                        // below is reached only when no accessor is found.
                        if (_prop_method.IsPublic) return true;
                        if (_prop_method.IsPrivate) return false;
                        if (_prop_method.IsSpecialName) return false;
                        if (_prop_method.IsFamily) return false;
                    }

                    Type typeDesc = _prop.PropertyType;
                    if (typeDesc != null)
                    {
                        if (typeDesc.IsPublic || typeDesc.IsNestedPublic) return true;
                        return false;
                    }
                    return true;
                }
                if (obj as EventInfo != null) return true;
                if (obj as ConstructorInfo != null)
                {
                    ConstructorInfo _ctor = (obj as ConstructorInfo);
                    // Constructors carry the special-name flag, so only public ones pass.
                    if (_ctor.IsPublic) return true;
                    if (!_ctor.IsPrivate && !_ctor.IsAssembly && !_ctor.IsFamily && !_ctor.IsSpecialName) return true;
                    return false;
                }
                if (obj as MethodInfo != null)
                {
                    MethodInfo _method = (obj as MethodInfo);
                    // Public special-name methods such as operators and property accessors fail
                    // both tests; protected internal methods pass the second, since that access is
                    // neither exactly assembly nor exactly family.
                    if (_method.IsPublic && !_method.IsSpecialName) return true;
                    if (!_method.IsPrivate && !_method.IsAssembly && !_method.IsFamily && !_method.IsSpecialName) return true;
                    return false;
                }
                if (obj as FieldInfo != null)
                {
                    FieldInfo _field = (obj as FieldInfo);
                    // As for methods, protected internal fields pass the second test.
                    if (_field.IsPublic && !_field.IsSpecialName) return true;
                    if (!_field.IsPrivate && !_field.IsAssembly && !_field.IsFamily && !_field.IsSpecialName) return true;
                    return false;
                }
            }
            return false;
        }


        public static IEnumerable<Type> Namespaces(Assembly assembly)
        {
            // IsPublic holds only for top-level public types, so nested types never appear here or
            // in Types and reach the output only through NestedTypes.
            return assembly.GetTypes().Where(type => (type.IsPublic && type.IsVisible && (type.Namespace != null && type.Namespace.Length > 0)));
        }
        public static IEnumerable<Type> Types(Assembly assembly)
        {
            return assembly.GetTypes().Where(type => type.IsPublic && type.IsVisible);
        }
        public static IEnumerable<ConstructorInfo> Constructors(Type type)
        {
            // The Static flag also returns the static type initializer, which is kept only when
            // ExportPrivate is on.
            return type.GetConstructors(flags).Where(method => (method.IsConstructor && IsVisible(type, method)));
        }
        public static IEnumerable<EventInfo> Events(Type type)
        {
            return type.GetEvents(flags).Where(item => IsVisible(type, item));
        }
        public static IEnumerable<FieldInfo> Fields(Type type)
        {
            // Uses the static-only flags, so instance fields of classes and structs are never
            // listed, only static fields and constants.
            return type.GetFields(flagsEnum).Where(field => IsVisible(type, field));
        }
        public static IEnumerable<MethodInfo> ExtensionMethods(Type type)
        {
            return type.GetMethods(flags).Where(method => (IsVisible(type, method) && method.IsDefined(typeof(ExtensionAttribute), false)));
        }
        /// <summary>
        /// The complement of ExtensionMethods, so each declared method lands in exactly one of the
        /// two lists.
        /// </summary>
        public static IEnumerable<MethodInfo> Methods(Type type)
        {
            return type.GetMethods(flags).Where(method => (IsVisible(type, method) && !method.IsDefined(typeof(ExtensionAttribute), false)));
        }
        public static IEnumerable<Type> NestedTypes(Type type)
        {
            // GetNestedTypes without flags returns only public nested types, and the result skips
            // IsVisible.
            return type.GetNestedTypes();
        }
        public static IEnumerable<PropertyInfo> Properties(Type type)
        {
            return type.GetProperties(flags).Where(item => IsVisible(type, item));
        }
    }
}
