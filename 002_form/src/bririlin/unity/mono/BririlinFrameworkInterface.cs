/*
 * Gives a MonoBehaviour type one named scene GameObject. Instantiate finds or creates a GameObject
 * named after the type, with any Bririlin...Interface wrapper removed, and adds the component.
 * GetInstance and Exist look the object up again by that name. OnCreate runs at most once per
 * component: outside the editor it reads name=value lines from a Resources text asset named after
 * the concrete type into non-public fields, then calls Init. Fields tagged with
 * BririlinFrameworkFieldAttribute are copied into public properties of the same name, in Init when
 * OnCreate is true and in Start otherwise.
 */
using UnityEngine;
using bririlin.unity.mono;

namespace bririlin.unity.mono {
	public class InterfaceBase<Interface> : MonoBehaviour where Interface : MonoBehaviour
	{
		/// <summary>
		/// Set by OnCreate so the asset load and Init run at most once per component.
		/// </summary>
		bool initialized_ = false;

		public InterfaceBase() : base()
		{
		}
		protected static global::bririlin.unity.ui.IApplication App {
			get {
				return global::bririlin.unity.ui.IApplication.GetCurrentApp ();
			}
		}
		/// <summary>
		/// Strips the Bririlin...Interface wrapper, so BririlinSoundInterface gives "Sound"; other
		/// type names are used unchanged.
		/// </summary>
		static string Name
		{
			get
			{
				string rt = typeof(Interface).Name;

				// Only the first match is used and the pattern is not anchored, so a name such as
				// XBririlinAInterfaceY also yields "A".
				global::System.Text.RegularExpressions.Match m = global::System.Text.RegularExpressions.Regex.Match(rt, "Bririlin([a-zA-Z0-9]+)Interface");
				if (m.Success) {
					rt = m.Groups[1].Value;
				}

				return rt;
			}
		}
		/// <summary>
		/// Returns the object that GameObject.Find locates by Name, without adding anything, even
		/// if that object lacks the component. Only a newly created object gets the Interface
		/// component. Find only sees active objects, so an inactive object of that name leads to a
		/// second one being created.
		/// </summary>
		public static GameObject Instantiate()
		{
			GameObject go = null;

			// Types whose full name contains "framework" (case-sensitive) are parented under a
			// shared "BririlinFramework" root, created on first use.
			if (typeof(Interface).FullName.Contains("framework")) {
				string name = "BririlinFramework";
				go = GameObject.Find(name);
				if (go == null) {
					go = new GameObject(name);
				}
			}

			GameObject instance = GameObject.Find(InterfaceBase<Interface>.Name);
			if (instance == null) {
				instance = new GameObject(InterfaceBase<Interface>.Name);

				if (go != null) {
					instance.transform.parent = go.transform;
				}
				instance.AddComponent<Interface>();
			}
			return instance;
		}
 		/// <summary>
 		/// True when an active GameObject named Name exists; the component itself is not checked.
 		/// </summary>
 		static internal bool Exist() {
			return GameObject.Find (InterfaceBase<Interface>.Name) != null;
		}
		/// <summary>
		/// Each asset line has the form name = value, e.g. "speed_ = 2.5" sets a non-public float
		/// field speed_ to 2.5.
		/// </summary>
		internal void OnCreate()
		{
			if (initialized_) {
				return;
			}
			initialized_ = true;

			// In the editor the asset is skipped and only Init runs.
			if (!bririlin.common.cfg.Config.UNITY_EDITOR) {
				string name = "SerializedObjects/" + this.GetType().Name;
				TextAsset textAsset_ = null;
				try{
					textAsset_ = Resources.Load(name) as TextAsset;
					if(textAsset_ != null){
						string[] lines = textAsset_.text.Split('\n');
						foreach (string line in lines) {
							try{
								// Each line has its own try, so a bad line is logged and the rest
								// still load. A line with no '=' makes IndexOf return -1 and
								// Substring throw, which includes an empty last line after a
								// trailing newline. Trim removes any '\r' left by splitting on
								// '\n'.
								int eq = line.IndexOf('=');
								string field_name = line.Substring(0, eq).Trim();
								string field_value = line.Substring(eq+1).Trim();

								// Only non-public instance fields are searched, so a public field
								// name gives null and the line ends in the per-line catch.
								global::System.Reflection.FieldInfo fi = this.GetType().GetField(field_name, global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance);
								if(fi.FieldType == typeof(int)){
									fi.SetValue(this, int.Parse(field_value));
								}
								if(fi.FieldType == typeof(long)){
									fi.SetValue(this, long.Parse(field_value));
								}
								if(fi.FieldType == typeof(float)){
									fi.SetValue(this, float.Parse(field_value));
								}
								if(fi.FieldType == typeof(double)){
									fi.SetValue(this, double.Parse(field_value));
								}
								if(fi.FieldType == typeof(bool)){
									fi.SetValue(this, bool.Parse(field_value));
								}
								if(fi.FieldType == typeof(string)){
									fi.SetValue(this, field_value);
								}
								if(fi.FieldType == typeof(Rect)){
									// The value must give x, y, width and height in that order as
									// unsigned decimals, e.g. "(x:1.00, y:2.00, width:3.00,
									// height:4.00)" becomes Rect(1, 2, 3, 4).
									global::System.Text.RegularExpressions.Match match = global::System.Text.RegularExpressions.Regex.Match(field_value, "x\\s*:\\s*([0-9.]+).*y\\s*:\\s*([0-9.]+).*width\\s*:\\s*([0-9.]+).*height\\s*:\\s*([0-9.]+)");
									fi.SetValue(this, new Rect(float.Parse(match.Groups[1].Value), float.Parse(match.Groups[2].Value), float.Parse(match.Groups[3].Value), float.Parse(match.Groups[4].Value)));
								}
								// Throwing here sends the line to the per-line catch, which logs
								// it and moves on.
								if(fi.FieldType == typeof(Bounds)){
									throw new global::System.Exception ("un suppoerted type");
								}
								if (fi.FieldType == typeof(Color))
								{
									// Colors are stored as a decimal int holding ARGB and
									// converted by Graphics.ArgbToColor.
									fi.SetValue(this, unity.ui.Graphics.ArgbToColor(int.Parse(field_value)));
								}
								if(fi.FieldType == typeof(Object)){
									throw new global::System.Exception ("un suppoerted type");
								}
								if(fi.FieldType == typeof(Quaternion)){
									throw new global::System.Exception ("un suppoerted type");
								}
								if(fi.FieldType == typeof(Vector2)){
									throw new global::System.Exception ("un suppoerted type");
								}
								if(fi.FieldType == typeof(Vector3)){
									throw new global::System.Exception ("un suppoerted type");
								}
								if(fi.FieldType == typeof(Vector4)){
									throw new global::System.Exception ("un suppoerted type");
								}
							}catch(global::System.Exception e){
								unity.util.Log.Info (e);
							}
						}
					}
				}catch(global::System.Exception e){
					global::bririlin.unity.util.Log.Info (e);
				}
			}
			Init ();
		}
		/// <summary>
		/// Applies the fields whose attribute has OnCreate true; an override that skips base.Init
		/// leaves them unapplied.
		/// </summary>
		protected virtual void Init() {
			InitField (true);
		}
		/// <summary>
		/// Unity calls Start before the first frame update; this pass applies the fields whose
		/// attribute has OnCreate false.
		/// </summary>
		protected void Start()
		{
			InitField (false);
		}

		/// <summary>
		/// Maps a field to a property by capitalising its first letter and dropping one trailing
		/// underscore, e.g. volume_ to Volume. Fields without the attribute are skipped.
		/// GetProperty finds only public properties, and a name with none is logged and skipped.
		/// </summary>
		void InitField(bool onCreate) {
			global::System.Type tp = this.GetType();
			global::System.Reflection.FieldInfo[] fields = tp.GetFields(global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic);
			foreach (global::System.Reflection.FieldInfo fi in fields) {
				string name = fi.Name[0].ToString ().ToUpper () + fi.Name.Substring (1);
				if (name.EndsWith ("_")) {
					name = name.Substring (0, name.Length - 1);
				}
				object[] cs = fi.GetCustomAttributes (typeof(BririlinFrameworkFieldAttribute), true);
				if (cs.Length <= 0) {
					continue;
				}
				// Only the first attribute found on the field is used.
				BririlinFrameworkFieldAttribute a = (BririlinFrameworkFieldAttribute)cs [0];
				if (onCreate != a.OnCreate) {
					continue;
				}

				global::System.Reflection.PropertyInfo info = tp.GetProperty(name);
				if (info == null) {
					unity.util.Log.Error("プロパティ「" + name + "」が見つかりません", null);
					continue;
				}
				info.SetValue (this, fi.GetValue(this), null);
			}

		}

		/// <summary>
		/// Null when no active object has the name; otherwise the result of GetComponent, which is
		/// null if the object lacks the component.
		/// </summary>
		public static Interface GetInstance()
		{
			GameObject gameObject = GameObject.Find(InterfaceBase<Interface>.Name);
			if(gameObject != null){
				return gameObject.GetComponent<Interface>();
			}
			return null;
		}
	}

	/// <summary>
	/// OnCreate decides whether InitField copies the field during Init (true) or during Start
	/// (false).
	/// </summary>
	[global::System.AttributeUsage(global::System.AttributeTargets.Field)]
	public class BririlinFrameworkFieldAttribute : global::System.Attribute {
		public string Folder;
		public string Summary;
		public bool OnCreate;
		public bool PlayingReadOnly;
		/// <summary>
		/// NaN marks a bound that was not given; only the second constructor sets Minimum and
		/// Maximum.
		/// </summary>
		public double Minimum = double.NaN;
		public double Maximum = double.NaN;
		/// <summary>
		/// The onAwake argument is stored as OnCreate and defaults to true.
		/// </summary>
		public BririlinFrameworkFieldAttribute(string foldout, string summary, bool playingReadOnly = false, bool onAwake = true) : base() {
			this.Folder = foldout;
			this.Summary = summary;
			this.PlayingReadOnly = playingReadOnly;
			this.OnCreate = onAwake;
			
		}
		public BririlinFrameworkFieldAttribute(string foldout, string summary, double minimum, double maximum, bool playingReadOnly = false, bool onAwake = true) : base() {
			this.Folder = foldout;
			this.Summary = summary;
			this.Minimum = minimum;
			this.Maximum = maximum;
			this.PlayingReadOnly = playingReadOnly;
			this.OnCreate = onAwake;
		}
	}
}
