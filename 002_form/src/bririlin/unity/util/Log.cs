/*
 * Static logging front end over the Unity console with an optional listener and a draw-call
 * counter. Text goes to the console only when Config.PRINT and GameDefines.ShowLog are both set,
 * while Error also forwards to the registered listener regardless of those switches. Exceptions
 * are shortened to a type-name prefix by GetThrowableName and GetThrowableLog. Draw-call counts
 * are collected per label between StartLogDrawCall and EndLogDrawCall.
 */
using System;
using java.lang;
using bririlin.unity.graphics;
using bririlin.unity.ui;
using System.Collections.Generic;
using bririlin.common.cfg;

namespace bririlin.unity.util {
	public class Log {
		protected static LogListener listener_ = null;
		internal static bool IsLoggingDrawCall = false;
		private static Dictionary<String, int> drawCallLog_ = new Dictionary<String, int>();
	
		private Log(){
		}
		
		public static void Print(String text){
			if(Config.PRINT) DebugLog(text);
		}
		
		/// <summary>
		/// Behaves the same as Print; no line break is added.
		/// </summary>
		public static void Println(String text){
			if(Config.PRINT) DebugLog(text);
		}

		public static String Info(String text, Exception t = null){
			text = GetThrowableLog(text,t);
			if(Config.PRINT) {
				if(text != null) DebugLog(text);
				// The exception object is logged even when GameDefines.ShowLog is off, since only
				// DebugLog checks that switch.
				if(t != null) UnityEngine.Debug.Log(t);
			}
			return text != null ? text : string.Empty;
		}

		public static String Info(Exception t){
			if(Config.PRINT && t != null) UnityEngine.Debug.Log(t);
			return string.Empty;
		}
		
		public static String Error(String text, Exception t = null){
			text = GetThrowableLog(text,t);
			if(Config.PRINT) {
				if(text != null) DebugLog(text);
				if(t != null) UnityEngine.Debug.Log(t);
			}
			// The listener receives the prefixed text, which is null when both arguments are null.
			if(listener_ != null) listener_.OnRecvLog(text);
			
			return text != null ? text : string.Empty;
		}
		
		public static String Error(Exception t){
			if(Config.PRINT && t != null) UnityEngine.Debug.Log(t);
			if(listener_ != null) listener_.OnRecvLog(t.ToString());
			return string.Empty;
		}

		private static void DebugLog(String text) {
			if(GameDefines.ShowLog) UnityEngine.Debug.Log(text);
		}

		public static void SetListener(LogListener listener) {
			listener_ = listener;
		}
		
		protected static String GetThrowableName(Exception t){
			if(t == null) return string.Empty;

			Type cls = t.GetType();
			String name = cls.Name;
			
			try{
				// Strips any dotted prefix, then a trailing "Exception" and "Error", so
				// NullReferenceException becomes "NullReference" and IOException becomes "IO"; on
				// any failure the unmodified type name is returned.
				int last = name.LastIndexOf('.');
				if(last != -1) name = name.Substring(last+1);
				if(name.EndsWith("Exception")) name = name.Substring(0,StringEx.Length(name) - StringEx.Length("Exception"));
				if(name.EndsWith("Error")) name = name.Substring(0,StringEx.Length(name) - StringEx.Length("Error"));
				return name;
			} catch(Exception){
				return cls.Name;
			}
		}
		
		protected static String GetThrowableLog(String text, Exception t)
		{
			if(t != null){
				String name = GetThrowableName(t);
				
				// Result is "Name:text", just the name when text is null, or text unchanged when
				// there is no exception.
				if(text == null) text = name;
				else text = name + ":" + text;
			}
			
			return text;
		}
		
		public static void StartLogDrawCall() {
			drawCallLog_.Clear();
			IsLoggingDrawCall = true;
		}
		
		internal static Dictionary<String, int> EndLogDrawCall() {
			IsLoggingDrawCall = false;
			// Returns the live dictionary, not a copy, so the next StartLogDrawCall clears what
			// the caller holds.
			return drawCallLog_;
		}
		
		internal static void AddLogDrawCall(Image image, int count = 1) {
			string text = "null";
			if(image != null) text = image.GetName();
			if(text == null || text.Length <= 0) text = "unknown";
			AddLogDrawCall(text, count);
		}
		
		/// <summary>
		/// Label is the render queue and shader name, plus " : " and the image name, or "unknown",
		/// when an image is attached.
		/// </summary>
		internal static void AddLogDrawCall(Material material, int count = 1) {
			string text = "null";
			if(material != null) {
				text = material.RenderQueue + " " + material.GetShader().name;
				if(material.GetImage() != null) {
					var name = material.GetImage().GetName();
					text += " : ";
					if(name == null || name.Length <= 0) {
						text += "unknown";
					}
					else {
						text += name;
					}
				}
			}
			AddLogDrawCall(text, count);
		}
		
		/// <summary>
		/// Adds to the running count for the label, starting it at count on first use; this does
		/// not consult IsLoggingDrawCall.
		/// </summary>
		internal static void AddLogDrawCall(string name, int count = 1) {
			if(name == null) return;
			if(drawCallLog_.ContainsKey(name)) drawCallLog_[name] += count;
			else drawCallLog_[name] = count;
		}
	}
}
