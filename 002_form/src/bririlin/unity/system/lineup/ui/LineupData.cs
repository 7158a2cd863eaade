/*
 * Holds one house-ad entry for a single game and language. Load parses a text record into fields,
 * GetRatio turns the fields into a selection weight, and LoadImage fetches the banner under the
 * name that GetFileName builds. The banner is looked up first in the lineup.dat archive read from
 * storage, then in LineupManager's lineup preferences. LineupManager also sets image_ and url_
 * directly. A loaded image stays cached until UnloadImage disposes it.
 */
using System;
using bririlin.common.cfg;
using bririlin.unity.io;
using bririlin.unity.ui;
using bririlin.unity.util;
using bririlin.unity.system;
using bririlin.unity.system.lineup.ui;

using java.io;
using java.lang;
using java.util;
using bririlin.unity.system.appli;

namespace bririlin.unity.system.lineup.ui
{
    public class LineupData {
        internal int gameId_;
        internal string explain_;
        internal string url_;
        internal string file_;
        internal int priority_;
        internal int[][] ratio_;
        internal Image image_;
        
        public LineupData() {
        }

        /// <summary>
        /// Expects five '@'-separated parts: explain, url, file suffix, priority, and
        /// '&amp;'-separated 'pid,weight' pairs. For example, "t@u@b@1@0,50&amp;7,80" gives ratio_
        /// {{0,50},{7,80}}. Fewer than five parts makes the array indexing throw, and nothing here
        /// catches it.
        /// </summary>
        public void Load(int gameId, string src) {
            string[] values = StringUtil.Split(src, "@");
            gameId_ = gameId;
            explain_ = values[0];
            url_ = values[1];
            file_ = values[2];
            priority_ = JInteger.ParseInt(values[3]);
            string[] list = StringUtil.Split(values[4], "&");
            ratio_ = JTool.MakeArray<int[][]>(list.Length, 2);
            for (int i = 0; i < list.Length; i++) {
                string[] data = StringUtil.Split(list[i], ",");
                ratio_[i] = new int[] {JInteger.ParseInt(data[0]), JInteger.ParseInt(data[1])};
            }
        }
            
        /// <summary>
        /// Returns true at once when an image is already cached. Otherwise it tries the archive,
        /// then the saved preferences, and reports whether an image was loaded. A failure yields
        /// false and is logged only when Config.PRINT is set.
        /// </summary>
        public bool LoadImage() {
            if (image_ != null) {
                return true;
            }
            
            JarInflater inflater = null;
            try {
                byte[] data = Storage.Read(3, false, "lineup.dat");
                if (data != null) {
                    inflater = new JarInflater(data);
                    string name = GetFileName();
                    if (inflater.Exist(name)) {
                        image_ = Image.Load(inflater.GetData(name), Image.Format.Default);
                    } else if (LineupManager.ExistPreferences(name)) {
                        image_ = Image.Load(LineupManager.GetPreferences(name), Image.Format.Default);
                    }
                }
            } catch (Exception e) {
                if (Config.PRINT) Log.Info(e);
            } finally {
                // The archive is closed on every path, including after a failed load.
                if (inflater != null) {
                    inflater.Close();
                }
                inflater = null;
            }
            
            return image_ != null;
        }
        
        public void UnloadImage() {
            if (image_ != null) {
                image_.Dispose();
                image_ = null;
            }
        }
        
        public int GetGameId() {
            return gameId_;
        }
        
        public string GetExplain() {
            return explain_;
        }
        
        public string GetURL() {
            return url_;
        }
        
        public int GetPriority() {
            return priority_;
        }
        
        /// <summary>
        /// Game 5 with file "b" gives "gm5b.png"; with an empty file it gives "gm5.png".
        /// </summary>
        public string GetFileName() {
            if (StringEx.Length(file_) > 0) {
                return "gm" + gameId_ + file_ + ".png";
            }
            return "gm" + gameId_ + ".png";
        }
        
        public Image GetImage() {
            return image_;
        }
        
        /// <summary>
        /// Weight for LineupManager's draw, where 0 means the entry is never shown. An entry needs
        /// both an explain text and a url.
        /// </summary>
        public int GetRatio() {
            if (StringEx.Length(explain_) == 0 || StringEx.Length(url_) == 0) {
                return 0;
            }
            // The running app does not advertise itself unless this is the trial build.
            if (gameId_ == Config.PID && !Config.TRIAL_VERSION) {
                return 0;
            }
            BririlinBase bririlin = BririlinBase.GetInstance();
            bool find = false;
            // Games missing from BririlinBase's app list get weight 0.
            foreach (GameAppli appli in bririlin.GetAppList(true, true)) {
                if (appli.Pid == gameId_) {
                    find = true;
                }
            }
            if (!find) {
                return 0;
            }
            // Index 0 holds the default and is skipped. An override for this app's PID counts only
            // when it is not -1. With {{0,50},{7,80},{12,-1}}, PID 7 gives 80 and PID 12 falls
            // through to 50.
            for (int i = 1; i < ratio_.Length; i++) {
                if (ratio_[i][0] == Config.PID && ratio_[i][1] != -1) {
                    return ratio_[i][1];
                }
            }
            int ratio = ratio_[0][1];
            // A negative default is clamped to 0 so it cannot lower the sum in the weighted draw.
            if (ratio < 0) {
                ratio = 0;
            }
            return ratio;
        }
    }
}
