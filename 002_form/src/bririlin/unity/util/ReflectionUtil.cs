/*
 * Finds types, fields, properties and methods by name at run time, then reads, writes or calls
 * them. Every public entry point uses the private lookups below. A full type name is split to find
 * its assembly, and the type is then resolved with a fallback for nested types. Members are
 * searched among public static members before public instance ones. Field access falls back to a
 * property of the same name when the field path throws. Method lookup matches by name only, by
 * exact argument types or by compatibility, depending on the arguments given.
 */
using System;
using System.Reflection;

namespace bririlin.unity.util
{
    /// <summary>
    /// リフレクションユーティリティ
    /// </summary>
    public static class ReflectionUtil
    {
        /// <summary>
        /// staticメソッドを呼び出して戻り値を返します。
        /// </summary>
        public static T Invoke<T>(string typeFullName, string methodName, object[] args = null)
        {
            // A static call passes null as the receiver. When the method returns void, Invoke
            // yields null, so T must then be a reference or nullable type or the cast throws.
            MethodInfo method = GetMethod(typeFullName, methodName, args);
            return (T)method.Invoke(null, args);
        }

        /// <summary>
        /// インスタンスメソッドを呼び出して戻り値を返します。
        /// </summary>
        public static T Invoke<T>(object obj, string methodName, object[] args = null)
        {
            // obj must be non-null, because its runtime type is the one GetMethod searches.
            MethodInfo method = GetMethod(obj.GetType(), methodName, args);
            return (T)method.Invoke(obj, args);
        }

        /// <summary>
        /// staticメソッドを呼び出します。
        /// </summary>
        public static void Invoke(string typeFullName, string methodName, object[] args = null)
        {
            MethodInfo method = GetMethod(typeFullName, methodName, args);
            method.Invoke(null, args);
        }

        /// <summary>
        /// インスタンスメソッドを呼び出します。
        /// </summary>
        public static void Invoke(object obj, string methodName, object[] args = null)
        {
            MethodInfo method = GetMethod(obj.GetType(), methodName, args);
            method.Invoke(obj, args);
        }

        /// <summary>
        /// staticフィールド(またはプロパティ)に値を設定します。
        /// </summary>
        public static void SetValue(string typeFullName, string fieldName, object value)
        {
            // Any exception in the field path moves on to the property of the same name. This
            // covers a missing field, a type that cannot be found, or a value that SetValue
            // rejects. The exception that escapes is then the one from the property path.
            try
            {
                FieldInfo field = GetField(typeFullName, fieldName);
                field.SetValue(null, value);
            }
            catch
            {
                // The null index argument means a non-indexed property.
                PropertyInfo property = GetProperty(typeFullName, fieldName);
                property.SetValue(null, value, null);
            }
        }

        /// <summary>
        /// staticフィールド(またはプロパティ)の値を取得します。
        /// </summary>
        public static T GetValue<T>(string typeFullName, string fieldName)
        {
            // Same fallback as the setter; a failed cast to T also lands in the catch and is
            // retried as a property.
            try
            {
                FieldInfo field = GetField(typeFullName, fieldName);
                return (T)field.GetValue(null);
            }
            catch
            {
                PropertyInfo property = GetProperty(typeFullName, fieldName);
                return (T)property.GetValue(null, null);
            }
        }

        /// <summary>
        /// インスタンスのフィールド(またはプロパティ)に値を設定します。
        /// </summary>
        public static void SetValue(object obj, string fieldName, object value)
        {
            // Instance form of the same field-then-property fallback; obj must be non-null because
            // its runtime type is searched.
            try
            {
                FieldInfo field = GetField(obj.GetType(), fieldName);
                field.SetValue(obj, value);
            }
            catch
            {
                PropertyInfo property = GetProperty(obj.GetType(), fieldName);
                property.SetValue(obj, value, null);
            }
        }

        /// <summary>
        /// インスタンスのフィールド(またはプロパティ)の値を取得します。
        /// </summary>
        public static T GetValue<T>(object obj, string fieldName)
        {
            try
            {
                FieldInfo field = GetField(obj.GetType(), fieldName);
                return (T)field.GetValue(obj);
            }
            catch
            {
                PropertyInfo property = GetProperty(obj.GetType(), fieldName);
                return (T)property.GetValue(obj, null);
            }
        }

        /// <summary>
        /// 列挙値を取得します。
        /// </summary>
        public static object GetEnum(string typeFullName, int value)
        {
            // value is converted even when no member of the enum has it, e.g. 99 on an enum
            // without 99 yields that number typed as the enum.
            return Enum.ToObject(GetType(typeFullName), value);
        }

        private static FieldInfo GetField(string typeFullName, string fieldName)
        {
            return GetField(GetType(typeFullName), fieldName);
        }

        private static FieldInfo GetField(Type type, string fieldName)
        {
            // Only public fields are found; the static search runs first and the instance search
            // is the fallback.
            FieldInfo field = type.GetField(fieldName, BindingFlags.Static | BindingFlags.Public);
            if (field == null)
            {
                field = type.GetField(fieldName, BindingFlags.Instance | BindingFlags.Public);
            }
            if (field == null)
            {
                throw new Exception("フィールド名が見つかりません:" + type.FullName + "." + fieldName);
            }
            return field;
        }

        private static PropertyInfo GetProperty(string typeFullName, string propertyName)
        {
            return GetProperty(GetType(typeFullName), propertyName);
        }

        private static PropertyInfo GetProperty(Type type, string propertyName)
        {
            PropertyInfo property = type.GetProperty(propertyName, BindingFlags.Static | BindingFlags.Public);
            if (property == null)
            {
                property = type.GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public);
            }
            if (property == null)
            {
                throw new Exception("プロパティ名が見つかりません:" + type.FullName + "." + propertyName);
            }
            return property;
        }

        private static MethodInfo GetMethod(string typeFullName, string methodName, object[] args)
        {
            return GetMethod(GetType(typeFullName), methodName, args);
        }

        /// <summary>
        /// The lookup depends on args. With null args the method is found by name alone. If an
        /// element is null, FindMethod is used, because a null has no type. Otherwise the runtime
        /// types of all elements select the overload. An empty, non-null args array gives an empty
        /// type list, which selects a parameterless overload.
        /// </summary>
        private static MethodInfo GetMethod(Type type, string methodName, object[] args)
        {
            Type[] argTypes = null;
            if (args != null)
            {
                argTypes = new Type[args.Length];
                for (int i = 0; i < argTypes.Length; i++)
                {
                    if (args[i] != null)
                    {
                        argTypes[i] = args[i].GetType();
                    }
                }
            }

            // 「Method(...)」形式の場合は括弧以降を取り除く
            int paren = methodName.LastIndexOf('(');
            // e.g. "Load(string)" becomes "Load"; the text inside the parentheses plays no part in
            // matching.
            if (paren != -1)
            {
                methodName = methodName.Substring(0, paren);
            }

            MethodInfo method = null;
            if (argTypes == null)
            {
                // With a name-only lookup, a name with several public overloads of the same
                // binding makes Type.GetMethod throw AmbiguousMatchException instead of returning
                // null.
                method = type.GetMethod(methodName, BindingFlags.Static | BindingFlags.Public);
                if (method == null)
                {
                    method = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public);
                }
            }
            else if (Array.IndexOf(argTypes, null) != -1)
            {
                method = FindMethod(type, methodName, args);
            }
            else
            {
                // Matches on the runtime argument types among public static and instance methods,
                // e.g. args {1, "a"} looks for a method taking (Int32, String).
                method = type.GetMethod(methodName, argTypes);
            }
            if (method == null)
            {
                throw new Exception("メソッド名が見つかりません:" + type.FullName + "." + methodName);
            }
            return method;
        }

        /// <summary>
        /// Returns the first public method, static or instance, whose name and parameter count
        /// match and whose parameters accept every argument. If several overloads fit, the one
        /// returned depends on the order GetMethods yields, which is not fixed.
        /// </summary>
        private static MethodInfo FindMethod(Type type, string methodName, object[] args)
        {
            foreach (MethodInfo m in type.GetMethods(BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public))
            {
                if (m.Name != methodName)
                {
                    continue;
                }
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length != args.Length)
                {
                    continue;
                }
                bool match = true;
                for (int i = 0; i < ps.Length && match; i++)
                {
                    Type p = ps[i].ParameterType;
                    // A null argument fits a reference type or Nullable<>, e.g. string or int? but
                    // not int; a non-null argument must be an instance of the parameter type.
                    match = args[i] == null
                        ? (!p.IsValueType || Nullable.GetUnderlyingType(p) != null)
                        : p.IsInstanceOfType(args[i]);
                }
                if (match)
                {
                    return m;
                }
            }
            // A null return makes GetMethod throw its not-found exception.
            return null;
        }

        /// <summary>
        /// Tries the name as given, then turns the last remaining '.' into '+' one at a time. It
        /// stops when a type is found or no dot is left. e.g. "App.Outer.Inner" tries
        /// "App.Outer.Inner", then "App.Outer+Inner", then "App+Outer+Inner".
        /// </summary>
        private static Type GetType(string typeFullName)
        {
            // The assembly is fixed by the first name segment before any search, so the type must
            // live in the assembly that segment names.
            Assembly assembly = GetAssembly(typeFullName);
            Type type = null;
            string name = typeFullName;
            while (true)
            {
                type = assembly.GetType(name);
                if (type != null)
                {
                    break;
                }
                // 入れ子クラスの可能性があるので、末尾の「.」を「+」に置き換えて再検索
                int dot = name.LastIndexOf('.');
                if (dot == -1)
                {
                    break;
                }
                name = name.Substring(0, dot) + "+" + name.Substring(dot + 1);
            }
            if (type == null)
            {
                throw new Exception("クラスが見つかりません:" + typeFullName);
            }
            return type;
        }

        private static Assembly GetAssembly(string typeFullName)
        {
            Assembly assembly;
            // The name must contain a dot; otherwise IndexOf returns -1 and Substring throws
            // ArgumentOutOfRangeException. e.g. "Game.Data.Item" gives assembly name "Game".
            string dllName = typeFullName.Substring(0, typeFullName.IndexOf("."));
            if (dllName == "UnityEngine")
            {
                // UnityEngine types are resolved in the assembly that contains
                // UnityEngine.Application, not through Assembly.Load.
                assembly = Assembly.GetAssembly(typeof(UnityEngine.Application));
            }
            else
            {
                // Assembly.Load receives the short assembly name and throws when that assembly
                // cannot be loaded.
                assembly = Assembly.Load(dllName);
            }
            if (assembly == null)
            {
                throw new Exception("DLLが見つかりません:" + dllName);
            }
            return assembly;
        }
    }
}
