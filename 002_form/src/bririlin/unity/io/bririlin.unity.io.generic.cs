/*
 * Loads packaged data files from Unity Resources under "Data/" plus Config.ROOT_FOLDER, choosing
 * among density and language variants of a name. GetAccessFilesList turns one name into an ordered
 * list of candidate paths built from the screen density and language folders. GetData and
 * GetCustomResource return the first candidate that loads, and Exist answers from a "filelist"
 * resource when one is present. Density, language and country are set lazily by _init the first
 * time country_ is found null. Resource access is wrapped in RunOnUiThread, and SetSecurity sets
 * whether GetData decodes top-level .dat and .bytes files.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using java.io;
using bririlin.unity.io;
using bririlin.unity.ui;
using bririlin.unity.native;
using bririlin.unity.util;
using bririlin.common.cfg;
using UnityEngine;

namespace bririlin.unity.io
{
    public class AssetReader
    {
        protected static string country_;
        protected static string language_;
        protected static int dpi_;
        /// <summary>
        /// Ordered from lowest to highest density; the DPI_ constants index into it, and dpi_ holds
        /// one of them.
        /// </summary>
        protected static readonly string[] DPI_FOLDERS = {
			"drawable-ldpi",
			"drawable-mdpi",
			"drawable-hdpi",
			"drawable-xhdpi",
		};

        protected const int DPI_LDPI = 0;
        protected const int DPI_MDPI = 1;
        protected const int DPI_HDPI = 2;
        protected const int DPI_XHDPI = 3;

        private AssetReader()
        {
        }

        private static void _init()
        {
            // Rounds the density to a dots-per-inch figure. Density 1.5 gives 240, which selects
            // drawable-hdpi, and 2.0 gives 320, which selects drawable-xhdpi.
            int d = (int)(160f * DisplayMetrics.Density + 0.5f);

            if (0 <= d && d < 140)
            {
                dpi_ = DPI_LDPI;
            }
            else if (140 <= d && d < 180)
            {
                dpi_ = DPI_MDPI;
            }
            else if (190 <= d && d < 250)
            {
                dpi_ = DPI_HDPI;
            }
            else if (250 <= d)
            {
                dpi_ = DPI_XHDPI;
            }

            // Language and country are lowercased; later calls take a non-null country_ as the
            // sign that _init has run.
            java.util.JLocale jl = java.util.JLocale.GetDefault();
            language_ = java.lang.StringEx.ToLowerCase(jl.GetLanguage());
            country_  = java.lang.StringEx.ToLowerCase(jl.GetCountry());
        }

        public static InputStream GetInputStream(string file)
        {
            // Exist checks only the given name, while GetData searches every density and language
            // variant of it.
            if (!Exist(file))
            {
                return null;
            }
            return new ByteArrayInputStream(GetData(file));
        }

        /// <summary>
        /// Opens the first candidate from GetAccessFilesList that yields data.
        /// </summary>
        private static InputStream _getInputStream(string file)
        {
            return (InputStream)IApplication.GetCurrentApp().RunOnUiThread(new IApplication.UIMethod(
                delegate ()
                {
                    file = Config.ConvertExtension(file);
                    string[] files = GetAccessFilesList(file);
                    for (int i = 0; i < files.Length; i++)
                    {
                        InputStream ins = _open(files[i]);
                        if (ins != null)
                        {
                            return ins;
                        }
                    }
                    return null;
                }
            ), true);
        }

        public static string[] GetAccessFilesList(string file)
        {
            if (country_ == null)
            {
                _init();
            }
            file = Config.ConvertExtension(file);
            // prefix, file分割
            string[] split = StringUtil.Split(file, "/");
            // Splits a path such as "img/a.png" into the prefix "img/" and the name "a.png", so
            // variant folders can be inserted between them.
            file = split[split.Length - 1];
            string prefix = string.Empty;
            for (int i = 0; i < split.Length - 1; i++)
            {
                prefix += split[i] + "/";
            }
            // Candidates run from the current density up to the highest, then down from the next
            // lower density, then without a density folder. With dpi_ at hdpi and one language
            // folder L, "img/a.png" gives img/drawable-hdpi/L/a.png and img/drawable-hdpi/a.png,
            // then the same pair for xhdpi, mdpi and ldpi, then img/L/a.png and img/a.png
            // (ignoring any change ConvertExtension makes).
            List<string> arli = new List<string>();
            List<string> lan = new List<string>();
            // Language folders are tried in order: the pack folders when present and enabled, then
            // the current language folder, then no language folder.
            if (Language.GetLanguagePackFolders() != null && Language.UseResourceLanguage)
            {
                foreach (string f in Language.GetLanguagePackFolders())
                {
                    lan.Add(f + "/");
                }
            }
            lan.Add(Language.GetFolder() + "/");
            lan.Add("");

            // 下方向
            for (int dpi = dpi_; dpi < DPI_FOLDERS.Length; dpi++)
            {
                foreach (string l in lan)
                {
                    arli.Add(prefix + DPI_FOLDERS[dpi] + "/" + l + file);
                }
            }
            // 上方向
            for (int dpi = dpi_ - 1; dpi >= 0; dpi--)
            {
                foreach (string l in lan)
                {
                    arli.Add(prefix + DPI_FOLDERS[dpi] + "/" + l + file);
                }
            }
            foreach (string l in lan)
            {
                arli.Add(prefix + l + file);
            }
            return arli.ToArray();
        }

        private static InputStream _open(string file)
        {
            byte[] buf = _getData(file);
            if (buf == null)
            {
                return null;
            }
            return new ByteArrayInputStream(buf);
        }

        private static byte[] _getData(string file)
        {
            return (byte[])IApplication.GetCurrentApp().RunOnUiThread(new IApplication.UIMethod(
                delegate ()
                {
                    // The TextAsset is unloaded in the finally block, after its bytes are read and
                    // even if reading them throws.
                    TextAsset ta = _getTextAsset(file);
                    if (ta == null)
                    {
                        return null;
                    }
                    try
                    {
                        return ta.bytes;
                    }
                    finally
                    {
                        Resources.UnloadAsset(ta);
                    }
                }
            ), true);
        }
        private static TextAsset _getTextAsset(string file)
        {
            return (TextAsset)IApplication.GetCurrentApp().RunOnUiThread(new IApplication.UIMethod(
                delegate ()
                {
                    string prefix = "Data/" + Config.ROOT_FOLDER;
                    file = Config.ConvertExtension(file).Trim();
                    TextAsset buf = null;
                    try
                    {
                        // Tries the name with its extension first, then without it, since Unity
                        // Resources paths normally leave the extension out. A load that throws
                        // counts as not found.
                        buf = Resources.Load(prefix + file) as TextAsset;
                        if (buf != null)
                        {
                            return buf;
                        }
                    }
                    catch (Exception)
                    {
                    }

                    int index = file.LastIndexOf('.');
                    if (index != -1)
                    {
                        file = file.Substring(0, index);
                    }

                    try
                    {
                        buf = Resources.Load(prefix + file) as TextAsset;
                        if (buf != null)
                        {
                            return buf;
                        }
                    }
                    catch (Exception)
                    {
                    }
                    return null;
                }
            ), true);
        }
        public static byte[] GetData(string file)
        {
            if (country_ == null)
            {
                _init();
            }
            // Returns the bytes of the first candidate path that loads, or null when none does.
            byte[] b = (byte[])IApplication.GetCurrentApp().RunOnUiThread(new IApplication.UIMethod(
                delegate ()
                {
                    // 検索
                    string[] files = GetAccessFilesList(file);
                    for (int i = 0; i < files.Length; i++)
                    {
                        byte[] ret = _getData(files[i]);
                        if (ret != null)
                        {
                            return ret;
                        }
                    }
                    return null;
                }
            ), true);

            if (b == null)
            {
                return null;
            }

            // Only a name with no folder part that ends in .dat or .bytes reaches the decoding
            // step, and in debug builds save.bytes is excluded. For example, "stage.dat" is passed
            // to Encrypter.Decode when encrypt_ is set, while "map/stage.dat" and "stage.png" are
            // returned as loaded.
            if (Config.DEBUG && file.Equals("save.bytes"))
            {
                return b;
            }
            if (file.Contains('/') || (!file.EndsWith(".dat") && !file.EndsWith(".bytes")))
            {
                return b;
            }
            if (encrypt_)
            {
                Encrypter.Decode(b);
            }
            return b;
        }

        public static byte[] GetCustomResource(string customFolder, string file)
        {
            if (country_ == null)
            {
                _init();
            }
            byte[] b = (byte[])IApplication.GetCurrentApp().RunOnUiThread(new IApplication.UIMethod(
                delegate ()
                {
                    // 検索
                    string[] files = GetAccessFilesList(file);
                    for (int i = 0; i < files.Length; i++)
                    {
                        // Each candidate is looked up below customFolder, with backslashes turned
                        // into slashes; unlike GetData, no decoding is applied.
                        byte[] ret = _getData((customFolder + "/" + files[i]).Replace('\\', '/'));
                        if (ret != null)
                        {
                            return ret;
                        }
                    }
                    return null;
                }
            ), true);
            return b;
        }

        public static bool Exist(string file)
        {
            return exist(file);
        }

        /// <summary>
        /// Built once from the filelist resource: each non-empty line, trimmed and stripped of its
        /// extension, becomes a key. It stays empty if the resource is missing or loading it fails.
        /// </summary>
        internal static Dictionary<string, bool> filelist_;
        private static bool exist(string file)
        {
            if (filelist_ == null)
            {
                filelist_ = new Dictionary<string, bool>();
                try
                {
                    IApplication.GetCurrentApp().RunOnUiThread(new System.Threading.ThreadStart(
                        delegate ()
                        {
                            TextAsset buf = Resources.Load("Data/" + Config.ROOT_FOLDER + "filelist") as TextAsset;
                            if (buf != null)
                            {
                                string[] sp = StringUtil.Split(buf.text, "\n");
                                foreach (string item in sp)
                                {
                                    string s = item.Trim();
                                    if (s.Length <= 0)
                                    {
                                        continue;
                                    }
                                    int index = s.LastIndexOf('.');
                                    if (index != -1)
                                    {
                                        s = s.Substring(0, index);
                                    }
                                    filelist_[s] = true;
                                }
                                Resources.UnloadAsset(buf);
                            }
                        }
                    ), true);
                }
                catch (Exception)
                {
                }
            }
            file = Config.ConvertExtension(file).Trim();
            if (country_ == null)
            {
                _init();
            }
            // With no file list, existence is tested by loading the name as given, not its
            // variants.
            if (filelist_.Count == 0)
            {
                return (_getData(file) != null);
            }
            else
            {
                // Tries the exact name, then the name without its extension, which is how list
                // entries are stored; "a.png" matches a list line "a.png" through the key "a".
                if (filelist_.ContainsKey(file))
                {
                    return true;
                }
                int index = file.LastIndexOf('.');
                if (index != -1)
                {
                    file = file.Substring(0, index);
                    if (filelist_.ContainsKey(file))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private static long[] crcTable_;
        private static bool encrypt_;
        /// <summary>
        /// GetData reads encrypt_ to decide whether eligible files are decoded.
        /// </summary>
        public static void SetSecurity(long[] crcTable, bool encrypt)
        {
            crcTable_ = crcTable;
            encrypt_ = encrypt;
        }
    }
}
