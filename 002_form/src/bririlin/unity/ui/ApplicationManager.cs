using System;
using System.Collections.Generic;
using System.Reflection;

namespace bririlin.unity.ui {
	/// <summary>
	/// The application packages the player runs. This build holds one package, the root one
	/// (this assembly). Its static fields can be kept once and put back later, so the package
	/// starts again from the same state when it is booted again.
	/// </summary>
	public static class ApplicationManager {
		private static Dictionary<Assembly, Dictionary<FieldInfo, object>> backups_ = new Dictionary<Assembly, Dictionary<FieldInfo, object>>();

		/// <summary>The running package's assembly.</summary>
		public static Assembly Current {
			get { return typeof(ApplicationManager).Assembly; }
		}

		public static string currentAssemblyName {
			get { return Current.GetName().Name; }
		}

		/// <summary>Whether the running package is the root one; this build runs only the root package.</summary>
		public static bool IsRootApplication {
			get { return true; }
		}

		public static bool CheckBackupedStaticFields(Assembly assembly) {
			return backups_.ContainsKey(assembly);
		}

		/// <summary>Keeps the values of the assembly's writable static fields.</summary>
		public static void BackupStaticFields(Assembly assembly) {
			Dictionary<FieldInfo, object> values = new Dictionary<FieldInfo, object>();
			foreach (Type t in assembly.GetTypes()) {
				if (t.IsGenericTypeDefinition) {
					continue;
				}
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsLiteral || f.IsInitOnly) {
						continue;
					}
					values[f] = f.GetValue(null);
				}
			}
			backups_[assembly] = values;
		}

		/// <summary>Puts back the static field values kept by BackupStaticFields.</summary>
		public static void RestoreStaticFields(Assembly assembly) {
			Dictionary<FieldInfo, object> values;
			if (!backups_.TryGetValue(assembly, out values)) {
				return;
			}
			foreach (KeyValuePair<FieldInfo, object> kv in values) {
				kv.Key.SetValue(null, kv.Value);
			}
		}

		/// <summary>Starts a package (null: the root one) by loading its first scene again.</summary>
		public static void Boot(string name) {
			UnityEngine.Application.LoadLevel(0);
		}
	}
}
