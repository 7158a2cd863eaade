/*
 * Restores the whole game state from one save blob. The blob is either passed in and decompressed
 * when OssManager.IsUseOss is set, or read from the record store. It is loaded into a Property
 * whose bins array holds one serialized section per slot, and each section is read in a fixed
 * order through a ByteArrayInputStream into this object's fields, with step marking progress for
 * the error log. After the read, fixes driven by save_.ints[13] and one-time flags adjust items,
 * entries and the map. Every bins slot is then emptied once the service has read slot 0.
 */
using Assets.MonkeyScript;
using bririlin.common.cfg;
using bririlin.unity;
using bririlin.unity.system;
using bririlin.unity.ui;
using bririlin.unity.util;
using main;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace main
{
    public partial class AppData : SaveRecorder
    {
        /// <summary>
        /// Two failures return quietly with CYReceiver.RealTimeError set instead of throwing: a
        /// blob that cannot be decompressed, and a save whose stored player id differs from the
        /// current player. Any other failure during the read is rethrown from the catch below.
        /// </summary>
        public void LoadGame(byte[] data = null)
        {
            bririlin.unity.io.RecordStore rs = null;
            java.io.ByteArrayInputStream bis = null;
            if (OssManager.IsUseOss)
            {
                try
                {
                    // This runs before SaveSystem and before any field is replaced, so a failed
                    // decompression leaves the loaded game untouched.
                    data = CompressioManager.Instance.DecompressionMemoryData(data); 
                }
                catch (System.Exception ex)
                {
                    MonkeyGameLog.SendGameError("LoadGame DecompressionMemoryData error " + ex?.Message);
                    CYReceiver.RealTimeError = true;
                    CYReceiver.RealTimeErrorMsg = "加载游戏存档失败,请联系客服(30021)\n" + ex?.Message;
                    return;
                }
            }

            // システムデータを保存
            this.SaveSystem();

            int size;
            // step only marks the last section started, and it is logged on failure. The values
            // are not contiguous and some are assigned twice in a row, so a logged number locates
            // the failing section only roughly.
            int step = 0;

            // パーツ売上
            this.salePartsList_ = new System.Collections.Generic.List<game.Parts>();

            try
            {
                // フィールドデータ読み込み
                if (data == null)
                {
                    // The record store is opened only when no blob was passed in. The finally
                    // block closes it on every exit path, including the early return on an id
                    // mismatch.
                    rs = bririlin.unity.io.RecordStore.OpenRecordStore(0);
                    data = bririlin.unity.io.RecordStore.ReadRecord(0, 1);
                }
                // The defaults give every slot its shape and Load then fills them from the blob.
                // The ints, lngs, bins and pros indexes used below must match the ones the save
                // was written with.
                this.save_ = new Property(AppData.defSaveP_, AppData.defSaveI_, AppData.defSaveL_, AppData.defSaveS_, AppData.defSaveB_);
                this.save_.Load(data);
                // By this point save_ and salePartsList_ have already been replaced, so returning
                // here leaves those loaded even though the rest of the game is not.
                if (this.save_.lngs[21] != Singleton<Globals>.Instance.MGameDataManager.MActorData.PlayerID)
                {
                    CYReceiver.RealTimeErrorMsg = "您本地存档数据有误(30031)";
                    CYReceiver.RealTimeError = true;
                    return;
                }
                step = 1;

                this.NewData();
                // Map
                this.mapFactory_ = this.LoadMap("factory0" + this.save_.ints[16] + ".mab");
                step = 2;

                // BeginDeserialize is paired with EndDeserialize after the groups' Deserialize2,
                // and every DataPack read in between, including gifts and store stock, is read
                // within that span.
                game.DataPack.BeginDeserialize();

                // strTable_
                this.strTable_ = new java.util.Vector();
                // An empty section leaves strTable_ empty; otherwise the section is an int count
                // followed by that many strings.
                if (this.save_.bins[19].Length > 0)
                {
                    bis = new java.io.ByteArrayInputStream(this.save_.bins[19]);
                    size = bririlin.unity.util.StreamUtil.ReadInt(bis);
                    for (int i = 0; i < size; i++)
                    {
                        this.strTable_.AddElement(bririlin.unity.util.StreamUtil.ReadString(bis));
                    }
                    bis.Close();
                }

                step = 3;

                // スクリプト読み込み
                bis = new java.io.ByteArrayInputStream(this.save_.bins[6]);
                this.popupScriptBuffer_ = new java.util.Vector();
                size = bririlin.unity.util.StreamUtil.ReadInt(bis);
                for (int i = 0; i < size; i++)
                {
                    // Each entry is a byte count of script ids, the ids as ints, then startId, the
                    // condition string, key, value, interval and intervalCount. They are kept as
                    // an object[] in that order, so code reading popupScriptBuffer_ depends on
                    // these positions.
                    int[] scriptId = new int[bririlin.unity.util.StreamUtil.ReadByte(bis)];
                    for (int j = 0; j < scriptId.Length; j++)
                    {
                        scriptId[j] = bririlin.unity.util.StreamUtil.ReadInt(bis);
                    }
                    int startId = bririlin.unity.util.StreamUtil.ReadInt(bis);
                    string condition = bririlin.unity.util.StreamUtil.ReadString(bis);
                    int key = bririlin.unity.util.StreamUtil.ReadInt(bis);
                    int value = bririlin.unity.util.StreamUtil.ReadInt(bis);
                    int interval = bririlin.unity.util.StreamUtil.ReadInt(bis);
                    int intervalCount = bririlin.unity.util.StreamUtil.ReadInt(bis);
                    popupScriptBuffer_.AddElement(new object[] { scriptId, new java.lang.JInteger(startId), condition, new java.lang.JInteger(key), new java.lang.JInteger(value), new java.lang.JInteger(interval), new java.lang.JInteger(intervalCount) });
                }
                bis.Close();
                step = 4;

                // キャラ読み込み
                bis = new java.io.ByteArrayInputStream(this.save_.bins[3]);
                // Every character is first rebuilt from characterSource_, adjusted, reset and
                // given NewGame. Characters absent from the save therefore keep fresh state, while
                // saved ones are overwritten below.
                this.characters_ = new data.Character[this.characterSource_.Length];
                for (int i = 0; i < this.characterSource_.Length; i++)
                {
                    this.characters_[i] = new data.Character(this.characterSource_[i]);
                }

                this.characters_ = this.AdjustDataList<data.Character>(this.characters_);

                this.ResetCharaStatus();

                for (int i = 0; i < this.characters_.Length; i++)
                {
                    if (this.characters_[i] != null)
                    {
                        this.characters_[i].NewGame();
                    }
                }
                System.Collections.Generic.List<data.Character> charaList = new System.Collections.Generic.List<data.Character>();
                size = bririlin.unity.util.StreamUtil.ReadInt(bis);
                for (int i = 0; i < size; i++)
                {
                    int type = bririlin.unity.util.StreamUtil.ReadInt(bis);
                    // A type past the end grows the array to type + 1 and keeps the old entries.
                    // With 10 slots and type 12, the array becomes 13 long, slots 10 and 11 stay
                    // null, and slot 12 gets a new Character.
                    if (type >= this.characters_.Length)
                    {
                        data.Character[] target = new data.Character[type + 1];
                        System.Array.Copy(this.characters_, target, this.characters_.Length);
                        this.characters_ = target;
                    }

                    if (type < this.characters_.Length)
                    {
                        if (this.characters_[type] == null)
                        {
                            this.characters_[type] = new data.Character(type);
                        }
                        this.characters_[type].Deserialize(bis);
                        // Only characters actually read from the save are collected, and only
                        // these get DeserializeFinal after EndDeserialize.
                        charaList.Add(this.characters_[type]);
                    }
                }
                bis.Close();
                step = 6;
                // 人型読み込み
                bis = new java.io.ByteArrayInputStream(this.save_.bins[2]);
                this.allHumans_ = DeserializeHumans(bis);
                bis.Close();

                this.keepChindons_ = new System.Collections.Generic.List<game.Human>();
                // A missing or empty section leaves keepChindons_ empty, so saves written without
                // it still load.
                if (this.save_.bins[45] != null && this.save_.bins[45].Length > 0)
                {
                    bis = new java.io.ByteArrayInputStream(this.save_.bins[45]);
                    size = bririlin.unity.util.StreamUtil.ReadInt(bis);
                    for (int i = 0; i < size; i++)
                    {
                        game.Human human = new game.Human();
                        human.Deserialize(bis);
                        this.keepChindons_.Add(human);
                    }
                    bis.Close();
                }

                step = 7;
                // キャストリストを作る
                this.humans_ = new java.util.Vector[5];
                for (int i = 0; i < this.humans_.Length; i++)
                {
                    this.humans_[i] = new java.util.Vector();
                }
                for (int i = 0; i < this.allHumans_.Size(); i++)
                {
                    game.Human human = (game.Human)this.allHumans_.ElementAt(i);
                    // humans_ has five buckets indexed by type_; a type outside 0 to 4 throws and
                    // aborts the load through the catch below.
                    this.humans_[human.type_].AddElement(human);
                }

                step = 8;
                // イベントデータ
                eventNum_ = new int[eventData_.Length];
                // The shorter of the stored and current counts is copied: 120 stored against 100
                // events copies 100, and 80 stored leaves the last 20 at zero.
                int length = save_.pros[0].ints.Length;
                if (length > eventNum_.Length)
                {
                    length = eventNum_.Length;
                }
                java.lang.JSystem.Arraycopy(save_.pros[0].ints, 0, eventNum_, 0, length);

                step = 9;
                // 遅延イベント
                this.delayEvents_ = new System.Collections.Generic.List<game.DelayEvent>();
                bis = new java.io.ByteArrayInputStream(this.save_.bins[1]);
                size = bririlin.unity.util.StreamUtil.ReadInt(bis);
                for (int i = 0; i < size; i++)
                {
                    game.DelayEvent e = new game.DelayEvent();
                    e.Deserialize(bis);
                    this.delayEvents_.Add(e);
                }
                bis.Close();

                step = 10;
                // 記録報告
                bis = new java.io.ByteArrayInputStream(this.save_.bins[4]);
                // A short or broken section is tolerated: values read before the failure stay, the
                // rest keep their initial values, and loading goes on.
                try
                {
                    recordReports_ = java.util.JTool.MakeArray<Int64[][][]>(2, 2, 6);
                    for (int i = 0; i < recordReports_.Length; i++)
                    {
                        for (int j = 0; j < recordReports_[i].Length; j++)
                        {
                            for (int k = 0; k < recordReports_[i][j].Length; k++)
                            {
                                recordReports_[i][j][k] = bririlin.unity.util.StreamUtil.ReadLong(bis);
                            }
                        }
                    }
                }
                catch (System.Exception)
                {

                }
                bis.Close();

                step = 15;

                step = 16;
                // グループ
                bis = new java.io.ByteArrayInputStream(this.save_.bins[8]);
                // The group count is stored as a single byte. Each group gets its index before
                // reading, and its second pass, Deserialize2, waits until all data lists are
                // loaded.
                size = bririlin.unity.util.StreamUtil.ReadByte(bis);
                this.groups_ = new game.Group[size];
                for (int i = 0; i < this.groups_.Length; i++)
                {
                    this.groups_[i] = new game.Group(i);
                    this.groups_[i].Deserialize(bis);
                }
                bis.Close();

                step = 18;

                // 履歴
                bis = new java.io.ByteArrayInputStream(this.save_.bins[44]);
                // history_ already exists and is filled in place; it is started with owner_ only
                // after the whole read.
                this.history_.Deserialize(bis);
                bis.Close();

                //=============================================
                // データ（リスト）読み込みここから
                //=============================================
                
                object[][] dList = this.GetDataList();

                for (int i = 0; i < dList.Length; i++)
                {
                    // Each row holds the target array, its bins slot as a JInteger (-1 when it has
                    // none) and the id that SetDataList uses. A section is an int array length, an
                    // int entry count, then for each entry its type, byte size and data.
                    data.BaseData[] data_ = (data.BaseData[])dList[i][0];
                    int boi = ((java.lang.JInteger)dList[i][1]).IntValue();
                    if (boi == -1 || data_ == null || this.save_.bins[boi] == null || this.save_.bins[boi].Length <= 0)
                    {
                        continue;
                    }

                    bis = new java.io.ByteArrayInputStream(this.save_.bins[boi]);

                    int arrayLength = bririlin.unity.util.StreamUtil.ReadInt(bis);
                    size = bririlin.unity.util.StreamUtil.ReadInt(bis);

                    // The element type is taken from the runtime array, so a grown array and any
                    // new entry have the concrete subclass; new entries are created through its
                    // constructor taking the type number.
                    Type elemType = data_.GetType().GetElementType();

                    // 格納する配列の大きさが足りない場合拡張する
                    if (arrayLength > data_.Length)
                    {
                        // data_ is a local reference, so the larger array must be stored back
                        // through SetDataList. A save with arrayLength 300 against 250 current
                        // entries gets a 300-slot array whose first 250 slots hold the old
                        // entries.
                        System.Array target = System.Array.CreateInstance(elemType, arrayLength);
                        System.Array.Copy(data_, 0, target, 0, data_.Length);
                        data_ = (data.BaseData[])target;
                        this.SetDataList((int)dList[i][2], data_);
                    }

                    for (int j = 0; j < size; j++)
                    {
                        int type = bririlin.unity.util.StreamUtil.ReadInt(bis);
                        int serializeSize = bririlin.unity.util.StreamUtil.ReadInt(bis);

                        if (type >= 0 && type < data_.Length)
                        {
                            if (data_[type] == null)
                            {
                                data_[type] = (data.BaseData)Activator.CreateInstance(elemType, type);
                            }
                            data_[type].Deserialize(bis);
                        }
                        else
                        {
                            // An out-of-range entry is skipped by its recorded byte size so the
                            // next entry starts at the right offset.
                            bis.Skip(serializeSize);
                        }
                    }
                    bis.Close();
                }

                // 抽選限定時間の解除
                for (int i = 0; i < this.limitedLotData_.Length; i++)
                {
                    // Limited lottery slots whose name_ is still null after loading are dropped.
                    if (this.limitedLotData_[i] != null && this.limitedLotData_[i].name_ == null)
                    {
                        this.limitedLotData_[i] = null;
                    }
                }

                //=============================================
                // データ読み込みここまで
                //=============================================

                // チームマネージャ初期化
                this.garage_ = new System.Collections.Generic.List<game.Car>();
                bis = new java.io.ByteArrayInputStream(this.save_.bins[17]);
                // The car count is one byte, unlike most counts here, which are ints.
                size = bririlin.unity.util.StreamUtil.ReadByte(bis);
                for (int i = 0; i < size; i++)
                {
                    game.Car garage = new game.Car(0);
                    garage.Deserialize(bis);
                    this.garage_.Add(garage);
                }
                bis.Close();
                step = 25;

                bis = new java.io.ByteArrayInputStream(this.save_.bins[22]);
                // store_ is filled in place, while owner_ is created fresh before reading.
                this.store_.Deserialize(bis);
                bis.Close();

                bis = new java.io.ByteArrayInputStream(this.save_.bins[26]);
                this.owner_ = new game.Owner();
                this.owner_.Deserialize(bis);
                bis.Close();

                bis = new java.io.ByteArrayInputStream(this.save_.bins[27]);
                // mapFactory_, chosen by ints[16] when the map was loaded above, gets its saved
                // state now; its final pass and Setup come only after EndDeserialize.
                this.mapFactory_.Deserialize(bis);
                bis.Close();

                this.lotteryGiftBuffer_ = new System.Collections.Generic.List<game.DataPack>();
                if (this.save_.bins[28].Length > 0)
                {
                    bis = new java.io.ByteArrayInputStream(this.save_.bins[28]);
                    size = bririlin.unity.util.StreamUtil.ReadInt(bis);
                    for (int i = 0; i < size; i++)
                    {
                        game.DataPack gift = new game.DataPack();
                        gift.Deserialize(bis);
                        this.lotteryGiftBuffer_.Add(gift);
                    }
                    bis.Close();
                }

                this.usingItems_ = new System.Collections.Generic.List<long[]>();
                if (this.save_.bins[37] != null && this.save_.bins[37].Length > 0)
                {
                    bis = new java.io.ByteArrayInputStream(this.save_.bins[37]);
                    this.usingItems_ = new System.Collections.Generic.List<long[]>(bririlin.unity.util.StreamUtil.ReadArray<long[][]>(bis, 4));
                    bis.Close();
                }

                bis = new java.io.ByteArrayInputStream(this.save_.bins[30]);
                this.touchGuide_ = (int[][])bririlin.unity.util.StreamUtil.ReadArray(bis, java.util.JTool.MakeArray<int[][]>(25, 4), 4);
                bis.Close();

                this.audienceGifts_ = new System.Collections.Generic.List<object[]>();
                if (this.save_.bins[32].Length > 0)
                {
                    bis = new java.io.ByteArrayInputStream(this.save_.bins[32]);
                    size = bririlin.unity.util.StreamUtil.ReadInt(bis);
                    for (int i = 0; i < size; i++)
                    {
                        int giveTime = bririlin.unity.util.StreamUtil.ReadInt(bis);
                        game.DataPack gift = new game.DataPack();
                        gift.Deserialize(bis);
                        this.audienceGifts_.Add(new object[] { giveTime, gift });
                    }
                    bis.Close();
                }

                // Both logs are reset first, so any failure while reading or unpacking, caught
                // below, leaves them empty instead of half filled, and the load continues.
                for (int i = 0; i < this.matchLog_.Length; i++)
                {
                    this.matchLog_[i] = new System.Collections.Generic.List<game.multiplay.BattleLog>();
                }
                try
                {
                    if (this.save_.bins[34] != null && this.save_.bins[34].Length > 0)
                    {
                        bis = new java.io.ByteArrayInputStream(this.save_.bins[34]);
                        this.matchLog_[0] = new System.Collections.Generic.List<game.multiplay.BattleLog>(bririlin.unity.util.StreamUtil.ReadArray<game.multiplay.BattleLog[]>(bis, 4));
                        this.matchLog_[1] = new System.Collections.Generic.List<game.multiplay.BattleLog>(bririlin.unity.util.StreamUtil.ReadArray<game.multiplay.BattleLog[]>(bis, 4));
                        bis.Close();
                    }
                    for (int i = 0; i < this.matchLog_.Length; i++)
                    {
                        for (int j = 0; j < this.matchLog_[i].Count; j++)
                        {
                            this.matchLog_[i][j].UnpackInfo();
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    if (bririlin.common.cfg.Config.PRINT)
                    {
                        Log.Info(ex);
                    }
                    for (int i = 0; i < this.matchLog_.Length; i++)
                    {
                        this.matchLog_[i].Clear();
                    }
                }

                bis = new java.io.ByteArrayInputStream(this.save_.bins[35]);
                size = bririlin.unity.util.StreamUtil.ReadInt(bis);
                for (int i = 0; i < size; i++)
                {
                    // Teams are read in order into the existing defaultOnlineTeams_ slots, so the
                    // stored count must not exceed the number of slots.
                    this.defaultOnlineTeams_[i].Deserialize(bis);
                }
                bis.Close();

                this.reserveTask_ = new System.Collections.Generic.List<game.ReserveTask>();
                bis = new java.io.ByteArrayInputStream(this.save_.bins[36]);
                size = bririlin.unity.util.StreamUtil.ReadInt(bis);
                for (int i = 0; i < size; i++)
                {
                    game.ReserveTask task = new game.ReserveTask();
                    task.Deserialize(bis);
                    this.reserveTask_.Add(task);
                }
                bis.Close();

                // salePartsList_ was already emptied at the start; here it is replaced again with
                // the saved parts.
                this.salePartsList_ = new System.Collections.Generic.List<game.Parts>();
                bis = new java.io.ByteArrayInputStream(this.save_.bins[39]);
                size = bririlin.unity.util.StreamUtil.ReadInt(bis);
                for (int i = 0; i < size; i++)
                {
                    game.Parts parts = new game.Parts();
                    parts.Deserialize(bis);
                    this.salePartsList_.Add(parts);
                }
                bis.Close();

                this.compensations_ = new System.Collections.Generic.List<string>();
                if (this.save_.bins[47] != null && this.save_.bins[47].Length > 0)
                {
                    bis = new java.io.ByteArrayInputStream(this.save_.bins[47]);
                    this.compensations_ = new System.Collections.Generic.List<string>(bririlin.unity.util.StreamUtil.ReadArray<string[]>(bis, 4));
                    bis.Close();
                }

                if (this.save_.bins[49].Length <= 0)
                {
                    this.lastPlayPoint_ = this.GetPlayPoint();
                    this.lastPlayPointDetails_ = this.GetPlayPointDetails();
                    this.playPointHighScore_ = 0L;
                }
                else
                {
                    bis = new java.io.ByteArrayInputStream(this.save_.bins[49]);

                    // When ints[13] is below 24, the section starts with a play point and a 6 by 2
                    // details block. These are read only to move past them, because both values
                    // are recomputed right after; the high score follows in every format.
                    if (this.save_.ints[13] < 24)
                    {
                        this.lastPlayPointDetails_ = java.util.JTool.MakeArray<Int64[][]>(6, 2);
                        this.lastPlayPoint_ = bririlin.unity.util.StreamUtil.ReadLong(bis);
                        for (int i = 0; i < this.lastPlayPointDetails_.Length; i++)
                        {
                            for (int j = 0; j < this.lastPlayPointDetails_[i].Length; j++)
                            {
                                this.lastPlayPointDetails_[i][j] = bririlin.unity.util.StreamUtil.ReadLong(bis);
                            }
                        }
                    }
                    this.lastPlayPoint_ = this.GetPlayPoint();
                    this.lastPlayPointDetails_ = this.GetPlayPointDetails();

                    this.playPointHighScore_ = bririlin.unity.util.StreamUtil.ReadLong(bis);
                }
                // When bins[49] was empty, bis still refers to the stream closed before, so this
                // closes it again.
                bis.Close();

                // 簡易スクリプトデータ初期化
                this.InitCheckScriptData();
                // The number of ints read after the wait value is the length of checkScriptIndex_
                // as InitCheckScriptData leaves it.
                bis = new java.io.ByteArrayInputStream(this.save_.bins[31]);
                this.checkScriptWait_ = bririlin.unity.util.StreamUtil.ReadInt(bis);
                for (int i = 0; i < this.checkScriptIndex_.Length; i++)
                {
                    this.checkScriptIndex_[i] = bririlin.unity.util.StreamUtil.ReadInt(bis);
                }
                bis.Close();

                step = 26;
                for (int i = 0; i < this.groups_.Length; i++)
                {
                    this.groups_[i].Deserialize2();
                }
                // EndDeserialize comes after every section and after the groups' second pass; the
                // DeserializeFinal calls below depend on following it.
                game.DataPack.EndDeserialize();

                step = 27;
                foreach (data.Character chara in charaList)
                {
                    if (chara == null) continue;
                    chara.DeserializeFinal();
                }
                foreach (data.TeamData team in this.teamData_)
                {
                    if (team == null) continue;
                    team.DeserializeFinal();
                }
                foreach (data.EntryData entry in this.entryData_)
                {
                    if (entry == null) continue;
                    entry.DeserializeFinal();
                }
                this.mapFactory_.DeserializeFinal();
                this.mapFactory_.Setup(0, false);

                for (int i = 0; i < this.entryData_.Length; i++)
                {
                    if (this.entryData_[i] == null) continue;
                    if (this.entryData_[i].type_ == 0 || this.entryData_[i].type_ == 1)
                    {
                        for (int j = 0; j < this.entryData_[i].racers_.Length; j++)
                        {
                            // For entries of type 0 or 1, each racers_ row holds a team id at [0]
                            // and a character id at [2]; ids outside characters_ are ignored.
                            int charaId = this.entryData_[i].racers_[j][2];
                            if (charaId >= 0 && charaId < this.characters_.Length)
                            {
                                this.characters_[charaId].team_ = this.GetTeam(this.entryData_[i].racers_[j][0]);
                            }
                        }
                    }
                }

                step = 28;

                step = 29;
            }
            //=============================================
            // errorここから
            //=============================================

            catch (System.Exception ex)
            {
                // The step is logged only when DEBUG is set; the exception is then passed on after
                // finally closes the open stream and record store.
                if (bririlin.common.cfg.Config.DEBUG)
                {
                    Log.Info("load err=" + step, null);
                }
                throw ex;
            }
            finally
            {
                if (bis != null)
                {
                    bis.Close();
                }
                bis = null;
                if (rs != null)
                {
                    rs.CloseRecordStore();
                }
                rs = null;
            }
            //=============================================
            // errorここまで
            //=============================================

            system.BririlinService ks = system.BririlinService.GetInstance();
            // The service reads slot 0 before every slot is replaced by an empty array. After
            // this, save_ keeps its ints and lngs but no section data.
            ks.LoadGame(this.save_.bins[0]);

            this.objects_.Clear();
            for (int i = 0; i < this.save_.bins.Length; i++)
            {
                this.save_.bins[i] = new byte[0];
            }

            // ints[9] equal to 1 turns linear filtering on, and any other value turns it off.
            AppData.canvas_.SetLinearFilterEnable(this.save_.ints[9] == 1);

            // ints[22] and ints[23] hold entryData_ indexes or -1; an index past the current array
            // is reset to -1.
            if (this.save_.ints[23] != -1 && this.save_.ints[23] >= this.entryData_.Length)
            {
                this.save_.ints[23] = -1;
            }

            if (this.save_.ints[22] != -1 && this.save_.ints[22] >= this.entryData_.Length)
            {
                this.save_.ints[22] = -1;
            }

            // 引っ越し処理整理
            if (this.save_.ints[16] == 0 && this.Check(AppData.FLAG_MOVING1) && this.itemData_[84].acquired_ && this.itemData_[84].GetStock() == 0)
            {
                // The two items tied to the two moves get one stock back when their move flag is
                // set, they were acquired and none is left. Any stock above one is then cut back,
                // so a stock of 3 loses 2 and keeps 1.
                this.itemData_[84].AddStock(1);
            }
            if (this.save_.ints[16] == 1 && this.Check(AppData.FLAG_MOVING2) && this.itemData_[85].acquired_ && this.itemData_[85].GetStock() == 0)
            {
                this.itemData_[85].AddStock(1);
            }
            if (this.itemData_[84].GetStock() > 1)
            {
                this.itemData_[84].SubStock(this.itemData_[84].GetStock() - 1);
            }
            if (this.itemData_[85].GetStock() > 1)
            {
                this.itemData_[85].SubStock(this.itemData_[85].GetStock() - 1);
            }

            // ints[13] is checked against rising thresholds (14, 18, 20, 21, 24, 25, 32), and each
            // block runs only for saves whose value is below its threshold.
            if (this.save_.ints[13] < 21)
            {
                foreach (data.EntryData entry in this.mainGrandprix_)
                {
                    if (entry.id_ == 0) continue;
                    if (entry.levelupCount_ > 0)
                    {
                        // A main grand prix that had leveled up and is in state 1 or 4 is put back
                        // one level. Its counts are reset, its state becomes 4, and its first
                        // prize money, circuits and racers are restored; ints[23] is cleared if it
                        // held this entry's id.
                        int state = entry.state_;
                        if (state == 4 || state == 1)
                        {
                            // 開催中のエントリーIDを探して初期化
                            if (entry.id_ == this.save_.ints[23])
                            {
                                this.save_.ints[23] = -1;
                            }

                            entry.levelupCount_--;
                            entry.championCount_ = 0;
                            entry.ChangeState(4);
                            entry.prizeMoney_ = entry.prizeMoneyFirst_;
                            entry.circuits_ = Util.ArrayCopy(entry.circuitsFirst_);
                            entry.racers_ = Util.ArrayCopy(entry.racersFirst_);
                        }
                    }
                }
                data.EntryData champ = this.entryData_[0];
                if (champ.levelupCount_ > 0)
                {
                    // entryData_[0] gets the same rollback but is re-leveled with LevelUp(false),
                    // and ints[144] is set to 1.
                    int state = champ.state_;
                    if (state == 4 || state == 1)
                    {
                        // 開催中のリストにかぶっていたら初期化
                        if (champ.id_ == this.save_.ints[23])
                        {
                            this.save_.ints[23] = -1;
                        }

                        this.save_.ints[144] = 1;
                        champ.levelupCount_--;
                        champ.championCount_ = 0;
                        champ.ChangeState(4);
                        champ.LevelUp(false);
                    }
                }
            }

            if (this.save_.ints[53] >= 50)
            {
                this.On(AppData.FLAG_MOVING2);
            }

            foreach (data.EntryData e in this.entryData_)
            {
                if (e != null)
                {
                    // Entries of type 1 or 7 still in state 1 after being won at least once are
                    // moved to state 4.
                    if (e.type_ == 1 || e.type_ == 7)
                    {
                        if (e.state_ == 1 && e.championCount_ > 0)
                        {
                            e.ChangeState(4);
                        }
                    }
                }
            }

            // 噴水解放
            if (this.chipModels_[43].state_ == 1 && this.chipModels_[CHIP_FOUNTAIN].state_ == 0)
            {
                // The fountain is granted once, when chip 43 is in state 1 and the fountain is
                // still in state 0: it gets one stock, is marked new and is put in state 1.
                this.chipModels_[CHIP_FOUNTAIN].PushStock(1, 0L, string.Empty);
                this.chipModels_[CHIP_FOUNTAIN].new_ = true;
                this.chipModels_[CHIP_FOUNTAIN].ChangeState(1);
            }

            // 売上計算
            if (this.save_.ints[13] < 14)
            {
                // The sales array is indexed like itemData_, so item i takes sales[i].
                int[] sales = global::data.RankBonusData.GetRankSales();
                for (int i = 0; i < sales.Length; i++)
                {
                    if (this.itemData_[i] != null)
                    {
                        this.itemData_[i].rankBonusSales_ = sales[i];
                    }
                }
            }

            // 履歴
            this.history_.Start(this.owner_);

            if (this.save_.ints[13] < 18)
            {
                this.save_.ints[136] = 0;
                save_.ints[137] = 1;
            }

            /////////////////////////////
            // カスタマイズ: 工場の本体の左下まで柵を敷く
            /////////////////////////////
            int wallX = this.mapFactory_.GetFactoryChip().mapchips_[0][0].GetYi();
            // px stays at wallY while pz runs from wallR down to wallX - 1, and mapchips_ is
            // indexed [pz][px]. With wallX 5 and wallR 9, n is 6 and pz goes 9, 8, 7, 6, 5, 4.
            // Cells whose model is already 222 are left alone.
            int wallY = this.mapFactory_.lot_[0] + this.mapFactory_.lot_[2] - 1;
            int wallR = this.mapFactory_.lot_[1] + this.mapFactory_.lot_[3] - 1;

            for (int i = 0, n = wallR - wallX + 2; i < n; i++)
            {
                int px = wallY;
                int pz = wallR - i;
                if (this.mapFactory_.mapchips_[pz][px][0].GetModelId() != 222)
                {
                    this.mapFactory_.Build(222, px, pz, null, true);
                }
            }

            this.save_.lngs[0] = ClampMin(save_.lngs[0], 0L);

            if (this.save_.ints[13] < 20)
            {
                // Friends in friendList_ with state 3 that do not reappear in newFriendList_ are
                // counted into ints[143]. A non-numeric friend id makes int.Parse throw straight
                // out of LoadGame, because the try block has ended.
                List<int> no_conn_list = new List<int>();
                system.friend.ui.FriendData fd = system.friend.ui.FriendData.GetInstance();
                for (int i = 0; i < fd.friendList_.Size(); i++)
                {
                    system.friend.ui.Friend f = (system.friend.ui.Friend)fd.friendList_.ElementAt(i);
                    if ((int)f.state_ == 3)
                    {
                        no_conn_list.Add(int.Parse(f.friendId_.Get()));
                    }
                }
                for (int i = 0; i < fd.newFriendList_.Size(); i++)
                {
                    system.friend.ui.Friend f = (system.friend.ui.Friend)fd.newFriendList_.ElementAt(i);
                    no_conn_list.Remove(int.Parse(f.friendId_.Get()));
                }
                this.save_.ints[143] = no_conn_list.Count;
            }

            // 二回目の引っ越し開始直前の場合
            if (this.save_.ints[16] == 1 && this.Check(AppData.FLAG_MOVING2) && this.CheckAlreadyEvent(EVENT_MOVING2_ASK))
            {
                // When the second move is flagged and its ask event already ran but item 85 has no
                // stock, the item, the money and a popup are restored and the NG event is ended.
                if (this.itemData_[85].GetStock() <= 0)
                {
                    this.itemData_[85].AddStock(1);
                    this.itemData_[85].new_ = true;
                    this.AddMoney(3000000, true);
                    this.AddPopupMessage(0, Language.LT("<co=60,100,200><0></co>と引っ越し費用を復旧", this.itemData_[85].name_), null, -1, null, 88);
                    this.EndEvent(EVENT_MOVING2_NG);
                }
            }

            // The limited item, lottery and entry updates are handed to the UI thread rather than
            // run here.
            IApplication.GetCurrentApp().RunOnUiThread(
            delegate() {
                this.UpdateLimitedItems();
                this.UpdateLimitedLottery();
                this.UpdateLimitedEntry();
            }, true);

            if (this.save_.ints[13] < 25)
            {
                foreach (data.LimitedLotteryData l in this.limitedLotData_)
                {
                    if (l != null && l.new_)
                    {
                        l.new_ = false;
                    }
                }
            }


            // ２チャージ分巻き戻し
            if (this.save_.ints[146] == 0 && Config.APPLI_TYPE == 2)
            {
                // This runs once, only for APPLI_TYPE 2, guarded by ints[146]. Type 4 coin log
                // records inside a fixed time window are matched by coins spent (Before minus
                // After) against lottery prices with a positive first ratio, collecting time and
                // price pairs.
                system.coin.MyCoin coin = system.coin.MyCoin.GetInstance();
                List<system.coin.ui.CoinLogRecord> log = coin.GetLog();
                long kouhaiTime = GetCalendarTime(2017, 4, 20, 21, 15, 0, 0);
                long endTime = GetCalendarTime(2017, 4, 21, 10, 48, 46, 0);
                List<long[]> coins = new List<long[]>();
                for (int i = 0; i < log.Count; i++)
                {
                    system.coin.ui.CoinLogRecord logC = log[i];
                    if (kouhaiTime <= (long)logC.Time && (long)logC.Time < endTime && (int)logC.Type == 4)
                    {
                        int prc = (int)logC.Before - (int)logC.After;     // 減らしている
                        if (prc < 0) continue;
                        foreach (data.LotData l in this.lotData_)
                        {
                            if (l != null && l.ratios_[0] > 0 && l.coin_ == prc)
                            {
                                coins.Add(new long[] { (long)logC.Time, l.coin_ });
                                break;
                            }
                        }
                    }
                }
                int add = 0;
                if (0 < coins.Count)
                {
                    // The amount is the last match, plus the one before it when the two lie
                    // between 30 and 180 seconds apart. It is then raised by 10 percent with
                    // integer division: matches of 300 and 300 give 660, and a single 15 gives
                    // 1650 / 100 = 16.
                    add = (int)coins[coins.Count - 1][1];
                    if (1 < coins.Count)
                    {
                        long subAge = coins[coins.Count - 1][0] - coins[coins.Count - 2][0];
                        if (30 * 1000L < subAge && subAge < 180 * 1000L)
                        {
                            add += (int)coins[coins.Count - 2][1];
                        }
                    }
                }
                if (0 < add)
                {
                    this.save_.ints[145] = add * 110 / 100;
                }
                this.save_.ints[146] = 1;
            }

            // sysSave_.ints[26] makes this run once. Items 112 and 113 are tracked when bought and
            // carrying an analytics tag, unless the service reports a cheater, and SaveSystem
            // stores the flag.
            if (this.sysSave_.ints[26] == 0 && this.save_.ints[13] < 32)
            {
                int[] pr = new int[] { 112, 113 };
                for (int i = 0; i < pr.Length; i++)
                {
                    data.ItemData item = this.itemData_[pr[i]];
                    if (item.analytics_ != null && item.analytics_.Length > 0 && item.buyNum_ > 0 && ks != null && !ks.IsCheater())
                    {
                        analytics.AnalyticsTracker.TrackPageView(true, new string[] { Language.LT("購入", string.Empty), item.analytics_ });
                    }
                }
                this.sysSave_.ints[26] = 1;
                this.SaveSystem();
            }

            this.mapFactory_.ModifyLottery();

            // TeamDataの最高到達レベル
            UpdateLevelHigh();

            // マシンの経験値回収
            foreach (game.Car car in this.garage_)
            {
                if (car == null) continue;
                data.BodyStyleData body = car.GetBodyStyle();
                // Experience is zeroed wherever the level has reached the limit: garage cars and
                // their parts, and store packs of type 9 (car kits) and type 1 (parts).
                if (body.levelLimit_ <= car.level_)
                {
                    car.exp_ = 0;
                }
                foreach (game.Parts parts in car.parts_)
                {
                    if (parts == null) continue;
                    data.PartsTypeData type = parts.GetPartsType();
                    if (type.levelLimit_ <= parts.level_)
                    {
                        parts.exp_ = 0;
                    }
                }
            }
            foreach (game.DataPack pack in this.store_.stock_)
            {
                if (pack == null) continue;
                if (pack.type_ == 9)
                {
                    game.CarKit kit = pack.Get<game.CarKit>();
                    data.BodyStyleData body = kit.GetBodyStyle();
                    if (body.levelLimit_ <= kit.level_)
                    {
                        kit.exp_ = 0;
                    }
                }
                if (pack.type_ == 1)
                {
                    game.Parts parts = pack.Get<game.Parts>();
                    data.PartsTypeData type = parts.GetPartsType();
                    if (type.levelLimit_ <= parts.level_)
                    {
                        parts.exp_ = 0;
                    }
                }
            }
            // マスターGP賞品配布
            if (this.entryData_[9].state_ == 4 && !this.entryData_[9].acquireWinningPrize_)
            {
                // The entryData_[9] prize is given once, when that entry is in state 4, the prize
                // is not taken and the event has not yet run.
                if (!CheckAlreadyEvent(EVENT_WINNING_MASTER_GP))
                {
                    data.EntryData entry = this.entryData_[9];
                    System.Collections.Generic.List<game.DataPack> items = new System.Collections.Generic.List<game.DataPack>();
                    int length = entry.GetPrizeItemNum();
                    for (int i = 0; i < length; i++)
                    {
                        items.Add(new game.DataPack(entry.GetPrizeItem(i)));
                    }
                    // 増やす
                    for (int i = 0; i < items.Count; i++)
                    {
                        for (int j = i + 1; j < items.Count; j++)
                        {
                            // Duplicates of the same ItemData are merged by adding their opt_[0]
                            // counts, and j steps back after RemoveAt so the shifted item is
                            // checked too. Items A×2, B×1, A×3 become A×5 and B×1, giving rewards
                            // {pack(A), 5, pack(B), 1}.
                            if (items[i].Get<data.ItemData>() == items[j].Get<data.ItemData>())
                            {
                                items[i].opt_[0] += items[j].opt_[0];
                                items.RemoveAt(j);
                                j--;
                            }
                        }
                    }
                    int[] rewards = new int[items.Count * 2];
                    for (int i = 0; i < items.Count; i++)
                    {
                        rewards[i * 2] = this.PackElements(items[i]);
                        rewards[i * 2 + 1] = items[i].opt_[0];
                    }
                    this.save_.ints[8] = entry.GetPresident();
                    this.ExecEvent(EVENT_WINNING_MASTER_GP, entry.name_, rewards);
                    Counter.CountUp(Counter.Type.MasterGP, 1, entry);
                    entry.acquireWinningPrize_ = true;
                }
            }

            // 差し戻し
            if (this.save_.lngs[7] < 0)
            {
                // A negative lngs[7] is reset together with ints[149]. A cheat flag counted only
                // once, and not raised by the country or package checks, is cleared, and ints[148]
                // records that.
                this.save_.lngs[7] = 0L;
                this.save_.ints[149] = 0;
                if (ks.IsCheater() && ks.GetCheatCount() == 1 && !ks.IsIllegalCountry() && !ks.IsIllegalPackage())
                {
                    ks.SetCheater(false);
                    this.save_.ints[148] = 1;
                }
            }

            if (this.itemData_[RESCOM_NUM_WINPER_B].shopSale_)
            {
                BririlinBase kb = BririlinBase.GetInstance();
                // The sale of RESCOM_NUM_WINPER_B stays on only when the first launch argument is
                // 1.
                if (kb.GetArgumentsNum() <= 0 || kb.GetArgumentInt(0) != 1)
                {
                    this.itemData_[RESCOM_NUM_WINPER_B].shopSale_ = false;
                }
            }

            // The loop walks backwards so RemoveAt does not shift entries still to be visited.
            // Type 4 packs whose ItemData fails Check(0x0002) go back into that item's stock.
            for (int i = this.store_.stock_.Count - 1; 0<=i; i--)
            {
                if (this.store_.stock_[i].type_ == 4 && this.store_.stock_[i].Get<data.ItemData>().Check(0x0002) == false)
                {
                    this.store_.stock_[i].Get<data.ItemData>().stock_++;
                    this.store_.stock_.RemoveAt(i);
                }
            }
        }

        public void SetWindowTitle(int layout = 0)
        {
            windowTitle_ = layout;
        }
    }
}
