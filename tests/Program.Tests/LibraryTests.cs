/*
 * Runs library pieces on small fixed inputs and checks exact results: the grid path finder, a
 * seeded random generator, a lenient calendar, a vector, an area map that finds objects by
 * rectangle, an int array copy, and help topics read from XML. The storage tests restart a minimal
 * application over a fresh temporary folder through Start, so a second Start on the same folder
 * acts as a relaunch. Each check traces its expected value from the inputs, so changing an input
 * means recomputing the expected value.
 */
using System;
using bririlin.unity.graph;
using bririlin.unity.type;
using dalviren.bsp;
using java.util;
using Xunit;

namespace Program.Tests
{
    public class LibraryTests
    {
        /// <summary>
        /// Builds the cost map indexed map[y][x], so the first string is row y = 0; each row gets
        /// its own length, so rows of different widths stay ragged.
        /// </summary>
        private static int[][] Grid(params string[] rows)
        {
            // '#' is a wall, any other cell costs 1 to enter.
            int[][] map = new int[rows.Length][];
            for (int y = 0; y < rows.Length; y++)
            {
                map[y] = new int[rows[y].Length];
                for (int x = 0; x < rows[y].Length; x++) map[y][x] = rows[y][x] == '#' ? -1 : 1;
            }
            return map;
        }

        /// <summary>
        /// Turns a route into "x,y" pairs joined by spaces so a whole route compares as one string;
        /// a null route cannot go through here, so the no-route test checks Search's result
        /// directly.
        /// </summary>
        private static string Path(Location[] route)
        {
            return string.Join(" ", Array.ConvertAll(route, l => l.Xi + "," + l.Yi));
        }

        [Fact]
        public void PassFinder_routes_around_a_wall()
        {
            var finder = new PassFinder();
            finder.Init(Grid(".#.",
                             ".#.",
                             "..."));
            // Column 1 is a wall in rows 0 and 1, so from (0,0) to (2,0) the route goes down
            // column 0, along row 2 and up column 2: seven cells, start and goal included.
            Location[] route = finder.Search(0, 0, 2, 0);
            Assert.Equal("0,0 0,1 0,2 1,2 2,2 2,1 2,0", Path(route));
        }

        [Fact]
        public void PassFinder_has_no_route_into_a_closed_cell()
        {
            var finder = new PassFinder();
            finder.Init(Grid(".#.",
                             "##.",
                             "..."));
            // The start (0,0) has walls at (1,0) and (0,1), its only neighbours, so no route
            // leaves it and Search answers null.
            Assert.Null(finder.Search(0, 0, 2, 2));
        }

        [Fact]
        public void PassFinder_takes_the_priority_direction_first_when_routes_tie()
        {
            var finder = new PassFinder();
            finder.Init(Grid("..",
                             ".."));
            // On an open 2x2 grid both routes cost two steps; the direction given decides the
            // first step, (1,0) for RIGHT and (0,1) for DOWN.
            Assert.Equal("0,0 1,0 1,1", Path(finder.Search(0, 0, 1, 1, Dir.RIGHT)));
            Assert.Equal("0,0 0,1 1,1", Path(finder.Search(0, 0, 1, 1, Dir.DOWN)));
        }

        [Fact]
        public void JRandom_repeats_the_java_sequence_of_a_seed()
        {
            // All three calls draw from one generator, so each expected value depends on the calls
            // before it; reordering them changes every later value.
            var r = new JRandom(42);
            Assert.Equal(-1170105035, r.NextInt());
            Assert.Equal(63, r.NextInt(100));
            Assert.Equal(-5843495416241995736L, r.NextLong());
        }

        [Fact]
        public void JCalendar_carries_a_day_past_the_month_end()
        {
            var cal = JCalendar.GetInstance(JTimeZone.GetTimeZone("UTC"));
            cal.SetTime(new JDate(new DateTime(2017, 1, 31, 10, 0, 0, DateTimeKind.Utc)));
            // January 31 set to day 32 rolls over to February 1; MONTH counts from zero, so the
            // expected 1 is February, and the hour stays 10.
            cal.Set(JCalendar.DATE, 32);
            Assert.Equal((2017, 1, 1, 10), (cal.Get(JCalendar.YEAR), cal.Get(JCalendar.MONTH), cal.Get(JCalendar.DATE), cal.Get(JCalendar.HOUR_OF_DAY)));
        }

        [Fact]
        public void Vector_keeps_its_elements_in_order()
        {
            // Traced: [a, c], insert b at 1 gives [a, b, c], set index 2 gives [a, b, C], remove
            // index 0 gives [b, C], where C sits at index 1.
            var v = new Vector();
            v.AddElement("a");
            v.AddElement("c");
            v.InsertElementAt("b", 1);
            v.SetElementAt("C", 2);
            v.RemoveElementAt(0);
            Assert.Equal(new object[] { "b", "C" }, v.ToArray());
            Assert.Equal(1, v.IndexOf("C"));
            Assert.Throws<InvalidOperationException>(() => new Vector().FirstElement());
        }

        /// <summary>
        /// A fixed rectangle that always reports itself placeable and holds whatever key the map
        /// sets on it.
        /// </summary>
        private class Box : IBspObject
        {
            private BspKey key_;
            private readonly UnityEngine.Rect rect_;
            public Box(float x, float y, float w, float h) { rect_ = new UnityEngine.Rect(x, y, w, h); }
            public bool GetBspRect(out UnityEngine.Rect rect) { rect = rect_; return true; }
            public BspKey GetBspKey() { return key_; }
            public void SetBspKey(BspKey key) { key_ = key; }
        }

        [Fact]
        public void BspMap_finds_the_objects_meeting_an_area_in_the_order_added()
        {
            var map = new BspMap<Box>(50, 50);
            var far = new Box(500, 500, 10, 10);
            var wide = new Box(0, 0, 200, 10);
            var near = new Box(60, 5, 10, 10);
            map.Add(far);
            map.Add(wide);
            map.Add(near);

            Box[] found;
            // The query covers x 55 to 75 and y 0 to 20: wide (x 0 to 200) and near (x 60 to 70)
            // meet it, far at 500 does not; only the first n entries of found are results.
            int n = map.GetRange(55, 0, 20, 20, out found);
            Assert.Equal(new[] { wide, near }, found[..n]);

            // Once wide is removed, the same area yields near alone.
            map.Remove(wide);
            n = map.GetRange(55, 0, 20, 20, out found);
            Assert.Equal(new[] { near }, found[..n]);
        }

        [Fact]
        public void SecureInt_arraycopy_fills_empty_slots_and_keeps_the_values()
        {
            var src = new bririlin.unity.util.SecureInt[] { 7, -3 };
            var dst = new bririlin.unity.util.SecureInt[3];
            // Copies two values into dst from index 1; dst[0] is not written and reads back 0.
            bririlin.unity.util.SecureInt.Arraycopy(src, 0, dst, 1, 2);
            Assert.Equal(new[] { 0, 7, -3 }, Array.ConvertAll(dst, v => v.Get()));
            // Raising src[0] to 8 leaves dst[1] at 7, so the copy does not follow later changes to
            // the source.
            src[0]++;
            Assert.Equal(8, (int)src[0]);
            Assert.Equal(7, (int)dst[1]);
        }

        [Fact]
        public void HelpConfig_lists_the_sub_topics_of_their_main_topic_only()
        {
            // Read as the table manager reads HelpConfig.xml.
            var xml = new Mono.Xml.SecurityParser();
            // Each sub-topic belongs to the main topic above it in document order: 11 goes under
            // 1, and 101 and 102 under 10.
            xml.LoadXml("<Items><Item ID_main=\"1\" /><Item ID_second=\"11\" />"
                + "<Item ID_main=\"10\" /><Item ID_second=\"101\" /><Item ID_second=\"102\" /></Items>");
            var help = new HelpConfig();
            Assert.True(help.Load(xml.ToXml()));
            Assert.Equal(new[] { 11 }, help.GetSecondHelpObjList(1).ConvertAll(h => h.SecondID));
            Assert.Equal(new[] { 101, 102 }, help.GetSecondHelpObjList(10).ConvertAll(h => h.SecondID));
        }
    }

    [Collection("engine")]
    public class StorageTests
    {
        /// <summary>
        /// The least application the engine needs: it registers itself through Init, and its update
        /// and draw do nothing.
        /// </summary>
        private class TestApp : bririlin.unity.ui.IApplication
        {
            public TestApp() { Init(this); }
            protected override void OnUpdate() { }
            protected override void OnDraw() { }
        }

        /// <summary>Starts the application anew over the given data folder.</summary>
        private static void Start(string dataPath)
        {
            // The data path is set before the engine is reset and the application made, so the new
            // start reads and writes in the given folder.
            Environment.SetEnvironmentVariable("UNITY_DATA_PATH", dataPath);
            UnityEngine.Engine.Reset();
            new UnityEngine.GameObject("app").AddComponent<TestApp>();
            bririlin.unity.io.RecordStore.Setup();
        }

        private static string NewFolder()
        {
            // A new folder for each test keeps records and files from other tests out of its
            // results.
            string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "storage-" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void RecordStore_record_reads_back_and_a_damaged_one_is_refused()
        {
            string dir = NewFolder();
            Start(dir);
            byte[] data = System.Text.Encoding.UTF8.GetBytes("team save");
            bririlin.unity.io.RecordStore.WriteRecord(2, 5, data);
            Assert.Equal(data, bririlin.unity.io.RecordStore.ReadRecord(2, 5));

            // Record (2, 5) is stored in a file named 2005, searched for in every subfolder;
            // flipping its last byte must make ReadRecord refuse it with IllegalFileException.
            string file = System.IO.Directory.GetFiles(dir, "2005", System.IO.SearchOption.AllDirectories)[0];
            byte[] stored = System.IO.File.ReadAllBytes(file);
            stored[stored.Length - 1] ^= 0xff;
            System.IO.File.WriteAllBytes(file, stored);
            Assert.Throws<bririlin.unity.util.IllegalFileException>(() => bririlin.unity.io.RecordStore.ReadRecord(2, 5));
        }

        [Fact]
        public void Storage_keeps_a_file_across_a_restart()
        {
            string dir = NewFolder();
            Start(dir);
            bririlin.unity.io.Storage.Write(bririlin.unity.io.Storage.MAIN, false, "text.txt", new byte[] { 1, 2, 3 });
            // The second Start over the same folder is the restart; the file must be read back
            // from disk.
            Start(dir);
            Assert.True(bririlin.unity.io.Storage.Exists(bririlin.unity.io.Storage.MAIN, "text.txt"));
            Assert.Equal(new byte[] { 1, 2, 3 }, bririlin.unity.io.Storage.Read(bririlin.unity.io.Storage.MAIN, false, "text.txt"));
        }

        [Fact]
        public void JarInflater_pack_gives_its_entries()
        {
            var ms = new System.IO.MemoryStream();
            // leaveOpen is true so the stream stays usable for ToArray after disposing the archive
            // writes it out.
            using (var zip = new System.IO.Compression.ZipArchive(ms, System.IO.Compression.ZipArchiveMode.Create, true))
            {
                // charas.txt mixes CRLF and LF endings with a blank line between; LoadStringArray
                // must give the two lines alone, without endings.
                foreach (var (name, text) in new[] { ("charas.txt", "1\tAce\r\n\r\n2\tBlue\n"), ("map/info.csv", "a,b") })
                {
                    using var w = new System.IO.StreamWriter(zip.CreateEntry(name).Open());
                    w.Write(text);
                }
            }
            var jar = new bririlin.unity.util.JarInflater(ms.ToArray());
            Assert.True(jar.Exist("map/info.csv"));
            Assert.Equal("a,b", java.lang.JString.New(jar.GetData("map/info.csv")));
            Assert.Equal(new[] { "1\tAce", "2\tBlue" }, bririlin.unity.util.StringUtil.LoadStringArray(jar, "charas.txt"));
            // A missing entry gives null data and a size of -1 rather than throwing.
            Assert.Null(jar.GetData("none.txt"));
            Assert.Equal(-1, jar.GetSize("none.txt"));
            jar.Close();
        }
    }
}
