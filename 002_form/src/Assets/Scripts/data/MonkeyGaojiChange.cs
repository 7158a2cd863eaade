/*
 * Maps a string through the changegaoji config table; an entry whose trimmed from equals the
 * trimmed input returns its to unchanged.
 */
using Assets.Scripts.data;
using Aliyun.OSS;

namespace Assets.Scripts.data
{
    internal class MonkeyGaojiChange
    {
        public static string GetChangeToStr(string from)
        {

            changegaoji temp = Singleton<Globals>.Instance.MDataTableManager.GetConfig<changegaoji>();
            foreach (changegaoji.changegaojiObject item in temp._mTaskObjectDic.Values)
            {

                if (item.from.Trim() == from.Trim() )
                {
                    from = item.to;
                    return from;
                }

            }
            // With no exact match, every trimmed from is replaced by its trimmed to in table
            // order, each on the previous result; a from that trims to empty makes Replace throw.
            foreach (changegaoji.changegaojiObject item in temp._mTaskObjectDic.Values)
            {
                from = from.Replace(item.from.Trim(),item.to.Trim());
            }
            return from;
        }

    }
}
