/*
 * Sends usage counts to the service's access counter under a short key chosen by event type; for
 * MasterGP the key is extended with the entry's level-up count. Nothing is sent for a cheater or a
 * zero increment, and any exception is swallowed so that counting never interrupts the caller.
 */
using bririlin;
using bririlin.unity.util;
using data;
using System;

namespace main
{
    public class Counter
    {
        /// <summary>
        /// Indexed by the enum's ordinal, so this array and Type must stay in the same order.
        /// </summary>
        public static readonly string[] TYPENAMES = 
        {
            "lot",
            "spd",
            "sta",
            "mig",
            "gp"
        };
        public enum Type
        {
            Lottery,
            Speed,
            Stamina,
            Migration,
            MasterGP,
        }

        public static void CountUp(Counter.Type type, int up = 1, object data = null)
        {
            try
            {
                var svc = system.BririlinService.GetInstance();
                if (svc.IsCheater()) {
                    return;
                }
                
                if (up == 0) return;
                string str = Counter.TYPENAMES[(int)type];
                if (type == Type.MasterGP) {
                    // For MasterGP the data argument must be an EntryData; a failed cast ends in
                    // the empty catch. For example, a levelupCount_ of 3 appends 3 to the key.
                    EntryData entry = (EntryData)data;
                    str = str + "" + entry.levelupCount_;
                }
                svc.AccessCounter(0, str, up);
            }
            catch (Exception) {
            }
        }
    }
}
