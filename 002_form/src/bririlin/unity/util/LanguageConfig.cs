/*
 * Parses a line-based, INI-like language configuration from bytes and resolves per-language
 * settings from it. Load reads [config], [global settings] and [language settings] sections,
 * keeping only sections with no language suffix or with the suffix of the build language. It fills
 * version_, the global flag_ and the ordered settings_ list. GetLanguageSettings then looks a code
 * up in settings_, falls back to its base code, and fills any priority or flag still unset from
 * flag_ and from built-in defaults chosen by Config.LANGUAGE and enable_. Load must run first for
 * file values to count; before that only the built-in defaults apply.
 */
using bririlin.common.cfg;
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace bririlin.unity.util {
	internal class LanguageConfig {
		/// <summary>
		/// One language entry; priority_ -1 and flag_ Empty both mean "not set" and are filled in
		/// later by GetLanguageSettings.
		/// </summary>
		internal class Settings {
			internal string			code_ = null;
			internal int			priority_ = 0;
			internal Flag			flag_ = Flag.Empty;
			
			internal Settings(string code, int priority = -1, Flag flag = Flag.Empty) {
				// Codes are stored lower-cased and trimmed so they compare equal with lookups in
				// GetLanguageSettings, which normalize the same way.
				code_ = code.ToLower().Trim();
				priority_ = priority;
				flag_ = flag;
			}
			
			/// <summary>
			/// Used by GetLanguageSettings so the returned entry can be changed without touching
			/// the entries in settings_.
			/// </summary>
			internal Settings(Settings copy) {
				code_ = copy.code_;
				priority_ = copy.priority_;
				flag_ = copy.flag_;
			}
			
			internal bool Check(Flag flag) {
				// Because Empty is 0x00ff and includes the Switch, Create and Disable bits, Check
				// returns true for every defined flag while flag_ is still Empty.
				return (flag_ & flag) != 0;
			}
		}
		
		[Flags]
		internal enum Flag {
			/// <summary>
			/// Empty is the "not set" marker and is always tested by equality; an explicit 0 means
			/// "no flags" and is kept distinct from it.
			/// </summary>
			Empty = 0x00ff,
			Switch = 0x0001,
			Create = 0x0002,
			Disable = 0x0004,
		}

		internal int				version_ = 0;
		internal bool				switchable_ = false;
		internal bool				creatable_ = false;
		internal bool				enable_ = false;
		internal Flag				flag_ = Flag.Empty;
		internal List<Settings>		settings_ = new List<Settings>();
		
		internal void Load(byte[] src) {
			if(src == null) return;
			// Load replaces earlier entries and the global flag, while version_ keeps its old
			// value unless a version key is read.
			settings_.Clear();
			flag_ = Flag.Empty;
			
			bool localize = false;
			bool language = false;
			
			// def is the section suffix this build accepts: ja or en for those build languages, mu
			// for any other.
			String def = "mu";
			if(Config.LANGUAGE == Language.JAPANESE) def = "ja";
			if(Config.LANGUAGE == Language.ENGLISH) def = "en";
			String srcString = StringUtil.GetString(src);
			String[] lines = srcString.Split(new char[] {'\n'}, StringSplitOptions.RemoveEmptyEntries);
			
			// current selects the section being read: 0 config, 1 global settings, 2 language
			// settings, -1 skip lines until the next header.
			int current = -1;
			Settings lang = null;
			
			for(int i = 0 ; i < lines.Length ; i++){
				String line = lines[i].Trim();
				if(line.Length <= 0 || line.StartsWith(";")) continue;
				
				String error = "Failed to load language setting.\n" + (i+1) + ":" + line.Replace("\t", " ");
				
				if(Regex.IsMatch(line, @"\[\s*config\s*\]", RegexOptions.IgnoreCase)){
					current = 0;
				} else if(Regex.Match(line, @"\[\s*global\s*settings\s*.?(ja|en|mu)?\s*\]", RegexOptions.IgnoreCase).Success){
					Match match = Regex.Match(line, @"\[\s*global\s*settings\s*.?(ja|en|mu)?\s*\]", RegexOptions.IgnoreCase);
					current = -1;
					String code = match.Groups[1].Value.ToLower().Trim();
					// An unsuffixed section is taken only if no global section was taken yet,
					// while a matching suffix is always taken; with def "ja", "[global settings]"
					// then "[global settings ja]" reads both and the later flag wins, but the
					// reverse order skips the unsuffixed one.
					if((code.Length == 0 && !localize) || code == def) {
						current = 1;
						localize = true;
					}
				} else if(Regex.Match(line, @"\[\s*language\s*settings\s*.?(ja|en|mu)?\s*\]", RegexOptions.IgnoreCase).Success){
					Match match = Regex.Match(line, @"\[\s*language\s*settings\s*.?(ja|en|mu)?\s*\]", RegexOptions.IgnoreCase);
					current = -1;
					String code = match.Groups[1].Value.ToLower().Trim();
					// Same selection rule as for the global section; every selected language
					// section appends its codes to settings_.
					if((code.Length == 0 && !language) || code == def) {
						current = 2;
						language = true;
					}
				} else if(current != -1){
					// Any line in a selected section that is not key=value aborts the whole load
					// with its line number; unknown keys are accepted and ignored.
					Match match = Regex.Match(line, @"([a-zA-Z0-9]+)\s*=\s*(.*)");
					if(!match.Success) {
						throw new Exception(error);
					}
					
					bool success = true;
					
					string key = match.Groups[1].Value.ToLower().Trim();
					string value = match.Groups[2].Value.Trim();
					
					if(current == 0) {
						if(key == "version") success = TryReadInt(value, out version_);
					} else if(current == 1) {
						if(key == "flag") success = TryReadFlag(value, out flag_);
					} else if(current == 2) {
						// A code line starts a new entry that following priority and flag lines
						// apply to; a "!" anywhere in the value marks the entry Disable and is
						// removed from the code.
						if(key == "code") {
							bool disable = value.Contains('!');
							value = value.Replace("!", string.Empty);
							lang = new Settings(value);
							settings_.Add(lang);
							if(disable) lang.flag_ = Flag.Disable;
						}
						if(key == "priority") {
							// Scaled by 100 so the order bonus added after the loop stays below
							// one priority step while there are fewer than 100 entries.
							success = TryReadInt(value, out lang.priority_);
							lang.priority_ = lang.priority_ * 100;
						}
						if(key == "flag") {
							Flag readFlag = Flag.Empty;
							success = TryReadFlag(value, out readFlag);
							// The first flag line replaces the Empty marker; if "!" already set
							// Disable, the read bits are OR-ed onto it, as are later flag lines.
							if(lang.flag_ == Flag.Empty) {
								lang.flag_ = readFlag;
							} else {
								lang.flag_ |= readFlag;
							}
						}
					}
					
					if(!success) throw new Exception(error);
				}
			}
			
			// Entries with a set priority get a bonus of count minus index, so earlier entries
			// rank above later ones of equal file priority: three entries with priority 1, 1 and
			// unset become 103, 102 and stay -1.
			for(int i = 0 ; i < settings_.Count ; i++){
				Settings s = settings_[i];
				if(s.priority_ != -1) s.priority_ += settings_.Count - i;
			}
		}
		
		/// <summary>
		/// Parses an optional integer: empty text gives true with -1, the "not set" value, and
		/// non-numeric text gives false, which Load turns into an exception.
		/// </summary>
		private static bool TryReadInt(string value, out int v) {
			v = -1;
			value = value.ToLower().Trim();
			if(value.Length > 0) {
				if(int.TryParse(value, out v)) return true;
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Parses names joined by '|', case-insensitively, into a bit set, e.g. "switch|create"
		/// gives Switch|Create; empty text gives Empty and any unknown name fails the parse.
		/// </summary>
		private static bool TryReadFlag(string value, out Flag v) {
			if(value.Length <= 0) {
				v = Flag.Empty;
				return true;
			}
			v = (Flag)(0);
			String[] flagStrings = value.Split(new char[] {'|'}, StringSplitOptions.RemoveEmptyEntries);
			for(int i = 0 ; i < flagStrings.Length ; i++){
				String flagString = flagStrings[i].ToLower().Trim();
				if(flagString == "switch") v |= Flag.Switch;
				else if(flagString == "create") v |= Flag.Create;
				else if(flagString == "disable") v |= Flag.Disable;
				else return false;
			}
			return true;
		}

		internal Settings GetLanguageSettings(String code) {
			code = code.ToLower().Trim();
			// The base code is the part before the first '-', so "en-US" falls back to an "en"
			// entry when no "en-us" entry exists; with duplicate codes the last match wins.
			String baseCode = code.Split('-')[0];
			Settings config = null;
			foreach(Settings s in settings_) if(s.code_ == code) config = new Settings(s);
			if(config == null) foreach(Settings s in settings_) if(s.code_ == baseCode) config = new Settings(s);
			if(config == null) config = new Settings(code, -1, Flag.Empty);
			// The global flag from the file takes effect before the built-in defaults.
			if(config.flag_ == Flag.Empty) config.flag_ = flag_;

			// Built-in defaults depend on the build language, enable_ and the base code and only
			// fill what is still unset, e.g. an English build with enable_ set gives an unlisted
			// "ja-JP" priority 100 and Disable.
			Settings defconfig = null;
			if(Config.LANGUAGE == Language.JAPANESE) {
				if(enable_) {
					if(baseCode == "ja") {
						defconfig = new Settings(code, 200, Flag.Empty);
					} else {
						defconfig = new Settings(code, 0, Flag.Disable);
					}
				} else {
					if(baseCode == "ja") {
						// A flag of 0 means no flags and, unlike Empty, is not replaced
						// afterwards.
						defconfig = new Settings(code, 0, 0);
					} else {
						defconfig = new Settings(code, 0, Flag.Disable);
					}
				}
			}
			if(Config.LANGUAGE == Language.ENGLISH) {
				if(enable_) {
					if(baseCode == "en") {
						defconfig = new Settings(code, 200, Flag.Switch | Flag.Create);
					} else if(baseCode == "ja") {
						defconfig = new Settings(code, 100, Flag.Disable);
					} else {
						defconfig = new Settings(code, 0, Flag.Switch | Flag.Create);
					}
				} else {
					if(baseCode == "en") {
						defconfig = new Settings(code, 0, 0);
					} else {
						defconfig = new Settings(code, 0, Flag.Disable);
					}
				}
			}
			if(Config.LANGUAGE == Language.MULTI) {
				if(enable_) {
					if(baseCode == "en") {
						// In a multi-language build the language reported by Language.English or
						// Language.Japanese gets 200 and the other 100.
						defconfig = new Settings(code, Language.English() ? 200 : 100, Flag.Switch | Flag.Create);
					} else if(baseCode == "ja") {
						defconfig = new Settings(code, Language.Japanese() ? 200 : 100, Flag.Switch | Flag.Create);
					} else {
						defconfig = new Settings(code, 0, Flag.Switch | Flag.Create);
					}
				} else {
					if(baseCode == "en" && Language.English()) {
						defconfig = new Settings(code, 200, 0);
					} else if(baseCode == "ja" && Language.Japanese()) {
						defconfig = new Settings(code, 200, 0);
					} else {
						defconfig = new Settings(code, 0, Flag.Disable);
					}
				}
			}
			
			if(defconfig != null) {
				if(config.priority_ == -1) config.priority_ = defconfig.priority_;
				if(config.flag_ == Flag.Empty) config.flag_ = defconfig.flag_;
			}
			
			// Anything still unset ends as priority 0 and no flags, so the result never carries -1
			// or Empty.
			if(config.priority_ == -1) config.priority_ = 0;
			if(config.flag_ == Flag.Empty) config.flag_ = 0;

			return config;
		}
	}
}
