/*
 * Caches GameFriend profiles by friend id and keeps friendRank_, the rank recorded for each friend
 * at the last reward check. Write and Read turn both maps into bytes and back. RefreshFriend
 * gathers ids from MyFriend's friend and apply lists and passes them to Refresh, which fetches
 * profiles through BririlinService.ConnectGameData. UpdateFriendRank relies on those cached
 * profiles to prune, seed and compare ranks and to total a coin reward.
 */
namespace game.friend {
    using System.Collections.Generic;

    using bririlin.common.cfg;
    using bririlin.unity.system;
    using bririlin.unity.util;

    using main;

    using system;
    using system.friend;
    using system.friend.ui;

    public class GameFriendManager {
        private static AppData apdat_;
        private static GameFriendManager instance_;

        private Dictionary<int, GameFriend> friends_ = new Dictionary<int, GameFriend>();
        /// <summary>
        /// Rank recorded per friend at the last UpdateFriendRank; gains above it earn coins.
        /// </summary>
        private Dictionary<int, int> friendRank_ = new Dictionary<int, int>();

        /// <summary>
        /// Ranks are clamped to 60 before being divided into tiers of 10.
        /// </summary>
        public const int DISTRIBUTE_RANK_MAX = 10 * 6;
        public const int DISTRIBUTE_COIN = 0;

        public GameFriendManager() {
            if (apdat_ == null) {
                apdat_ = AppData.GetInstance();
            }
        }

        public static GameFriendManager GetInstance() {
            if (instance_ == null) {
                instance_ = new GameFriendManager();
            }

            return instance_;
        }

        /// <summary>
        /// Writes the friend count and records, then the rank count and id/rank pairs, in the order
        /// Read expects.
        /// </summary>
        public byte[] Write() {
            var data = new java.io.ByteArrayOutputStream();

            StreamUtil.WriteInt(data, this.friends_.Count);
            foreach (var friend in this.friends_.Values) {
                friend.Serialize(data);
            }

            StreamUtil.WriteInt(data, this.friendRank_.Count);
            foreach (KeyValuePair<int, int> pair in this.friendRank_) {
                StreamUtil.WriteInt(data, pair.Key);
                StreamUtil.WriteInt(data, pair.Value);
            }

            return data.ToByteArray();
        }

        /// <summary>
        /// Both maps are replaced first, so empty data leaves them empty, and a duplicate id in the
        /// stream keeps the last entry read.
        /// </summary>
        public void Read(byte[] data) {
            this.friends_ = new Dictionary<int, GameFriend>();
            this.friendRank_ = new Dictionary<int, int>();

            if (data.Length <= 0) {
                return;
            }

            try {
                var io = new java.io.ByteArrayInputStream(data);

                var num = StreamUtil.ReadInt(io);
                for (var i = 0; i < num; ++i) {
                    var friend = new GameFriend();
                    friend.Deserialize(io);
                    this.friends_[friend.friendId_] = friend;
                }

                num = StreamUtil.ReadInt(io);
                for (var i = 0; i < num; ++i) {
                    var friendId = StreamUtil.ReadInt(io);
                    var rank = StreamUtil.ReadInt(io);
                    this.friendRank_[friendId] = rank;
                }

                io.Close();
            } catch (System.Exception e) {
                if (Config.PRINT) {
                    Log.Info(e);
                }

                // On a read failure only friends_ is cleared; rank pairs read before the failure
                // stay in friendRank_.
                this.friends_.Clear();
            }
        }

        /// <summary>
        /// Returns null when the id is not cached.
        /// </summary>
        public GameFriend Get(int friendId) {
            GameFriend friend;
            this.friends_.TryGetValue(friendId, out friend);
            return friend;
        }

        public bool Contains(int friendId) {
            return this.friends_.ContainsKey(friendId);
        }

        /// <summary>
        /// With all set every listed friend is re-fetched; otherwise only ids missing from the
        /// cache. Empty ids are skipped, and a non-numeric id makes int.Parse throw.
        /// </summary>
        public void RefreshFriend(bool all = false) {
            var friendIds = new List<int>();
            var mf = MyFriend.GetInstance();
            for (var i = 0; i < mf.friendList_.Size(); ++i) {
                var friend = (Friend)mf.friendList_.ElementAt(i);
                var id = SecureString.ToString(friend.friendId_);
                if (id == null || id.Length <= 0) {
                    continue;
                }

                var friendId = int.Parse(id);
                if (all || !this.Contains(friendId)) {
                    friendIds.Add(friendId);
                }
            }

            // An id on both the friend and apply lists is added twice.
            for (var i = 0; i < mf.applyList_.Size(); ++i) {
                var friend = (Friend)mf.applyList_.ElementAt(i);
                var id = SecureString.ToString(friend.friendId_);
                if (id == null || id.Length <= 0) {
                    continue;
                }

                var friendId = int.Parse(id);
                if (all || !this.Contains(friendId)) {
                    friendIds.Add(friendId);
                }
            }

            if (friendIds.Count <= 0) {
                return;
            }

            this.Refresh(friendIds.ToArray());
        }

        public void Refresh(params int[] friendIds) {
            var ks = BririlinService.GetInstance();

            var records = new List<GameDataRecord>();
            foreach (var friendId in friendIds) {
                // -1 ids are skipped, so an empty request list can still reach ConnectGameData.
                if (friendId == -1) {
                    continue;
                }

                var record = new GameDataRecord(
                    friendId,
                    0,
                    "t_user.name,v0,rank,playpoint,owner_gender,owner_head,owner_career,owner_car,wappen");
                records.Add(record);
            }

            var friends = ks.ConnectGameData(records.ToArray());
            foreach (var friend in friends) {
                // Friends with no record are skipped, leaving any earlier cache entry in place.
                if (!friend.Exist()) {
                    continue;
                }

                var carId = friend.GetInteger("owner_car"); // 車番号
                var f = new GameFriend();
                f.friendId_ = friend.GetFriendId();
                f.name_ = friend.GetString("t_user.name");
                f.owner_ = new Owner(
                    friend.GetInteger("owner_gender"),
                    friend.GetInteger("owner_head"),
                    friend.GetInteger("owner_career"));
                f.rank_ = friend.GetInteger("rank");
                f.leaguePoint_ = friend.GetInteger("v0");
                f.playPoint_ = friend.GetValue("playpoint");
                // "wappen" is among the requested columns listed above.
                f.wappen_ = friend.GetInteger("wappen"); // 0/1/2
                // owner_car packs three fields in decimal digits: 1234 gives car id 34, color 2
                // and grade 1.
                f.carId_ = carId % 100; // 13
                f.carColor_ = carId / 100 % 10; // 0100
                f.carGrade_ = carId / 1000 % 10; //1000
                // The timestamp is the fetch time, not a value from the server.
                f.timestamp_ = AppData.GetTimeMillis();
                f.ResetAub();
                this.friends_[f.friendId_] = f;
            }
        }

        /// <summary>
        /// Returns the coins earned from rank gains since the last call; friends lists the ids that
        /// earned something and stays null when none did.
        /// </summary>
        public int UpdateFriendRank(out List<int> friends) {
            var mf = MyFriend.GetInstance();

            friends = null;

            List<int> removeIds = null;
            // Ids are gathered first and removed afterwards, because removing keys from a
            // Dictionary while enumerating it throws.
            foreach (var i in this.friendRank_.Keys) {
                var bf = true;
                for (var j = 0; j < mf.friendList_.Size(); ++j) {
                    var friend = (Friend)mf.friendList_.ElementAt(j);
                    if (string.IsNullOrEmpty(friend.friendId_.Get())) {
                        continue;
                    }

                    if (int.Parse(friend.friendId_.Get()) == i) {
                        bf = false;
                    }
                }

                if (!bf) {
                    continue;
                }

                if (removeIds == null) {
                    removeIds = new List<int>();
                }

                removeIds.Add(i);
            }

            if (removeIds != null) {
                for (var i = 0; i < removeIds.Count; ++i) {
                    this.friendRank_.Remove(removeIds[i]);
                }
            }

            // A cached friend without a record is seeded at its current rank, so rank reached
            // before the first check earns nothing.
            for (var i = 0; i < mf.friendList_.Size(); ++i) {
                var friend = (Friend)mf.friendList_.ElementAt(i);
                if (string.IsNullOrEmpty(friend.friendId_.Get())) {
                    continue;
                }

                var friendId = int.Parse(friend.friendId_.Get());
                var f = this.Get(friendId);
                if (f != null && !this.friendRank_.ContainsKey(friendId)) {
                    this.friendRank_[friendId] = f.rank_;
                }
            }

            var coin = 0;
            for (var i = 0; i < mf.friendList_.Size(); ++i) {
                var friend = (Friend)mf.friendList_.ElementAt(i);
                if (string.IsNullOrEmpty(friend.friendId_.Get())) {
                    continue;
                }

                var friendId = int.Parse(friend.friendId_.Get());
                var f = this.Get(friendId);
                if (f == null) {
                    continue;
                }

                var recent = f.rank_;
                if (!this.friendRank_.TryGetValue(friendId, out var received)) {
                    received = 1;
                }

                // Ranks become tiers: received 25 and recent 47 give tiers 2 and 4, a gain of 2
                // tiers times DISTRIBUTE_COIN; falling ranks clamp to 0.
                received = AppData.ClampMax(received, DISTRIBUTE_RANK_MAX) / 10;
                recent = AppData.ClampMax(recent, DISTRIBUTE_RANK_MAX) / 10;

                var diff = AppData.ClampMin(recent - received, 0) * DISTRIBUTE_COIN;
                if (diff > 0) {
                    if (friends == null) {
                        friends = new List<int>();
                    }

                    friends.Add(friendId);
                }

                coin += diff;
                // The record moves to the current rank even without a gain, so a later drop and
                // climb back earns only the new height.
                this.friendRank_[friendId] = f.rank_;
            }

            return coin;
        }
    }
}
