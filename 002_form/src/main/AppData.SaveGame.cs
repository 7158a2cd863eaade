/*
 * Turns game state into byte blocks keyed by a table id and passes them on for storage. PackSave
 * picks one piece of state per id and writes it with StreamUtil into a fresh stream. Ids with no
 * case of their own fall through to the tables from GetDataList. OnSaveGame writes the system save
 * first, then hands PackSave and the save hooks to SaveGame, which calls back for each block.
 * SaveData forwards a packed save only once login has finished and saving is enabled.
 */
using System;
using java.io;
using java.lang;
using game;
using java.util;
using bririlin.common.cfg;
using bririlin.unity.ui;
using bririlin.unity.util;
using game.map;
using game.multiplay;
using data;
using system;
using System.Linq;
using bririlin.unity;
using Assets.Scripts;
using Assets.Scripts.data;
namespace main {
	public partial class AppData : SaveRecorder {
		//---------------------------------------------
		public byte[] PackSave(int id){
			// Each call builds a new stream, so blocks for different ids never share bytes.
			ByteArrayOutputStream bos = new ByteArrayOutputStream();
			int n;
			switch(id){
			case 6:
				// The entry count goes first. Slots 0 to 6 of each entry are cast to fixed types,
				// so a slot holding another type throws at the cast.
				StreamUtil.WriteInt(bos, popupScriptBuffer_.Size());
				for(int i=0;i<popupScriptBuffer_.Size();i++){
					object[] obj = (object[])popupScriptBuffer_.ElementAt(i);
					var script = (int[])obj[0];
					var index = ((JInteger)obj[1]).IntValue();
					var args = (string)obj[2];
					var datas = ((JInteger)obj[3]).IntValue();
					var character = ((JInteger)obj[4]).IntValue();
					var type = ((JInteger)obj[5]).IntValue();
					var level = ((JInteger)obj[6]).IntValue();
					// The script length is written as one signed byte, so it reaches the reader
					// unchanged only up to 127.
					StreamUtil.WriteByte(bos, (sbyte)script.Length);
					for(int j=0;j<script.Length;j++){
						StreamUtil.WriteInt(bos, script[j]);
					}
					StreamUtil.WriteInt(bos, index);
					StreamUtil.WriteString(bos, args);
					StreamUtil.WriteInt(bos, datas);
					StreamUtil.WriteInt(bos, character);
					StreamUtil.WriteInt(bos, type);
					StreamUtil.WriteInt(bos, level);
				}
				return bos.ToByteArray();
			case 3:
				// A first pass counts the entries because the count must come before them. For
				// slots [A, null, B] the block holds 2, then 0 and A, then 2 and B, so the slot
				// indexes survive the gap.
				n = 0;
				for(int i=0;i<characters_.Length;i++){
					if(characters_[i] != null){
						n ++;
					}
				}
				StreamUtil.WriteInt(bos, n);
				for(int i=0;i<characters_.Length;i++){
					if(characters_[i] == null) continue;
					StreamUtil.WriteInt(bos, i);
					characters_[i].Serialize(bos);
				}
				return bos.ToByteArray();
			case 2:
				SerializeHumans(bos, allHumans_);
				return bos.ToByteArray();
			case 1:
				StreamUtil.WriteInt(bos, delayEvents_.Count);
				for(int i=0;i<delayEvents_.Count;i++){
					var delayEvent = delayEvents_.ElementAt(i);
					delayEvent.Serialize(bos);
                }
				return bos.ToByteArray();
            case 4:
				// No sizes are written, so the reader must already know all three dimensions of
				// recordReports_ to read the longs back.
				for(int i=0;i<recordReports_.Length;i++){
					for(int j=0;j<recordReports_[i].Length;j++){
						for (int k = 0; k < recordReports_[i][j].Length; k++)
                        {
							StreamUtil.WriteLong(bos, recordReports_[i][j][k]);
                        }
					}
				}
				return bos.ToByteArray();
            case 8:
				// Like garage_ below, the count is a single signed byte.
				StreamUtil.WriteByte(bos, (sbyte)groups_.Length);
				for(int i=0;i<groups_.Length;i++){
					groups_[i].Serialize(bos);
				}
				return bos.ToByteArray();
			case 17:
				StreamUtil.WriteByte(bos, (sbyte)garage_.Count);
				for(int i=0;i<garage_.Count;i++){
					garage_[i].Serialize(bos);
				}
				return bos.ToByteArray();
			case 22:
				store_.Serialize(bos);
				return bos.ToByteArray();
			case 26:
				owner_.Serialize(bos);
				return bos.ToByteArray();
			case 27:
				mapFactory_.Serialize(bos);
				return bos.ToByteArray();
			case 28:
				StreamUtil.WriteInt(bos, lotteryGiftBuffer_.Count);
				for (int i = 0; i < lotteryGiftBuffer_.Count; i++)
				{
					lotteryGiftBuffer_[i].Serialize(bos, true);
				}
				return bos.ToByteArray ();
			case 37:
				StreamUtil.WriteArray(bos, usingItems_.ToArray(), 4);
				return bos.ToByteArray();
			case 31:
				StreamUtil.WriteInt(bos, checkScriptWait_);
				// Only the wait value comes before the indexes; their count is not written.
				for(int i=0;i<checkScriptIndex_.Length;i++){
					StreamUtil.WriteInt(bos, checkScriptIndex_[i]);
				}
				return bos.ToByteArray();
			case 30:
				StreamUtil.WriteArray(bos, touchGuide_, 4);
				return bos.ToByteArray();
			case 32:
				StreamUtil.WriteInt(bos, audienceGifts_.Count);
				foreach(var obj in audienceGifts_){
					var audIdx = (int)obj[0];
					var pck = (DataPack)obj[1];
					StreamUtil.WriteInt(bos, audIdx);
					pck.Serialize(bos, true);
				}
				return bos.ToByteArray();
			case 34:
				// Log 0 is written before log 1, and the reader must take them back in that order.
				StreamUtil.WriteArray(bos, matchLog_[0].ToArray(), 4);
				StreamUtil.WriteArray(bos, matchLog_[1].ToArray(), 4);
				return bos.ToByteArray();
            case 35:
				StreamUtil.WriteInt(bos, defaultOnlineTeams_.Length);
				foreach(var mt in defaultOnlineTeams_){
					mt.Serialize(bos);
				}
				return bos.ToByteArray();
            case 36:
				StreamUtil.WriteInt(bos, reserveTask_.Count);
				foreach(var task in reserveTask_){
					task.Serialize(bos);
				}
				return bos.ToByteArray();
            case 39:
				StreamUtil.WriteInt(bos, salePartsList_.Count);
				foreach(var parts in salePartsList_){
					parts.Serialize(bos);
                }
				return bos.ToByteArray();
            case 44:
                history_.Serialize(bos);
				return bos.ToByteArray();
            case 45:
				StreamUtil.WriteInt(bos, keepChindons_.Count);
				for(int i=0;i<keepChindons_.Count;i++){
					keepChindons_[i].Serialize(bos);
				}
				return bos.ToByteArray();
			case 47:
				StreamUtil.WriteArray(bos, compensations_.ToArray(), 4);
				return bos.ToByteArray();
			case 48:
				// Id 48 packs nothing.
				return new byte[0];
			case 49:
				bos.Reset();
				StreamUtil.WriteLong(bos, playPointHighScore_);
				return bos.ToByteArray();
			case 0:
				// Id 0 is not built here: the service produces the whole block, and bos goes
				// unused.
				return BririlinService.GetInstance().WriteGame();
			default:
				// This scratch stream is reset for each record, so each record's bytes can be
				// measured before they are written.
				var sosCd = new ByteArrayOutputStream();
				var daraList = GetDataList();
				for(var i=0;i<daraList.Length;i++){
					var dataArry = (BaseData[])daraList[i][0];
					var nTab = ((JInteger)daraList[i][1]).IntValue();
					// Entries for other ids and null tables are skipped. Only the first match is
					// packed, and no match yields an empty array.
					if(nTab != id || dataArry == null) continue;
					n = 0;
					for (var j = 0; j < dataArry.Length; j++) {
						if(dataArry[j] != null) n += 1;
					}
					// The layout is table length, non-null count, then for each record its index,
					// byte length and bytes. A table of length 5 with records at 1 and 3 gives 5,
					// 2, 1, len, bytes, 3, len, bytes, so a reader can skip any record by its
					// length.
					StreamUtil.WriteInt(bos, dataArry.Length);
					StreamUtil.WriteInt(bos, n);
					for (var j = 0; j < dataArry.Length; j++) {
						if(dataArry[j] == null) continue;
						sosCd.Reset();
						dataArry[j].Serialize(sosCd);
						var bytes = sosCd.ToByteArray();
						StreamUtil.WriteInt(bos, j  );
						StreamUtil.WriteInt(bos, bytes.Length  );
						StreamUtil.Write(bos, bytes);
					}
					return bos.ToByteArray();
				}
				return new byte[0];
			}
		}
		//---------------------------------------------
		public override void OnSaveGame(bool auto){
			// The system save goes with each save: the title continues a game only when the cloud
			// holds the system save beside it.
			SaveSystem();
			// SaveGame requests each block through PackSave by id. The last flag is true only when
			// DEBUG is set and PTW is not.
			SaveGame(auto, save_, PackSave, PreSaveGame, PostSaveGame, PrePackSave, PostPackSave, Config.DEBUG && !Config.PTW);
		}
		//---------------------------------------------------
		public void SaveData(byte[] save, int num){
			if(!GameDefines.loginFinish) return;//非常に危なっかしいが、保険。
			if(!GameDefines.IsEnableSave) return;
			// Slot 0 is the game save. Every other number is sent as the system save under the
			// name "sys".
			if(num == 0){
				//バグってるので番兵
				if(sysSave_.lngs[6] == 1) sysSave_.lngs[6] = 2;//Save Complete
				// The offset is the tick count of today's date at midnight, so every save made on
				// the same day carries the same value.
				var ofs = DateTime.Now.Date.Ticks.ToString();//ログインチェックOFS
				MonkeyData.SaveData(save, num, save_.lngs[0], ofs, save_.strs[0], 2);//2=SAVE
			}
			else{
				// The system save takes its offset from sysSave_.ints[2] instead of the date.
				var offsetL = sysSave_.ints[2] +"";//ログインチェックOFS
				MonkeyData.SaveData(save, num, 0, offsetL, "sys", 1);
			}
        }
    }
}
