/*
 * Describes one deferred loading job and runs it: either filling a ResourceManager field from a
 * stored record or a resource directory, or calling a named callback with its name.
 */
using System;
using System.Reflection;
using bririlin.unity.ui;
using bririlin.unity.io;

namespace bririlin.unity.util {
	public class LoadTask {
		public delegate void TaskMethod(String name);
		
		internal enum States {
			None,
			Loading,
			Complete,
			Failure
		}
		
		internal Object			Object = null;
		internal String			Name = null;
		internal FieldInfo		FieldInfo = null;
		internal String			ResDirectory = null;
		internal TaskMethod		Method = null;
		internal int			ResRecord = -1;
		internal ResourceManager Resource = null;

		internal States			state_ = States.None;
		internal Exception		error_ = null;
		
		/// <summary>
		/// A ResRecord other than -1 selects loading from a record; the directory constructor
		/// leaves it at -1.
		/// </summary>
		internal LoadTask(FieldInfo fieldInfo, int resRecord, Object obj = null, ResourceManager res = null) {
			Object = obj;
			FieldInfo = fieldInfo;
			ResRecord = resRecord;
			Resource = res;
		}
		
		internal LoadTask(FieldInfo fieldInfo, String resDirectory, Object obj = null, ResourceManager res = null) {
			Object = obj;
			FieldInfo = fieldInfo;
			ResDirectory = resDirectory;
			Resource = res;
		}
		
		internal LoadTask(TaskMethod method, String name) {
			Name = name;
			Method = method;
		}

		internal void Execute() {
			ResourceManager res = Resource;
			if(res == null) res = new ResourceManager(null, null, null, null, null, null, null);
			
			if(FieldInfo != null) {
				// Static fields are read and written with a null target; a field that already
				// holds a value is left alone, so running the task again does not reload it.
				Object obj = FieldInfo.IsStatic ? null : Object;
				if(FieldInfo.GetValue(obj) != null) return;
				
				if(ResRecord != -1) res.Load(RecordStore.ReadRecord(1, ResRecord), 3);
				else res.Load(ResDirectory, 3);
				FieldInfo.SetValue(obj, res);
			} else if(Method != null) {
				Method(Name);
			}
		}
	}
}
