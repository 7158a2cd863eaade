// The game's server stand-in: what the server keeps (accounts, roles, mails, saves, orders, game
// data), held in memory and written to state.json under the data folder after every change.
// A state.json laid there before the start seeds it (system mails with items, redeem codes,
// bulletins, urls, the lowest client version).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
    public class Account
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Device { get; set; }
        public string Salt { get; set; }
        public string Verifier { get; set; }
        public string Channel { get; set; }
        public string BindName { get; set; }
        public string BindPassword { get; set; }
    }

    public class Role
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Avatar { get; set; }
        public int Sex { get; set; }
        public int Level { get; set; } = 1;
        public long Created { get; set; }
        public long LastEnter { get; set; }
        public bool Banned { get; set; }
    }

    public class MailItem
    {
        public int ItemId { get; set; }
        public int Num { get; set; }
    }

    public class MailRec
    {
        public long Id { get; set; }
        public long To { get; set; }
        public int Type { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public string Avatar { get; set; }
        public long SendTime { get; set; }
        public bool Read { get; set; }
        public List<MailItem> Items { get; set; } = new List<MailItem>();
    }

    public class SaveRec
    {
        public int OperateId { get; set; }
        public long RoleId { get; set; }
        public string Bucket { get; set; }
        public string ObjKey { get; set; }
        public string FName { get; set; }
        public long Gold { get; set; }
        public string SaveTime { get; set; }
        public int Type { get; set; }
        public string Md5 { get; set; }
        public bool Done { get; set; }
        public long UpdateTime { get; set; }
    }

    public class OrderRec
    {
        public string OrderId { get; set; }
        public long RoleId { get; set; }
        public string GoodId { get; set; }
        public int Channel { get; set; }
        public bool Paid { get; set; }
        public long Time { get; set; }
    }

    public class GameDataRec
    {
        public long RoleId { get; set; }
        public int Flag { get; set; }
        public byte[] Data { get; set; }
        public string Md5 { get; set; }
    }

    public class Bulletin
    {
        public string Title { get; set; }
        public string Content { get; set; }
        public string LinkUrl { get; set; }
        public int LinkModelId { get; set; }
    }

    public class UrlRec
    {
        public long Id { get; set; }
        public string Link { get; set; }
        public string ImgUrl { get; set; }
    }

    public class State
    {
        public long NextId { get; set; } = 1000;
        public string MinVersion { get; set; } = "";
        public string DownloadUrl { get; set; } = "";
        public List<Account> Accounts { get; set; } = new List<Account>();
        public List<Role> Roles { get; set; } = new List<Role>();
        public List<MailRec> Mails { get; set; } = new List<MailRec>();
        public List<SaveRec> Saves { get; set; } = new List<SaveRec>();
        public List<OrderRec> Orders { get; set; } = new List<OrderRec>();
        public List<GameDataRec> GameData { get; set; } = new List<GameDataRec>();
        public List<Bulletin> Bulletins { get; set; } = new List<Bulletin>();
        public List<UrlRec> Urls { get; set; } = new List<UrlRec>();
        /// <summary>code -> the goods it gives</summary>
        public Dictionary<string, List<MailItem>> RedeemCodes { get; set; } = new Dictionary<string, List<MailItem>>();
        /// <summary>code -> the roles that used it</summary>
        public Dictionary<string, List<long>> Redeemed { get; set; } = new Dictionary<string, List<long>>();
    }

    public static class Store
    {
        public static readonly object Lock = new object();
        public static State S = new State();
        static string dir;

        public static string Dir { get { return dir; } }

        public static void Load(string folder)
        {
            dir = folder;
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "state.json");
            if (File.Exists(file))
            {
                S = JsonSerializer.Deserialize<State>(File.ReadAllText(file)) ?? new State();
            }
        }

        /// <summary>Writes the state; callers hold Lock.</summary>
        public static void Save()
        {
            string file = Path.Combine(dir, "state.json");
            File.WriteAllText(file + ".tmp", JsonSerializer.Serialize(S, new JsonSerializerOptions { WriteIndented = true }));
            File.Move(file + ".tmp", file, true);
        }

        public static long NewId()
        {
            return ++S.NextId;
        }

        public static Role RoleById(long id)
        {
            return S.Roles.FirstOrDefault(r => r.Id == id);
        }

        public static Role RoleByName(string name)
        {
            return S.Roles.FirstOrDefault(r => string.Equals(r.Name, name, StringComparison.Ordinal));
        }

        public static void AppendLog(string file, string line)
        {
            File.AppendAllText(Path.Combine(dir, file), line + "\n");
        }

        public static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
    }
}
