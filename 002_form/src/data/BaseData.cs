/*
 * Base for data records: an id_, a flag_ bit set tested by Check, and virtual hooks for timing,
 * term and not-found checks, new-game setup and stream save and load. Until a subclass overrides
 * them, the hooks do nothing or return 0 or false.
 */
using java.io;

namespace data {
    //──────────────────────────────────────────────────────┐
    //データの基本クラス.                                           │
    //                                                      │
    //──────────────────────────────────────                │
    public class BaseData {

        /**
         * ＩＤ.
         */
        public int id_;

        /**
         * フラグ.
         */
        public long flag_;
        
        public BaseData () {
        }

        /**
         * フラグが指定したビットか.
         */
        public bool Check(long bit) {
            // True when any of the given bits is set: with flag_ 6, Check(4) is true and Check(9)
            // is false.
            return (flag_ & bit) != 0;
        }

        /**
         * タイミングを取得.
         */
        public virtual int GetTiming() {
            return 0;
        }

        public virtual bool CheckTerm() {
            return false;
        }

        public virtual bool CheckNotFind() {
            return false;
        }
        
        public virtual void NewGame() {
        }

        public virtual void Deserialize(InputStream stream) {
        }

        public virtual void Serialize(OutputStream os) {
        }
    }
}
