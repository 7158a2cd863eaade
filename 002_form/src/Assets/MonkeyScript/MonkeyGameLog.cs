/*
 * Queues analytics records for the game server and sends them one at a time. Each Send method
 * joins its arguments into one string, putting delimiterBase after every field, and passes it with
 * a type id from PlayerLogTypeIdEnum to insertPlayerLogData. insertPlayerLogData stores the record
 * in OssUpdateListDic under a rolling sequence number. UpdateSendLog runs only while the network
 * manager reports a connection; it takes the entry whose number follows the last one sent, removes
 * it and hands type and string to NetSender. Queueing and sending share logindex and loggetindex,
 * so records leave in the order they were queued.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Assets.MonkeyScript;

namespace Assets.MonkeyScript
{
    class MonkeyGameLog
    {
        //数据拆分字符
        static readonly char delimiterBase = (char)0x01;

        /// <summary>
        /// The numeric values, not the names, are what UpdateSendLog passes to SendMdDataReq as the
        /// record type.
        /// </summary>
        public enum PlayerLogTypeIdEnum
        {
            RECHARGE = 1000, // 充值日志ID
            NOVICE_GUIDE = 1100,        // 新手引导打点ID
            COPY = 1200, // 关卡日志ID  
            GAME_CHARACTER = 1300, // 职业日志
            PET = 1400, // 宠物日志
            ITEM = 1500, // 物品日志
            MEDAL = 1600, // 勋章日志
            TOKEN_MONEY = 1700, // 元宝金币日志
            DIFFICULTY_MODES = 1800, // 难易
            PLAYERLEV = 2000, // 等级升级
            LINEAD = 2100, // 投放广告
            SHILI = 2200, // 势力升级
            HUODONG = 2300, // 活动
            NETFIGHT = 2500, // 其它玩家战斗信息
            LOGERROR = 9000, // 错误日志
        }
        //充值枚举
        public enum CommodityPayState
        {
            Failed = -1, //付款 失败
            Paying = 1, //进入付款页面
            Success = 2, //成功付款
            Aready = 3, //已经拥有，通知进行同步
        }
        public class PlayerPayGoods
        {
            public string goodsID;
            public int goodsNum;
            public long payTime;
        }
        public class PlayerPayData
        {
            public List<PlayerPayGoods> coinData = new List<PlayerPayGoods>();
            public PlayerPayGoods AddCoinData = new PlayerPayGoods();
            public long AdTime;
            public long VipTime;
            public int state;
            public long ServerTime;
        }
        static public bool FirstEnterGame = false;
        static public bool AfterEnterGame = false;
        static public List<PlayerDuihuanmaGoods> DuihuamaData = new List<PlayerDuihuanmaGoods>();
        static public int DuihuanmaGet = 0;
        public class PlayerDuihuanmaGoods
        {
            public int goodsID;
            public int goodsNum;
        }

        public static PlayerPayData PlayerPayDataValue = new PlayerPayData();

        /// <summary>
        /// Number of the last record handed to the network; UpdateSendLog only ever looks for the
        /// number right after it.
        /// </summary>
        static int loggetindex = 0;
        /// <summary>
        /// Number of the last record queued. Both counters run from 1 to 99999 and wrap the same
        /// way, so the reader follows the writer across the wrap.
        /// </summary>
        static int logindex = 0;

        /// <summary>
        /// Pending records keyed by sequence number; an entry is removed when it is sent.
        /// </summary>
        static Dictionary<int, PlayerLogData> OssUpdateListDic = new Dictionary<int, PlayerLogData>();
        public class PlayerLogData
        {
            public int type;
            public string datastr;
        }

        //充值
        public static void SendPlayerRechargeData(string chargeNum, string chargeChannel, string xunibiNum, string xunibiType,string shangpinID)
        {
            // Five fields, each followed by the delimiter: for chargeNum "6" the record starts
            // with 6, and for shangpinID "p1" it ends with p1 and a delimiter.
            string datastr = chargeNum + delimiterBase + chargeChannel + delimiterBase + xunibiNum + delimiterBase + xunibiType + delimiterBase + shangpinID + delimiterBase;
            insertPlayerLogData((int)PlayerLogTypeIdEnum.RECHARGE, datastr);
        }
        public static void SendPlayerPlayData(string step)
        {
            string datastr = step;
            // The PlayerPrefs counter keyed by "firstPlay_" plus the step makes each step log once
            // while the saved prefs keep it: the first call stores 1 and queues, and later calls
            // see 1 and do nothing.
            if (PlayerPrefs.GetInt("firstPlay_" + step, 0) < 1)
            {
                PlayerPrefs.SetInt("firstPlay_" + step, PlayerPrefs.GetInt("firstPlay_" + step, 0) + 1);
                insertPlayerLogData((int)PlayerLogTypeIdEnum.NOVICE_GUIDE, datastr);
            }
        }

        //关卡日志：国家ID+道院ID+城市ID+关卡ID+关卡名字+战斗类型+NPCID+战斗结果
        private static void SendPlayerBattleData2(string guojiaID, string daoyuID, string cityID, string guankaID, string guankaName, string zhandouType, string NPCID, string FightRes)
        {
            string datastr = guojiaID + delimiterBase + daoyuID + delimiterBase + cityID + delimiterBase + guankaID + delimiterBase + guankaName + delimiterBase + zhandouType + delimiterBase + NPCID + delimiterBase + FightRes + delimiterBase;
            insertPlayerLogData((int)PlayerLogTypeIdEnum.COPY, datastr);
        }
        public enum CharacterDoType
        {
            get = 1,
            del = 2,
            AllPlayer = 100
        }
        public enum CharacterGetType
        {
            bar = 1,
            pve = 2,
            jianyu = 3,
            debug = 4,
            AllPlayer = 100
        }

        public static void SendPlayerCharacterData(int ZhiyeID, int ChuanyuanID, CharacterDoType _DoType, CharacterGetType _GetType, string GetTypeID, int ALlNext , int zhiyeNumAllNext)
        {
            // Any exception while building or queueing, including one from insertPlayerLogData, is
            // swallowed and the record is simply not logged.
            try
            {
                // ZhiyeID is an int, so ZhiyeID + delimiterBase alone would add the char's code to
                // the number; calling ToString makes every + a string join. The enums go out as
                // numbers, e.g. CharacterDoType.del as 2.
                string datastr = ZhiyeID + delimiterBase.ToString() + ChuanyuanID + delimiterBase.ToString() + (int)_DoType + delimiterBase.ToString() + (int)_GetType + delimiterBase.ToString() + GetTypeID + delimiterBase.ToString() + ALlNext + delimiterBase.ToString() + zhiyeNumAllNext + delimiterBase.ToString();
                insertPlayerLogData((int)PlayerLogTypeIdEnum.GAME_CHARACTER, datastr);
            }
            catch (System.Exception)
            {
            }
        }

        public static void SendPlayerPetData(string petType, string petID, string getType, string getID, int farmMonsterTypeNum, int farmMonsterTypeLev, int battleMonsterNum, int farmMonsterNum, int farmMonsterLev, int farmMonsterAllNum)
        {
            try
            {
                // petType is a string, so the chain is string joining from the start and the int
                // counters are written as decimal text.
                string datastr = petType + delimiterBase + petID + delimiterBase + getType + delimiterBase + getID + delimiterBase + farmMonsterTypeNum + delimiterBase + farmMonsterTypeLev + delimiterBase + battleMonsterNum + delimiterBase + farmMonsterNum + delimiterBase + farmMonsterLev + delimiterBase + farmMonsterAllNum + delimiterBase;
                insertPlayerLogData((int)PlayerLogTypeIdEnum.PET, datastr);
            }
            catch (System.Exception)
            {
            }
        }

        public static void SendPlayerItemData(string getID, string getNum, string leftNum, string itemID, string itemLogicID, string getPlace, string getType)
        {
            try
            {
                // While AfterEnterGame is false, item records are dropped rather than held for
                // later.
                if (!AfterEnterGame)
                {
                    return;
                }

                string datastr = getID + delimiterBase + getNum + delimiterBase + leftNum + delimiterBase + itemID + delimiterBase + itemLogicID + delimiterBase + getPlace + delimiterBase + getType + delimiterBase;
                insertPlayerLogData((int)PlayerLogTypeIdEnum.ITEM, datastr);
            }
            catch (System.Exception)
            {
            }
        }

        public static void SendPlayerCoinData(string getID, string getNum, string leftNum, string getPlace, string getType)
        {
            try
            {
                string datastr = getID + delimiterBase + getNum + delimiterBase + leftNum + delimiterBase + getPlace + delimiterBase + getType + delimiterBase;
                insertPlayerLogData((int)PlayerLogTypeIdEnum.MEDAL, datastr);
            }
            catch (System.Exception)
            {
            }
        }

        public static void SendPlayerMoney(string getID, string getNum, string leftNum, string coinID, string getPlace, string getType)
        {
            try
            {
                string datastr = getID + delimiterBase + getNum + delimiterBase + leftNum + delimiterBase + coinID + delimiterBase + getPlace + delimiterBase + getType + delimiterBase;
                insertPlayerLogData((int)PlayerLogTypeIdEnum.TOKEN_MONEY, datastr);
            }
            catch (System.Exception)
            {
            }
        }

        public static void SendGameLvData(string nanduID)
        {
            string datastr = nanduID;
            insertPlayerLogData((int)PlayerLogTypeIdEnum.DIFFICULTY_MODES, datastr);
        }

        public static void SendRankUpData(string lv)
        {
            // The level string is queued as is with no delimiter added, as SendGameLvData and
            // SendGameError also do.
            insertPlayerLogData((int)PlayerLogTypeIdEnum.PLAYERLEV, lv);
        }
        public static void SendGameADData(string getName,int num)
        {
            // For ("video", 3) the record is video, delimiter, 3, delimiter.
            string datastr = "" + getName + delimiterBase + num + delimiterBase;
            insertPlayerLogData((int)PlayerLogTypeIdEnum.LINEAD, datastr);
        }
        public static void SendGameSHILIData(string getdel, int val, int leftval)
        {
            string datastr = getdel + delimiterBase + val + delimiterBase + leftval + delimiterBase;
            insertPlayerLogData((int)PlayerLogTypeIdEnum.SHILI, datastr);
        }
        public static void SendGameHUODONGData(string huodongID, int huodongType,int val,int val2)
        {
            string datastr = huodongID + delimiterBase + huodongType + delimiterBase + val + delimiterBase + val2 + delimiterBase;
            insertPlayerLogData((int)PlayerLogTypeIdEnum.HUODONG, datastr);
        }
        public static void SendGameError(string err)
        {
            insertPlayerLogData((int)PlayerLogTypeIdEnum.LOGERROR, err);
        }
        /// <summary>
        /// Pre-increments, so the first record gets number 1 and 99999 is followed by 1.
        /// Dictionary.Add throws if that number is still pending, which takes 99999 unsent records.
        /// </summary>
        public static void insertPlayerLogData(int _type, string s_data)
        {
            logindex++;
            if (logindex > 99999)
            {
                logindex = 1;
            }
            PlayerLogData data = new PlayerLogData();
            data.type = _type;
            data.datastr = s_data;
            OssUpdateListDic.Add(logindex, data);

        }
        /// <summary>
        /// Sends at most one record per call, so a long queue needs as many calls to drain.
        /// </summary>
        public static void UpdateSendLog()
        {
            if (Singleton<Globals>.Instance.MGSNetManager.Connected)
            {
                // Wraps exactly like logindex in insertPlayerLogData, so after 99999 the next
                // record wanted is 1.
                int nextindex = loggetindex + 1;
                if (nextindex > 99999)
                {
                    nextindex = 1;
                }
                PlayerLogData data = null;
                // Only the exact next number is looked up; if it is absent nothing is sent and
                // loggetindex stays, so later records wait until it appears.
                if (OssUpdateListDic.TryGetValue(nextindex, out data))
                {
                    loggetindex = nextindex;
                    // The entry is removed and the counter moved before sending, so this method
                    // never sends the same record twice.
                    OssUpdateListDic.Remove(nextindex);
                    NetSender.Instance.SendMdDataReq(data.type, data.datastr);
                }
            }
        }
    }
}
