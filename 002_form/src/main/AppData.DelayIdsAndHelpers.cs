/*
 * Helpers for one part of the game-data class, grouped by task. GetDelayId and GetDelayScript turn
 * a script array into a numeric code and back, by finding which data table and which script slot
 * own it. The effect methods queue small int arrays that DrawEffect draws and UpdateEffect ages
 * and removes. Stream helpers write length-prefixed data and read it back, with -1 standing for
 * null. Geometry helpers convert between grid, isometric and top-view coordinates and often return
 * shared buffer arrays. Last come sound control, money changes, outlined sprite drawing,
 * string-to-array parsing and list reindexing.
 */
using System;

using bririlin.unity.ui;
using bririlin.unity.io;
using bririlin.unity.graph;
using bririlin.unity.form;
using bririlin.unity.util;
using bririlin.unity;
using bririlin.common.cfg;

namespace main {
    public partial class AppData : bririlin.unity.ui.SaveRecorder {

        /// <summary>
        /// Compares by reference (==), so only the very array held by a data entry matches, not an
        /// equal copy. Tables are searched in a fixed order and the first match wins. The code is a
        /// base for the table and slot plus the entry index; for example, the employScript_ of
        /// characters_[3] gives 12000 + 3 = 12003. Every table searched must be non-null, because
        /// its Length is read.
        /// </summary>
        public int GetDelayId(int[][] script) {
            // A null script is never looked up and gives -1, the same result as a script that no
            // table owns.
            if (script == null) {
                return -1;
            }

            for (int i = 0; i < eventData_.Length; i++) {
                if (eventData_[i] != null && script == eventData_[i].execsScript_) {
                    return i;
                }
            }

            for (int i = 0; i < characters_.Length; i++) {
                var chara = characters_[i];
                if (chara != null && script == chara.execsScript_) {
                    return 10000 + i;
                }
                if (chara != null && script == chara.fanScript_) {
                    return 11000 + i;
                }
                if (chara != null && script == chara.employScript_) {
                    return 12000 + i;
                }
                if (chara != null && script == chara.layoffScript_) {
                    return 13000 + i;
                }
            }

            for (int i = 0; i < entryData_.Length; i++) {
                var entry = entryData_[i];
                if (entry != null && script == entry.findsScript_) {
                    return 20000 + i;
                }
                if (entry != null && script == entry.champScriptTrue_) {
                    return 21000 + i;
                }
                if (entry != null && script == entry.champScriptFalse_) {
                    return 22000 + i;
                }
            }

            for (int i = 0; i < itemData_.Length; i++) {
                var item = itemData_[i];
                if (item != null && script == item.findsScript_) {
                    return 30000 + i;
                }
                if (item != null && script == item.execsScript_) {
                    return 31000 + i;
                }
                if (item != null && script == item.useScript_) {
                    return 32000 + i;
                }
            }

            for (int i = 0; i < trainingData_.Length; i++) {
                var training = trainingData_[i];
                if (training != null && script == training.execsScript_) {
                    return 40000 + i;
                }
            }

            for (int i = 0; i < sponsorData_.Length; i++) {
                var sponsor = sponsorData_[i];
                if (sponsor != null && script == sponsor.findsScript_) {
                    return 50000 + i;
                }
                if (sponsor != null && script == sponsor.bonusScript_) {
                    return 51000 + i;
                }
            }

            for (int i = 0; i < rankBonusData_.Length; i++) {
                if (rankBonusData_[i] != null && script == rankBonusData_[i].script1_) {
                    return 60000 + i;
                }
                if (rankBonusData_[i] != null && script == rankBonusData_[i].script2_) {
                    return 61000 + i;
                }
            }

            for (int i = 0; i < licenseData_.Length; i++) {
                if (licenseData_[i] != null && script == licenseData_[i].script_) {
                    return 70000 + i;
                }
            }
            // The not-found log is written only when Config.PRINT is set; -1 is returned either
            // way.
            if (Config.PRINT) {
                Log.Info("getDelayId:-1");
            }
            return -1;
        }

        /// <summary>
        /// Inverse of GetDelayId. The thousands part selects the table and slot, and the remainder
        /// is the index; 12003 gives type 12 and index 3, so characters_[3].employScript_. If the
        /// entry is null the result is null, and any type with no case also gives null.
        /// </summary>
        public int[][] GetDelayScript(int delayId) {
            // A negative code is forced to type -1, so it reaches the default case and returns
            // null without indexing any table.
            int type = (delayId < 0) ? -1 : delayId / 1000;
            int id = delayId % 1000;

            switch (type) {
                case 0:
                    { return (eventData_[id] == null) ? null : eventData_[id].execsScript_; }
                case 10:
                    { return (characters_[id] == null) ? null : characters_[id].execsScript_; }
                case 11:
                    { return (characters_[id] == null) ? null : characters_[id].fanScript_; }
                case 12:
                    { return (characters_[id] == null) ? null : characters_[id].employScript_; }
                case 13:
                    { return (characters_[id] == null) ? null : characters_[id].layoffScript_; }
                case 20:
                    { return (entryData_[id] == null) ? null : entryData_[id].findsScript_; }
                case 21:
                    { return (entryData_[id] == null) ? null : entryData_[id].champScriptTrue_; }
                case 22:
                    { return (entryData_[id] == null) ? null : entryData_[id].champScriptFalse_; }
                case 30:
                    { return (itemData_[id] == null) ? null : itemData_[id].findsScript_; }
                case 31:
                    { return (itemData_[id] == null) ? null : itemData_[id].execsScript_; }
                case 32:
                    { return (itemData_[id] == null) ? null : itemData_[id].useScript_; }
                case 40:
                    { return (trainingData_[id] == null) ? null : trainingData_[id].execsScript_; }
                case 50:
                    { return (sponsorData_[id] == null) ? null : sponsorData_[id].findsScript_; }
                case 51:
                    { return (sponsorData_[id] == null) ? null : sponsorData_[id].bonusScript_; }
                case 60:
                    { return (rankBonusData_[id] == null) ? null : rankBonusData_[id].script1_; }
                case 61:
                    { return (rankBonusData_[id] == null) ? null : rankBonusData_[id].script2_; }
                case 70:
                    { return (licenseData_[id] == null) ? null : licenseData_[id].script_; }
                default:
                    { return null; }
            }

        }

        /// <summary>
        /// Uses the FormManager singleton and passes its current form together with the new one, so
        /// the new form is pushed on top of the form now shown. The manager's result is returned
        /// unchanged.
        /// </summary>
        public bool Push(FormBase form) {
            global::form.FormManager fm = global::form.FormManager.GetInstance();
            return fm.Push(fm.GetCurrentForm(), form);
        }

        //上に上がって消えるエフェクト
        public void AddEffectSurplus(int xi, int yi, int x, int y, int value) {
            // Each effect is a seven-int record: type, xi, yi, x, y, a frame counter starting at
            // 0, and a value. The drawing code reads the type, x, y, counter and value. The other
            // AddEffect methods differ only in the type code, 1 to 4.
            effect_.AddElement(new int[] { 0, xi, yi, x, y, 0, value });
        }

        //燃料　
        public void AddEffectFuel(int xi, int yi, int x, int y, int value) {
            effect_.AddElement(new int[] { 1, xi, yi, x, y, 0, value });
        }

        //ニトロ
        public void AddEffectNitro(int xi, int yi, int x, int y, int value) {
            effect_.AddElement(new int[] { 2, xi, yi, x, y, 0, value });
        }

        //研究ポイント
        public void AddEffectPoint(int xi, int yi, int x, int y, int value) {
            effect_.AddElement(new int[] { 3, xi, yi, x, y, 0, value });
        }

        //花火にする
        public void AddEffectFireWorks(int xi, int yi, int x, int y, int value) {
            effect_.AddElement(new int[] { 4, xi, yi, x, y, 0, value });
        }

        //エフェクト
        public void DrawEffect(Graphics g, int camX, int camY, int scale = 100) {
            // Positions are scaled as a percentage after adding the camera offset. For example, x
            // = 100, camX = -20 and scale = 50 give (100 - 20) * 50 / 100 = 40. The vertical
            // position also subtracts a Graph.Easing value that depends on the record's frame
            // counter.
            for (int i = 0; i < effect_.Size(); i++) {
                int[] ary = effect_.ElementAt(i) as int[];
                int type = ary[0];

                if (type == 0) {
                    //上に上がって消えるエフェクト(金のみ対応　足りないイベント用)
                    int effY = ((ary[4] + camY) * scale / 100 - Graph.Easing(2, 10, 4, ary[5], 100) - 2);
                    // DrawMoney's return value sets the x of the sprite drawn just after the
                    // amount. The sprite frame ary[5] / 3 % 4 changes every three ticks and cycles
                    // through 0 to 3; a counter of 7 gives frame 2.
                    int addW = DrawMoney(g, ((ary[3] + camX) * scale / 100), effY, ary[6], 2, 125);
                    resCom_.DrawSeb(g, addW - 8, effY - 1, 126, ary[5] / 3 % 4);
                }

                //燃料 ニトロ 研究ポイント
                if (type == 1 || type == 2 || type == 3) {
                    // Shared path for types 1 to 3. The number is drawn with image set 57 and an
                    // icon is drawn to its left. The starting width is one glyph width times the
                    // digit count of the value.
                    int effX = ((ary[3] + camX) * scale / 100) + 6;
                    int effY = ((ary[4] + camY) * scale / 100 - Graph.Easing(2, 10, 4, ary[5], 100) - 2);

                    int goalNum = ary[6];

                    int wi = resCom_.seb[57].GetBoundingRect()[2] * Util.GetNumFigures(goalNum);
                    bool doneFormatString = false;
                    data.ItemData itemData = null;

                    //ガソリンは、設定によってvirtual unitでフォーマットする
                    if (type == 1) {
                        itemData = itemData_[3];//燃料
                    } else if (type == 2) {
                        itemData = itemData_[4];//ニトロ
                    }

                    string str;
                    // Only fuel and nitro get an item entry, so type 3 always takes the plain
                    // digit path. The conversion call passes itemData_[3].unit_ for both types.
                    // When it reports success, the converted text replaces the plain number.
                    if ((itemData != null) && ChangeMeasurementSystem(CommaSeparate(goalNum), out str, itemData_[3].unit_)) {
                        // In the converted text, commas are removed and periods become ';' before
                        // drawing. The width is then taken from the string's length, because unit
                        // conversion can change how many characters are drawn.
                        str = str.Replace(",", string.Empty).Replace(".", ";");
                        DrawNumImage(g, 57, str, effX, effY, 0, 2);
                        doneFormatString = true;
                        wi = resCom_.seb[57].GetBoundingRect()[2] * str.Length;
                    }

                    if (!doneFormatString) {
                        DrawNumImage(g, 57, goalNum, effX, effY, 0, 2);
                    }

                    if (type == 1) {
                        // The icon x is half the drawn number width left of effX, less one pixel.
                        // Fuel and nitro take their icons from resGame_, and research points take
                        // theirs from resCom_.
                        resGame_.DrawSebAnchor(g, effX - wi / 2 - 1, effY - 4, 47, 4);    //単位変換を挟んだのでANCHORを使用に変更
                    }
                    if (type == 2) {
                        resGame_.DrawSebAnchor(g, effX - wi / 2 - 1, effY - 4, 48, 4);    //単位変換を挟んだのでANCHORを使用に変更
                    }
                    if (type == 3) {
                        resCom_.DrawSebAnchor(g, effX - wi / 2 - 1, effY - 4, 45, 4);
                    }
                }

                //花火だ！
                if (type == 4) {
                    // Fireworks are not lifted by easing. They show animation frame ary[5] of
                    // sprite 83 at the scaled position.
                    int effX = (ary[3] + camX) * scale / 100;
                    int effY = (ary[4] + camY) * scale / 100;
                    resCom_.DrawSeb(g, effX, effY, 83, ary[5]);
                }
            }

        }

        //更新
        public void UpdateEffect() {
            // Walks backward, so removing element i never shifts an element that has not been
            // visited yet. The counter is increased before the removal check. Fireworks last until
            // the counter reaches the frame count of sprite 83. The other types are removed once
            // it passes 20, that is, on their 21st update.
            for (int i = effect_.Size() - 1; i >= 0; i--) {
                int[] ary = effect_.ElementAt(i) as int[];
                int type = ary[0];
                ary[5]++;

                if (type == 4) {
                    if (ary[5] >= resCom_.seb[83].GetMaxFrame()) {
                        effect_.RemoveElementAt(i);

                    }
                } else {
                    if (ary[5] > 20) {
                        effect_.RemoveElementAt(i);
                    }
                }
            }
        }



        //配列かnullかが判定できないので、nullを-1という長さで表現するように変更 20120312
        public void SerializeHumans(java.io.OutputStream os, java.util.Vector humans) {
            // Writes -1 for a null vector, otherwise the count followed by each Human's own
            // serialized data. DeserializeHumans reads this back, and the -1 lets it return null
            // rather than an empty vector.
            if (humans == null) {
                bririlin.unity.util.StreamUtil.WriteInt(os, -1);
            } else {
                bririlin.unity.util.StreamUtil.WriteInt(os, humans.Size());
                for (int i = 0; i < humans.Size(); i++) {
                    game.Human human = (game.Human)humans.ElementAt(i);
                    human.Serialize(os);
                }
            }
        }

        //配列かnullかが判定できないので、nullを-1という長さで表現するように変更 20120312
        public java.util.Vector DeserializeHumans(java.io.InputStream @is) {
            // A count of -1 gives null. Any other count first creates that many empty Humans, then
            // fills them from the stream in order.
            int num = bririlin.unity.util.StreamUtil.ReadInt(@is);
            //nullを-1という長さで表現
            if (num == -1) {
                return null;
            } else {
                java.util.Vector vec = new java.util.Vector();
                for (int i = 0; i < num; i++) {
                    game.Human human = new game.Human();
                    vec.AddElement(human);
                }
                for (int i = 0; i < vec.Size(); i++) {
                    game.Human human = (game.Human)vec.ElementAt(i);
                    // If reading fails at Human i, that Human and all after it are removed. The
                    // vector keeps only the Humans that were fully read, and no exception reaches
                    // the caller.
                    try {
                        human.Deserialize(@is);
                    } catch {
                        //領域が足りない場合がある。その場合は確保した分だけ返す。
                        for (int j = vec.Size() - 1; j >= i; j--) {
                            vec.RemoveElementAt(j);
                        }
                        break;
                    }
                }
                return vec;
            }
        }

        //配列シリアライズ
        public void SerializeScripts(java.io.OutputStream os, java.util.Vector scripts) {
            // Layout: the vector size, then for each int[] its length followed by its values.
            // Unlike SerializeHumans, there is no null marker, so the vector must be non-null and
            // hold only non-null int arrays.
            bririlin.unity.util.StreamUtil.WriteInt(os, scripts.Size());
            for (int i = 0; i < scripts.Size(); i++) {
                int[] mess = scripts.ElementAt(i) as int[];
                bririlin.unity.util.StreamUtil.WriteInt(os, mess.Length);
                for (int j = 0; j < mess.Length; j++) {
                    bririlin.unity.util.StreamUtil.WriteInt(os, mess[j]);
                }
            }
        }

        //配列ロード
        public java.util.Vector DeserializeScripts(java.io.InputStream @is) {
            // Reads the layout written by SerializeScripts and gives a new vector of int[] in the
            // same order. A size of zero gives an empty vector, not null.
            java.util.Vector vec = new java.util.Vector();
            int size = bririlin.unity.util.StreamUtil.ReadInt(@is);
            for (int i = 0; i < size; i++) {
                int[] message = new int[bririlin.unity.util.StreamUtil.ReadInt(@is)];
                for (int j = 0; j < message.Length; j++) {
                    message[j] = bririlin.unity.util.StreamUtil.ReadInt(@is);
                }
                vec.AddElement(message);
            }
            return vec;
        }

        //月から季節を得る 0:春 1:夏 2:秋 3:冬
        public int GetSeason(int month) {
            // Takes a zero-based month and shifts it to one-based before the range tests. Month 2
            // becomes 3 and gives spring (0). Month 11 becomes 12 and month 0 becomes 1, and both
            // fall through to winter (3), as does any value outside 0 to 11.
            month++;
            if (3 <= month && month <= 5) { return 0; }
            if (6 <= month && month <= 8) { return 1; }
            if (9 <= month && month <= 11) { return 2; }
            return 3;
        }

        /// <summary>
        /// Every element must be a java.lang.JInteger, because each is cast before IntValue is
        /// read. An empty vector gives an empty array.
        /// </summary>
        public int[] IntegerVectorToIntAry(java.util.Vector ary) {
            int[] res = new int[ary.Size()];
            for (int i = 0; i < res.Length; i++) {
                res[i] = ((java.lang.JInteger)ary.ElementAt(i)).IntValue();
            }
            return res;
        }

        /// <summary>
        /// -1 stops every BGM entry whose sound state is 2 and plays nothing. If the requested
        /// track is already in state 2, it is left alone, so repeat calls do not restart it.
        /// Otherwise each BGM entry in state 2 is stopped before the new track starts.
        /// </summary>
        public void PlayBgm(int bgm) {
            if (bgm == -1) {
                for (int i = 0; i < BGM.Length; i++) {
                    if (resSound_.sound[BGM[i]].GetState() == 2) {
                        resSound_.sound[BGM[i]].Stop();
                    }
                }
                return;
            }

            // The check comes before the stop loop, so a track that is already playing is not
            // stopped and restarted.
            if (resSound_.sound[bgm].GetState() == 2) {
                return;
            }
            for (int i = 0; i < BGM.Length; i++) {
                if (resSound_.sound[BGM[i]].GetState() == 2) {
                    resSound_.sound[BGM[i]].Stop();
                }
            }

            SoundPlayer plr = SoundPlayer.GetInstance();
            plr.Play(resSound_.sound[bgm]);
        }

        /// <summary>
        /// -1 stops sounds in state 2 but skips null slots and the indices listed in BGM, so it
        /// leaves music to PlayBgm. Any other value plays that sound through the SoundPlayer
        /// singleton.
        /// </summary>
        public void PlaySe(int se) {
            if (se == -1) {
                for (int i = 0; i < resSound_.sound.Length; i++) {
                    if (resSound_.sound[i] == null) {
                        continue;
                    }
                    // An index that Util.Search finds in the BGM table, meaning a result other
                    // than -1, is skipped.
                    if (Util.Search(BGM, i) != -1) {
                        continue;
                    }
                    if (resSound_.sound[i].GetState() == 2) {
                        resSound_.sound[i].Stop();
                    }
                }
                return;
            }

            SoundPlayer plr = SoundPlayer.GetInstance();
            plr.Play(resSound_.sound[se]);
        }

        /// <summary>
        /// -1 stops only the jingle that Main currently holds, if there is one. Otherwise the sound
        /// is registered with Main together with the wait value, and is then played through PlaySe.
        /// </summary>
        public void PlayJingle(int jingle, int wait = 20) {
            if (jingle == -1) {
                SoundBase jin = Main.GetJingle();
                if (jin != null) {
                    SoundPlayer.GetInstance().Stop(jin);
                }
                return;
            }

            Main.SetJingle(resSound_.sound[jingle], wait);
            PlaySe(jingle);
        }

        //通信エラー情報
        public string GetHttpErrorText() {
            // A localized default message is used unless Http.GetErrorText is non-null, in which
            // case that text is returned.
            string ans = Language.LT("通信を許可し電波状況\nを確認して下さい", string.Empty);
            if (Http.GetErrorText() != null) {
                ans = Http.GetErrorText();
            }
            return ans;
        }

        //等角投影法
        public int GetIsometricX(int xi, int yi) {
            // Fixed-step projection: X = (xi - yi) * 30 and Y = (xi + yi) * 15. For example, grid
            // (2, 1) gives X = 30 and Y = 45. The overloads below take the step as a parameter
            // instead.
            return (xi * 30) - (yi * 30);
        }

        /// <summary>
        /// Same as the fixed-step Y, with stepY in place of 15. The parameter order (xi, yi, step)
        /// makes this overload and the stepped X one differ only in name.
        /// </summary>
        public int GetIsometricY(int xi, int yi, int stepY) {
            return (yi * stepY) + (xi * stepY);
        }

        public int GetIsometricX(int xi, int yi, int stepX) {
            return (xi * stepX) - (yi * stepX);
        }

        public int GetIsometricY(int xi, int yi) {
            return (yi * 15) + (xi * 15);
        }

        /// <summary>
        /// Fills and returns the same field array on every call. A caller that keeps the result
        /// must copy it before the next call.
        /// </summary>
        public int[] GetIsometric(int xi, int yi) {
            getIsometricView_tmp[0] = GetIsometricX(xi, yi);
            getIsometricView_tmp[1] = GetIsometricY(xi, yi);
            return getIsometricView_tmp;
        }

        //ofsはセルのずれ
        public int[] GetCellCenter(int xi, int yi, int ofsx, int ofsy) {
            // Adds 30 and 15 to the projected corner. The ofs values then shift the point
            // diagonally. Grid (1, 0) with offset (2, 1) gives X = 30 + 30 + (2 - 1) * 2 = 62 and
            // Y = 15 + 15 + 3 = 33. The returned array is a shared buffer.
            getCellCenter_tmp[0] = GetIsometricX(xi, yi) + 30 + ((ofsx - ofsy) * 2);
            getCellCenter_tmp[1] = GetIsometricY(xi, yi) + 15 + (ofsx + ofsy);
            return getCellCenter_tmp;
        }

        public int[] GetCellCenter(int xi, int yi) {
            return GetCellCenter(xi, yi, 0, 0);
        }

        /// <summary>
        /// Isometric to top view: topX = isoX + 2 * isoY and topY = isoY - isoX / 2. For example,
        /// iso (30, 45) gives top view (120, 30). The array form below writes into a shared buffer.
        /// </summary>
        public int TransormTopViewX(int isoX, int isoY) {
            return isoX + (isoY * 2);
        }

        public int TransormTopViewY(int isoX, int isoY) {
            return isoY - (isoX / 2);
        }

        //上ビュー
        public int[] TransormTopView(int isoX, int isoY) {
            transormTopView_tmp[0] = TransormTopViewX(isoX, isoY);
            transormTopView_tmp[1] = TransormTopViewY(isoX, isoY);
            return transormTopView_tmp;
        }

        /// <summary>
        /// Inverse of the top-view transform: isoX = topX / 2 - topY and isoY = (topY + topX / 2) /
        /// 2. Top view (120, 30) gives back (30, 45). Integer division truncates, so odd values may
        /// not round-trip exactly.
        /// </summary>
        public int TransormIsometricViewX(int topX, int topY) {
            return (topX / 2) - topY;
        }

        public int TransormIsometricViewY(int topX, int topY) {
            return (topY + (topX / 2)) / 2;
        }

        //等角投影ビュー
        public int[] TransormIsometricView(int topX, int topY) {
            transormIsometricView_tmp[0] = TransormIsometricViewX(topX, topY);
            transormIsometricView_tmp[1] = TransormIsometricViewY(topX, topY);
            return transormIsometricView_tmp;
        }

        /// <summary>
        /// Places hi in the upper 32 bits. lo is masked to its low 32 bits first, because a
        /// negative lo would otherwise be sign-extended and fill the upper half. For example, hi =
        /// 1 and lo = -1 give 0x1FFFFFFFF, which is 8589934591.
        /// </summary>
        public long IntsToLong(int hi, int lo) {
            return ((long)hi << 32) | (lo & 0xFFFFFFFFL);
        }

        /// <summary>
        /// Appends the file, index and date fields as '&amp;' parameters, with the date wrapped in
        /// parentheses, so url must already carry a query part. The body is passed to Http.Connect
        /// as it is.
        /// </summary>
        void Post(String url, String file, String index, String date, byte[] data) {
            Http.Connect(url + "&file=" + file + "&index=" + index + "&date=(" + date + ")", data, true);
        }

        /// <summary>
        /// Converts both points to top view and takes one corner of the axis-aligned box they span
        /// there. side = true uses the x of point 2 and the y of point 1, false the reverse. The
        /// corner is then converted back to isometric and returned in a shared buffer.
        /// </summary>
        public int[] GetCrossPoint(int x1, int y1, int x2, int y2, bool side) {
            int x1p = TransormTopViewX(x1, y1);
            int y1p = TransormTopViewY(x1, y1);
            int x2p = TransormTopViewX(x2, y2);
            int y2p = TransormTopViewY(x2, y2);

            if (side) {
                crossPointTmp_[0] = TransormIsometricViewX(x2p, y1p);
                crossPointTmp_[1] = TransormIsometricViewY(x2p, y1p);
            } else {
                crossPointTmp_[0] = TransormIsometricViewX(x1p, y2p);
                crossPointTmp_[1] = TransormIsometricViewY(x1p, y2p);
            }
            return crossPointTmp_;
        }

        /// <summary>
        /// Gives both corners at once: index 0 is the side = true corner and index 1 is the side =
        /// false corner. Both are written into the shared crossPoint2Tmp_ arrays.
        /// </summary>
        public int[][] GetCrossPoint(int x1, int y1, int x2, int y2) {
            int x1p = TransormTopViewX(x1, y1);
            int y1p = TransormTopViewY(x1, y1);
            int x2p = TransormTopViewX(x2, y2);
            int y2p = TransormTopViewY(x2, y2);

            crossPoint2Tmp_[0][0] = TransormIsometricViewX(x2p, y1p);
            crossPoint2Tmp_[0][1] = TransormIsometricViewY(x2p, y1p);

            crossPoint2Tmp_[1][0] = TransormIsometricViewX(x1p, y2p);
            crossPoint2Tmp_[1][1] = TransormIsometricViewY(x1p, y2p);

            return crossPoint2Tmp_;
        }

        /// <summary>
        /// Converts the day count from DateToDays into seconds (24 * 60 * 60 per day) and adds
        /// time, which is taken to be seconds.
        /// </summary>
        public int DateToTime(int year, int month, int day, int time) {
            return DateToDays(year, month, day) * 24 * 60 * 60 + time;
        }

        /// <summary>
        /// Each month counts as 28 days and each week as 7. The year is scaled by
        /// AppData.CHIP_SNOW_POUDER.
        /// </summary>
        public int DateToDays(int year, int month, int week) {
            return (year * AppData.CHIP_SNOW_POUDER) + (month * 28) + (week * 7);
        }

        /// <summary>
        /// Runs CheckMyData first, then changes the balance stored in save_.lngs[0]. Sound 59 plays
        /// only when add is positive and se is true. SetMoney runs after the change, and the new
        /// balance is returned.
        /// </summary>
        public long AddMoney(long add, bool se = true) {
            CheckMyData();
            save_.lngs[0] = Clamp(save_.lngs[0] + add, long.MinValue, long.MaxValue);
            if (add > 0 && se) {
                PlaySe(59);
            }
            SetMoney();
            return save_.lngs[0];
        }

        /// <summary>
        /// Mirror of AddMoney: subtracts from save_.lngs[0], plays sound 60 only for a positive
        /// amount when se is true, calls SetMoney and returns the new balance.
        /// </summary>
        public long SubMoney(long sub, bool se = true) {
            CheckMyData();
            save_.lngs[0] = Clamp(save_.lngs[0] - sub, long.MinValue, long.MaxValue);
            if (sub > 0 && se) {
                PlaySe(60);
            }
            SetMoney();
            return save_.lngs[0];
        }

        /// <summary>
        /// Research points are handled by AddPoint and SubPoint. These two wrappers only pass the
        /// value on and return its result.
        /// </summary>
        public int AddResearch(int add) {
            return AddPoint(add);
        }

        public int SubResearch(int sub) {
            return SubPoint(sub);
        }

        /// <summary>
        /// Quarter-turn rotation. dir 1 maps (x, y) to (-y, x), so (2, 1) becomes (-1, 2); dir 2
        /// negates both; any other value than 0, 1 or 2 is treated as the third turn, (y, -x). The
        /// result is written into a shared buffer.
        /// </summary>
        public int[] RotatePoint(int x, int y, int dir) {
            if (dir == 0) {
                rotatePoint_tmp[0] = x;
                rotatePoint_tmp[1] = y;
            } else if (dir == 1) {
                rotatePoint_tmp[0] = -y;
                rotatePoint_tmp[1] = x;
            } else if (dir == 2) {
                rotatePoint_tmp[0] = -x;
                rotatePoint_tmp[1] = -y;
            } else {
                rotatePoint_tmp[0] = y;
                rotatePoint_tmp[1] = -x;
            }
            return rotatePoint_tmp;
        }

        /// <summary>
        /// 全てのメニュー画面を削除する
        /// </summary>
        /// <returns>リストに削除以外の画面が無い場合はTrue</returns>
        public bool RemoveAllMenuForms() {
            form.FormManager fm = form.FormManager.GetInstance();
            int listSize = fm.GetFormsNum();
            // Walks from the last index down, so popping a form never moves one that has not been
            // checked yet. Only forms with FORMID_SUB whose IsMenu is true are popped.
            for (int i = listSize - 1; i >= 0; i--) {
                var f = fm.GetForm(i);
                if (f.GetId() != FORMID_SUB) continue;
                var fs = (form.SubForm)f;
                if (fs.IsMenu()) fm.Pop(fs);
            }
            // true is returned on every path, whatever was removed.
            return true;
        }

        /// <summary>
        /// Parses comma-separated integers; "3,4" gives [3, 4]. The nested forms split on '&amp;'
        /// and then '@', so "1,2&amp;3@4" gives [[[1, 2], [3]], [[4]]].
        /// </summary>
        public static int[] GetIntArray(String src) {
            String[] strAry = bririlin.unity.util.StringUtil.Split(src, ",");
            int[] intAry = new int[strAry.Length];
            for (int i = 0; i < intAry.Length; i++) {
                intAry[i] = java.lang.JInteger.ParseInt(strAry[i]);
            }
            return intAry;
        }

        public static int[][] GetInt2Array(String src) {
            String[] strAry = bririlin.unity.util.StringUtil.Split(src, "&");
            int[][] intAry = new int[strAry.Length][];
            for (int i = 0; i < intAry.Length; i++) {
                intAry[i] = GetIntArray(strAry[i]);
            }
            return intAry;
        }

        public static int[][][] GetInt3Array(String src) {
            String[] strAry = bririlin.unity.util.StringUtil.Split(src, "@");
            int[][][] intAry = new int[strAry.Length][][];
            for (int i = 0; i < intAry.Length; i++) {
                intAry[i] = GetInt2Array(strAry[i]);
            }
            return intAry;
        }

        /// <summary>
        /// Layout: an int count, then one byte per flag, 1 for true and 0 for false.
        /// SbyteArrayToBoolean reads this back.
        /// </summary>
        public byte[] BooleanToByteArray(bool[] bools) {
            java.io.ByteArrayOutputStream baos = new java.io.ByteArrayOutputStream();
            bririlin.unity.util.StreamUtil.WriteInt(baos, bools.Length);

            for (int i = 0; i < bools.Length; i++) {
                bririlin.unity.util.StreamUtil.WriteByte(baos, (sbyte)(bools[i] ? 1 : 0));
            }
            byte[] data = baos.ToByteArray();
            baos.Close();
            return data;
        }

        public bool[] SbyteArrayToBoolean(byte[] src) {
            return SbyteArrayToBoolean(src, -1);
        }

        /// <summary>
        /// size = -1 takes the stored count. Otherwise the array has exactly size entries and reads
        /// stop at the smaller of the two. With 5 stored and size 8, the last 3 entries stay false;
        /// with size 3, the last 2 stored bytes are ignored. Only a byte equal to 1 reads as true.
        /// </summary>
        public bool[] SbyteArrayToBoolean(byte[] src, int size) {
            java.io.ByteArrayInputStream bais = new java.io.ByteArrayInputStream(src);
            int num = bririlin.unity.util.StreamUtil.ReadInt(bais);
            if (size == -1) {
                size = num;
            }
            // A size smaller than the stored count is allowed, because the loop also stops at
            // isHit.Length.
            bool[] isHit = new bool[size];
            for (int i = 0; i < num && i < isHit.Length; i++) {
                isHit[i] = bririlin.unity.util.StreamUtil.ReadByte(bais) == 1;
            }
            bais.Close();
            return isHit;
        }

        /// <summary>
        /// Same layout as the boolean version, but each value is a full int instead of a byte.
        /// </summary>
        public byte[] IntToByteArray(int[] ints) {
            java.io.ByteArrayOutputStream baos = new java.io.ByteArrayOutputStream();
            bririlin.unity.util.StreamUtil.WriteInt(baos, ints.Length);

            for (int i = 0; i < ints.Length; i++) {
                bririlin.unity.util.StreamUtil.WriteInt(baos, ints[i]);
            }
            byte[] data = baos.ToByteArray();
            baos.Close();
            return data;
        }

        public int[] SbyteArrayToInt(byte[] src) {
            return SbyteArrayToInt(src, -1);
        }

        /// <summary>
        /// Same size rule as the boolean reader. Slots beyond the stored count stay 0, and stored
        /// values beyond size are not read.
        /// </summary>
        public int[] SbyteArrayToInt(byte[] src, int size) {
            java.io.ByteArrayInputStream bais = new java.io.ByteArrayInputStream(src);
            int num = bririlin.unity.util.StreamUtil.ReadInt(bais);
            if (size == -1) {
                size = num;
            }
            int[] ans = new int[size];
            for (int i = 0; i < num && i < ans.Length; i++) {
                ans[i] = bririlin.unity.util.StreamUtil.ReadInt(bais);
            }
            bais.Close();
            return ans;
        }

        /// <summary>
        /// Treats a frame as 1/20 s, that is 50 ms, so 30 frames give 1500. The multiplication
        /// comes first so the integer division does not truncate to whole seconds.
        /// </summary>
        public int FrameToMilliSecond(int frame) {
            return 1000 * frame / 20;
        }

        /////////////////////////////
        //文字列を縁取る
        public void DrawOutline(Graphics g, int x, int y, Seb[] seb, Image[][] images, int[] frame, int[][] offset, int lineWidth, int color) {
            //--------------
            //描画範囲を求める。
            int[] range = new int[4];
            //最初の値をセーブしておく
            java.lang.JSystem.Arraycopy(seb[0].GetBoundingRect(), 0, range, 0, range.Length);
            //最初の値をオフセットに合わせて変更しておく
            range[0] += offset[0][0];
            // The first sprite's bounding box, moved by its offset, starts the range. The loop
            // below widens it with each later sprite. Entries 0 and 1 are used as left and top,
            // and entries 2 and 3 as right and bottom.
            range[1] += offset[0][1];
            range[2] += offset[0][0];
            range[3] += offset[0][1];

            //全体から描画矩形を作る。
            for (int i = 1; i < seb.Length; i++) {
                // Grows the union box to cover every sprite at its offset. seb, images, frame and
                // offset must all be at least as long as seb.
                var rect = seb[i].GetBoundingRect();
                int left = rect[0] + offset[i][0];
                int top = rect[1] + offset[i][1];
                int right = rect[2] + offset[i][0];
                int bot = rect[3] + offset[i][1];
                if (left < range[0]) {
                    range[0] = left;
                }
                if (top < range[1]) {
                    range[1] = top;
                }
                if (right > range[2]) {
                    range[2] = right;
                }
                if (bot > range[3]) {
                    range[3] = bot;
                }
            }
            //--------------
            //エリア取り
            int areaWidth = range[2] - range[0] + lineWidth * 2;
            // The area adds lineWidth on every side, because the outline copies are drawn up to 2
            // * lineWidth from the box's left and top.
            int areaHeight = range[3] - range[1] + lineWidth * 2;

            //一度取ったImageはサイズを拡張しない
            if (imgOutline1_ != null) {
                // The two work images are shared with the single-sprite overload. They are rebuilt
                // only when too small for this area, so they never shrink, and later calls may get
                // an image larger than the area.
                if (imgOutline1_.GetWidth() < areaWidth || imgOutline1_.GetHeight() < areaHeight) {
                    graOutline1_.Dispose(false);
                    graOutline1_ = null;
                    imgOutline1_.Dispose();
                    imgOutline1_ = null;

                    graOutline2_.Dispose(false);
                    graOutline2_ = null;
                    imgOutline2_.Dispose();
                    imgOutline2_ = null;

                }
            }
            if (imgOutline1_ == null) {
                // Both images are created at the same size. Later steps fill the whole image but
                // copy only the areaWidth by areaHeight part.
                imgOutline1_ = Image.CreateImage(areaWidth, areaHeight, Image.Format.RGB24, Image.Filter.Default);
                graOutline1_ = imgOutline1_.GetGraphics();
                imgOutline2_ = Image.CreateImage(areaWidth, areaHeight, Image.Format.RGB24, Image.Filter.Default);
                graOutline2_ = imgOutline2_.GetGraphics();
            }

            //--------------
            //準備完了

            graOutline1_.SetColor(Graphics.GetColorOfRGB(EVENT_FIRST_RACE_CHAMP, EVENT_FIRST_RACE_CHAMP, EVENT_FIRST_RACE_CHAMP));
            // The fill covers the whole buffer, not just the area, so nothing from an earlier and
            // larger call remains.
            graOutline1_.FillRect(0, 0, imgOutline1_.GetWidth(), imgOutline1_.GetHeight());
            graOutline1_.SetRenderMode(0, 0, 0);
            // Each sprite is drawn at the eight positions of a 3 by 3 grid spaced lineWidth apart,
            // skipping the centre. Together they form a silhouette widened by lineWidth in each
            // direction.
            for (int i = 0; i < seb.Length; i++) {
                for (int y2 = 0; y2 < 3; y2++) {
                    for (int x2 = 0; x2 < 3; x2++) {
                        if (y2 == 1 && x2 == 1) {
                            continue;
                        }
                        seb[i].DrawFrame(graOutline1_, (x2 * lineWidth) - range[0] + offset[i][0], (y2 * lineWidth) - range[1] + offset[i][1], images[i], frame[i]);
                    }
                }
            }
            graOutline1_.SetRenderMode(0, EVENT_FIRST_RACE_CHAMP, 0);

            //---
            //色抜き
            graOutline2_.SetColor(color);
            graOutline2_.FillRect(0, 0, imgOutline2_.GetWidth(), imgOutline2_.GetHeight());
            graOutline2_.SetRenderMode(2, EVENT_FIRST_RACE_CHAMP, EVENT_FIRST_RACE_CHAMP);
            // The widened silhouette is drawn over a buffer filled with the outline colour in
            // render mode 2, using the mode values that the existing comments explain.
            graOutline2_.DrawImage(imgOutline1_, 0, 0, 0, 0, areaWidth, areaHeight);

            graOutline2_.SetRenderMode(0, 0, 0);
            for (int i = 0; i < seb.Length; i++) {
                // The original sprites go at the grid centre, (lineWidth, lineWidth) after
                // removing the range, so they sit inside the outline.
                seb[i].DrawFrame(graOutline2_, lineWidth - range[0] + offset[i][0], lineWidth - range[1] + offset[i][1], images[i], frame[i]);
            }
            graOutline2_.SetRenderMode(0, EVENT_FIRST_RACE_CHAMP, 0);

            //黒も抜きも  ARGBを0xffffffにしていれても誤差が出て抜けないので、黒とする。
            imgOutline2_.SetTransparentColor(Graphics.GetColorOfRGB(0, 0, 0));
            // The result is placed at x + range[0] - lineWidth. With range[0] = -5 and lineWidth =
            // 2, the centre copy is drawn 7 pixels into the buffer and the buffer starts at x - 7,
            // so the sprite lands at x, where it would appear if drawn directly.
            imgOutline2_.SetTransparentEnabled(true);

            //---
            //結果を出力
            g.DrawImage(imgOutline2_, x + range[0] - lineWidth, y + range[1] - lineWidth, 0, 0, areaWidth, areaHeight);
        }

        /////////////////////////////
        //文字列を縁取る
        //既存のボーダーを利用したいときはこれもしくはこれを元に作るしかない。
        public void DrawOutline(Graphics g, int x, int y, Seb seb, Image[] images, int frame, int lineWidth, int color) {
            //描画範囲を取る。
            var range = seb.GetBoundingRect();
            //横幅と縦幅
            int areaWidth = range[2] - range[0] + lineWidth * 2;
            // Single-sprite version of the method above, using one bounding box and no offsets. It
            // shares the same reused work images and the same size rule.
            int areaHeight = range[3] - range[1] + lineWidth * 2;

            //最適なサイズのImageを探す面倒はないので、決め打ちで拡大する
            if (imgOutline1_ != null) {
                //範囲が違えば作り直す。
                if (imgOutline1_.GetWidth() < areaWidth || imgOutline1_.GetHeight() < areaHeight) {
                    graOutline1_.Dispose(false);
                    graOutline1_ = null;
                    imgOutline1_.Dispose();
                    imgOutline1_ = null;

                    graOutline2_.Dispose(false);
                    graOutline2_ = null;
                    imgOutline2_.Dispose();
                    imgOutline2_ = null;

                }
            }
            if (imgOutline1_ == null) {
                imgOutline1_ = Image.CreateImage(areaWidth, areaHeight, Image.Format.RGB24, Image.Filter.Default);
                graOutline1_ = imgOutline1_.GetGraphics();
                imgOutline2_ = Image.CreateImage(areaWidth, areaHeight, Image.Format.RGB24, Image.Filter.Default);
                graOutline2_ = imgOutline2_.GetGraphics();
            }

            //白く塗りつぶして、背景として使う
            graOutline1_.SetColor(Graphics.GetColorOfRGB(EVENT_FIRST_RACE_CHAMP, EVENT_FIRST_RACE_CHAMP, EVENT_FIRST_RACE_CHAMP));
            graOutline1_.FillRect(0, 0, imgOutline1_.GetWidth(), imgOutline1_.GetHeight());

            //3*3の9回文字を描画し、OR描画で「4より大きい値があったら5」という処理を行い、色が付いている所は4以下、中心はz5となる。
            graOutline1_.SetRenderMode(0, 0, 0);
            // Same eight-position pass as the multi-sprite version. Each copy is moved by -range
            // so the box's top-left corner starts at the grid position.
            for (int y2 = 0; y2 < 3; y2++) {
                for (int x2 = 0; x2 < 3; x2++) {
                    if (y2 == 1 && x2 == 1) {
                        continue;
                    }
                    seb.DrawFrame(graOutline1_, x2 * lineWidth - range[0], y2 * lineWidth - range[1], images, frame);
                }
            }
            graOutline1_.SetRenderMode(0, EVENT_FIRST_RACE_CHAMP, 0);

            //緑一色から、4以下の部分はイメージ通りに色が付く。
            graOutline2_.SetColor(color);
            graOutline2_.FillRect(0, 0, imgOutline2_.GetWidth(), imgOutline2_.GetHeight());
            graOutline2_.SetRenderMode(2, EVENT_FIRST_RACE_CHAMP, EVENT_FIRST_RACE_CHAMP);
            graOutline2_.DrawImage(imgOutline1_, 0, 0, 0, 0, areaWidth, areaHeight);

            //元の文字を上から書き込む
            graOutline2_.SetRenderMode(0, 0, 0);
            // The centre copy at lineWidth lines up with the later output position x + range[0] -
            // lineWidth, so the sprite appears where it would without an outline.
            seb.DrawFrame(graOutline2_, lineWidth - range[0], lineWidth - range[1], images, frame);
            graOutline2_.SetRenderMode(0, EVENT_FIRST_RACE_CHAMP, 0);

            //緑は消したいので、黒を透過色とする。
            imgOutline2_.SetTransparentColor(Graphics.GetColorOfRGB(0, 0, 0));
            imgOutline2_.SetTransparentEnabled(true);

            //出力する
            g.DrawImage(imgOutline2_, x + range[0] - lineWidth, y + range[1] - lineWidth, 0, 0, areaWidth, areaHeight);
        }

        /////////////////////////////
        //文字列を縁取る
        //上と同じことを、フォントとpositionとCharで実装したもの。
        //フォントに出来ない平仮名、特殊文字、罫線などを使う場合はこれもしくはこれを元に使うしかない。
        public void DrawOutline(Graphics g, int x, int y, Image img, int u, int v, int w, int h, int lineWidth, int color) {
            //セルのサイズを作る。
            Image cell = Image.CreateImage(w + lineWidth * 2, h + lineWidth * 2, Image.Format.RGB24, Image.Filter.Default);
            // Unlike the other overloads, this one creates two images sized to the source
            // rectangle plus lineWidth on each side on every call, and disposes them before
            // returning.
            Image temp = Image.CreateImage(cell.GetWidth(), cell.GetHeight(), Image.Format.RGB24, Image.Filter.Default);
            Graphics gr = cell.GetGraphics();
            Graphics tempG = temp.GetGraphics();
            //3*3の9回文字を描画し、OR描画で「4より大きい値があったら5」という処理を行い、色が付いている所は4以下、中心は5となる。
            //白く塗りつぶして、背景に使う
            gr.SetColor(Graphics.GetColorOfRGB(EVENT_FIRST_RACE_CHAMP, EVENT_FIRST_RACE_CHAMP, EVENT_FIRST_RACE_CHAMP));
            gr.FillRect(0, 0, cell.GetWidth(), cell.GetHeight());
            gr.SetRenderMode(0, 0, 0);
            for (int iy = 0; iy < 3; iy++) {
                for (int ix = 0; ix < 3; ix++) {
                    if (iy == 1 && ix == 1) {
                        continue;
                    }
                    // Copies the (u, v, w, h) region of img at the eight outer grid positions. The
                    // centre copy is drawn later, after the colour pass.
                    gr.DrawImage(img, ix * lineWidth, iy * lineWidth, u, v, w, h);
                }
            }
            gr.SetRenderMode(0, EVENT_FIRST_RACE_CHAMP, 0);
            //緑一色から、4以下の部分はイメージ通りに色が付く。
            tempG.SetColor(color);
            tempG.FillRect(0, 0, temp.GetWidth(), temp.GetHeight());
            tempG.SetRenderMode(2, EVENT_FIRST_RACE_CHAMP, EVENT_FIRST_RACE_CHAMP);
            tempG.DrawImage(cell, 0, 0);
            //本文字を上から描画する。
            tempG.SetRenderMode(0, 0, 0);
            // The centre copy at (lineWidth, lineWidth) matches the output at (x - lineWidth, y -
            // lineWidth), so the region's top-left corner lands at (x, y).
            tempG.DrawImage(img, lineWidth, lineWidth, u, v, w, h);
            tempG.SetRenderMode(0, EVENT_FIRST_RACE_CHAMP, 0);
            //緑は消したいので、黒を透過色とする。
            temp.SetTransparentColor(Graphics.GetColorOfRGB(0, 0, 0));
            temp.SetTransparentEnabled(true);
            //出力する
            g.DrawImage(temp, x - lineWidth, y - lineWidth);
            // Both Graphics and both Images are disposed only after the final draw to g, which
            // still reads temp.
            gr.Dispose(false);
            cell.Dispose();
            tempG.Dispose(false);
            temp.Dispose();
        }

        /// <summary>
        /// データリストのIDをインデックスにする
        /// </summary>
        public T[] AdjustDataList<T>(T[] list) where T : data.BaseData {
            // The array size is the largest id plus one, and each entry is placed at its own id.
            // Ids 2 and 5 give a length-6 array with the other slots null; with duplicate ids the
            // later entry wins. An empty list gives a one-slot array holding null, and entries
            // must be non-null.
            int size = 0;
            for (int i = 0; i < list.Length; i++) {
                if (size < list[i].id_) {
                    size = list[i].id_;
                }
            }
            size++;
            T[] ans = new T[size];
            for (int i = 0; i < list.Length; i++) {
                // Ids must be non-negative, because size starts at 0 and each id is used directly
                // as an index.
                ans[list[i].id_] = list[i];
            }
            return ans;
        }

        /// <summary>
        /// タイムゾーン確認
        /// </summary>
        public static bool CheckTimeZone(int time, int start, int end) {
            // Half-open window [start, end). When start > end, it wraps past the top of the range:
            // start 22 and end 5 accept 23 and 3 but not 10. start == end takes the second branch
            // and is always false.
            if (start > end) {
                return (start <= time || time < end);
            } else {
                return (start <= time && time < end);
            }
        }


    }
}
