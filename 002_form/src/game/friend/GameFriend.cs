/*
 * Holds one friend's cached profile. It builds a display name with badge tags, writes and reads
 * its fields in one fixed order, and computes aub_, an ordering weight derived from rank and
 * badges.
 */
namespace game.friend {
    using bririlin.unity.util;

    using system.friend;

    using ui;

    public class GameFriend : ISerializable {
        private static main.AppData apdat_;

        public int friendId_;
        public string name_;
        public int rank_;
        public int leaguePoint_;
        public long playPoint_;
        public int wappen_;
        public Owner owner_;

        /** 表示の順番用の値. */
        public int aub_;
        public int carId_;
        public int carColor_;
        public int carGrade_; // 所持レア度

        public const int WAPPEN_GOLD = 1;
        public const int WAPPEN_PLAT = 2;

        public long timestamp_;

        public GameFriend() {
            if (apdat_ == null) {
                apdat_ = main.AppData.GetInstance();
            }

            // -1 marks a friend with no id yet; GameFriendManager.Refresh skips -1 ids.
            this.friendId_ = -1;
        }

        /// <summary>
        /// The gold tag is prepended first and the platinum tag after it, so when both bits are set
        /// the platinum tag appears in front.
        /// </summary>
        public string GetName() {
            var name = this.name_;
            if (BitUtil.Check(this.wappen_, WAPPEN_GOLD)) {
                name = "<pic=gldwpn>" + name;
            }

            if (BitUtil.Check(this.wappen_, WAPPEN_PLAT)) {
                name = "<pic=pltwpn>" + name;
            }

            return name;
        }

        /// <summary>
        /// Field order must match Deserialize; car color and grade are written as single signed
        /// bytes, and owner_ must be set before this call.
        /// </summary>
        public void Serialize(java.io.OutputStream os) {
            StreamUtil.WriteInt(os, this.friendId_);
            StreamUtil.WriteString(os, this.name_);
            StreamUtil.WriteInt(os, this.rank_);
            StreamUtil.WriteInt(os, this.leaguePoint_);
            StreamUtil.WriteLong(os, this.playPoint_);
            StreamUtil.WriteInt(os, this.wappen_);
            StreamUtil.WriteInt(os, this.aub_);
            StreamUtil.WriteInt(os, this.carId_);
            StreamUtil.WriteByte(os, (sbyte)this.carColor_);
            StreamUtil.WriteByte(os, (sbyte)this.carGrade_);
            StreamUtil.WriteLong(os, this.timestamp_);
            this.owner_.SerializeUpload(os);
        }

        public void Deserialize(java.io.InputStream stream) {
            this.friendId_ = StreamUtil.ReadInt(stream);
            this.name_ = StreamUtil.ReadString(stream);
            this.rank_ = StreamUtil.ReadInt(stream);
            this.leaguePoint_ = StreamUtil.ReadInt(stream);
            this.playPoint_ = StreamUtil.ReadLong(stream);
            this.wappen_ = StreamUtil.ReadInt(stream);
            this.aub_ = StreamUtil.ReadInt(stream);
            this.carId_ = StreamUtil.ReadInt(stream);
            this.carColor_ = StreamUtil.ReadByte(stream);
            this.carGrade_ = StreamUtil.ReadByte(stream);
            this.timestamp_ = StreamUtil.ReadLong(stream);
            this.owner_ = new Owner();
            this.owner_.DeserializeUpload(stream);
        }

        /// <summary>
        /// Base 10, plus 5 for rank 30 or more, 5 more for rank 60 or more, and 5 for each badge
        /// bit: rank 45 with gold gives 20, and the maximum is 30.
        /// </summary>
        public void ResetAub() {
            this.aub_ = 10;
            if (this.rank_ >= 30) {
                this.aub_ += 5;
            }

            if (this.rank_ >= 60) {
                this.aub_ += 5;
            }

            if (BitUtil.Check(this.wappen_, 1)) {
                this.aub_ += 5;
            }

            if (BitUtil.Check(this.wappen_, 2)) {
                this.aub_ += 5;
            }
        }
    }
}
