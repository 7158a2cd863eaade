using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The game's data as the build ships it under Resources/Data, where the asset reader looks.
    /// </summary>
    public class GameDataTests
    {
        static readonly string DataDir = Path.Combine(AppContext.BaseDirectory, "Resources", "Data");

        /// <summary>
        /// Each table TitleForm.LoadXls reads from the xls record, with the number of columns its
        /// loader reads from a row (the '|' texts have none).
        /// </summary>
        static readonly Dictionary<string, int> Tables = new Dictionary<string, int>
        {
            ["talk.txt"] = 0, ["news.txt"] = 0, ["evtmsgs.txt"] = 0, ["strtbl.txt"] = 0,
            ["events.txt"] = 6, ["charas.txt"] = 33, ["chips.txt"] = 61, ["circuits.txt"] = 18,
            ["entries.txt"] = 35, ["sponsors.txt"] = 21, ["teams.txt"] = 7, ["online_teams.txt"] = 12,
            ["carBodies.txt"] = 34, ["drives.txt"] = 8, ["body_styles.txt"] = 6, ["items.txt"] = 47,
            ["lottery.txt"] = 9, ["limited_lottery.txt"] = 11, ["trainings.txt"] = 12, ["parts.txt"] = 30,
            ["partsType.txt"] = 5, ["parts_features.txt"] = 6, ["skills.txt"] = 13, ["careers.txt"] = 11,
            ["technology.txt"] = 11, ["licenses.txt"] = 14, ["rank_bonus.txt"] = 8, ["aub_bonus.txt"] = 8,
            ["hints.txt"] = 6,
        };

        static string[] Rows(string text) =>
            text.Replace("\r", string.Empty).Split('\n').Where(l => l.Length > 0).ToArray();

        static Dictionary<string, string> ReadPack(string name)
        {
            using var zip = ZipFile.OpenRead(Path.Combine(DataDir, name));
            return zip.Entries.ToDictionary(e => e.FullName, e =>
            {
                using var r = new StreamReader(e.Open(), Encoding.UTF8);
                return r.ReadToEnd();
            });
        }

        [Fact]
        public void Xls_pack_holds_every_table_the_title_loads_with_the_columns_its_loader_reads()
        {
            var pack = ReadPack("xls.dat");
            foreach (var t in Tables)
            {
                Assert.True(pack.ContainsKey(t.Key), t.Key);
                string[] rows = Rows(pack[t.Key]);
                Assert.NotEmpty(rows);
                if (t.Value == 0) continue;
                foreach (string row in rows)
                    Assert.True(row.Split('\t').Length == t.Value, t.Key + ": " + row);
            }
            // Every other resource record is a pack the resource manager can open: it holds
            // the list files it reads.
            foreach (string rec in new[] { "com.dat", "title.dat", "chip.dat", "road.dat" })
                Assert.Contains("img.inf", ReadPack(rec).Keys);
        }

        [Fact]
        public void Every_circuit_stage_has_its_course_info_map_info_and_chart()
        {
            string[] circuits = Rows(ReadPack("xls.dat")["circuits.txt"]);
            string map = Path.Combine(DataDir, "map");
            // TitleForm.Load splits course_info.txt at every '\n' without dropping empty lines.
            string[] info = File.ReadAllText(Path.Combine(map, "course_info.txt")).Split('\n');
            string[] mapInfo = Rows(File.ReadAllText(Path.Combine(map, "info.csv"))).Skip(1).ToArray();
            foreach (string c in circuits)
            {
                string[] cols = c.Split('\t');
                int course = int.Parse(cols[4]), stage = int.Parse(cols[5]);
                string[] ci = info.Select(l => l.Split('\t')).Single(l => int.Parse(l[0]) == course);
                Assert.Equal(7, ci.Length);
                // roads, geologies and curves hold one '&' group per stage, distances one value.
                foreach (int k in new[] { 3, 4, 6 })
                    Assert.True(ci[k].Split('&').Length > stage, c);
                Assert.True(ci[5].Split(',').Length > stage, c);
                Assert.Equal(4, ci[3].Split('&')[stage].Split(',').Length);
                Assert.Contains(mapInfo, l => l.StartsWith(course + "," + stage + ","));
                Assert.True(File.Exists(Path.Combine(map, $"course{course:00}_{stage}.png")), c);
            }
        }
    }
}
