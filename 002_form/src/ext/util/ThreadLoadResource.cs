/*
 * Loads a list of resource IDs in parallel through the ThreadPool wrapper, then packs each loaded
 * resource's images into shared image atlases and returns the saved atlas data. Callers set the
 * entry list and the get/set delegates with Init, optionally register sound and image loaders
 * after that, and then call Load. Load blocks while worker threads run LoadResource, and it
 * reports progress through the caller's ref counters. When the saved atlas data passed in fits
 * every resource, those placements are reused. Otherwise images are sorted by area and placed
 * atlas by atlas, and a new atlas is opened whenever the current one is full.
 */
using System.Collections.Generic;
using System.Threading;
using bririlin.unity.io;
using bririlin.unity.ui;
using bririlin.unity.util;

namespace ext.util
{

    /// <summary>リソースをマルチスレッドで読み込むクラス</summary>
    public class ThreadLoadResource
    {
        /// <summary>取得メソッド</summary>
        private static GetResourceManager getRes_;

        /// <summary>登録メソッド</summary>
        private static SetResourceManager setRes_;
        
        /// <summary>サウンドの読み込みメソッド</summary>
        private static LoadSound loadSound_;

        /// <summary>サウンドのリソースID</summary>
        private static int rsSndId_;

        /// <summary>画像を読み込むメソッド</summary>
        private static LoadImage loadImg_;

        /// <summary>初期化する</summary>
        /// <param name="list">リソースを読み込むためのデータ [リソースID][アトラスサイズ] アトラスサイズを0以下にするとアトラス化しない</param>
        /// <param name="get">リソースを取得するメソッド</param>
        /// <param name="set">リソースを登録するメソッド</param>
        public static void Init(int[][] list, GetResourceManager get = null, SetResourceManager set = null)
        {
            // Also clears the sound and image loaders, so RegistLoadSound and RegistLoadImage must
            // be called after Init or they are lost.
            loadList_ = list;
            getRes_ = get;
            setRes_ = set;
            rsSndId_ = -1;
            loadSound_ = null;
            loadImg_ = null;

            foreach (int[] info in loadList_)
            {
                // A negative atlas size marks an entry that is loaded but never packed into an
                // atlas. Sizes from 0 to 255 throw.
                if (info[1] < 0)
                {
                    continue;
                }

                if (info[1] < 256)
                {
                    Log.Info("アトラスサイズは256以上に設定してください");
                    throw new System.Exception();
                }

                // Rounds the size up to a power of two and writes it back into the caller's array.
                // For example, 300 becomes 512 and 256 stays 256.
                int aSize = AdjustImgSize(info[1]);
                if (aSize != info[1])
                {
                    Log.Info("rsId " + info[0] + " のアトラスサイズ調整 " + info[1] + " → " + aSize);
                    info[1] = aSize;
                }
            }
            
            {
                // Compares every pair of entries, skipping an entry compared with itself by
                // reference, and throws if two entries share an ID.
                foreach (int[] info_a in list)
                {
                    foreach (int[] info_b in list)
                    {
                        if (info_a == info_b)
                        {
                            continue;
                        }

                        if (info_a[0] == info_b[0])
                        {
                            throw new System.Exception("リストの中に同じリソースIDがあります");
                        }
                    }
                }
            }
        }
        
        /// <summary>リソースを取得するメソッド登録</summary>
        /// <param name="get">取得メソッド</param>
        public static void RegistGetFunc(GetResourceManager get)
        {
            getRes_ = get;
        }
        
        /// <summary>リソースを登録するメソッド登録</summary>
        /// <param name="set">登録メソッド</param>
        public static void RegistSetFunc(SetResourceManager set)
        {
            setRes_ = set;
        }
        
        /// <summary>サウンドを読み込むメソッド登録</summary>
        /// <param name="rsId">リソースＩＤ</param>
        /// <param name="sound">読み込みメソッド</param>
        public static void RegistLoadSound(int rsId, LoadSound sound)
        {
            // Only the single resource with this ID is routed to the sound loader; every other ID
            // goes to the image loader or the record store.
            rsSndId_ = rsId;
            loadSound_ = sound;
        }
        
        /// <summary>画像を読み込むメソッド登録</summary>
        /// <param name="img">画像を読み込むメソッド</param>
        public static void RegistLoadImage(LoadImage img)
        {
            loadImg_ = img;
        }
        
        /// <summary>リソースの読み込みを開始する</summary>
        /// <param name="atlasDat">画像アトラスのデータ</param>
        /// <param name="loadCnt">現在の読み込み数</param>
        /// <param name="loadMax">読み込み対象数</param>
        /// <returns>画像アトラスのデータ</returns>
        public static byte[] Load(byte[] atlasDat, ref int loadCnt, ref int loadMax)
        {
            // The list and both delegates are required, because the worker threads and the atlas
            // passes below call the delegates directly.
            if (loadList_ == null || getRes_ == null || setRes_ == null)
            {
                throw new System.Exception("必須情報が設定されていません");
            }

            for (int i = 0; i < loadList_.Length; i++)
            {
                int rsId = loadList_[i][0];

                if (onThreadLoad == null)
                {
                    onThreadLoad = LoadResource;
                }
                
                // One work item is queued per entry, with the resource ID as its state, so the
                // resources load concurrently.
                ThreadPool.QueueThread(onThreadLoad, loadList_[i][0]);
            }
            // Blocks until the pool is empty. loadCnt then ends up raised by exactly the number of
            // entries, and any exception a worker stored is rethrown here.
            LoadWait(ref loadCnt, loadList_.Length);

            // 重複している画像リスト名とrsIdリストを作成する
            List<object[]> dupliList = new List<object[]>();
            {
                // Collects image names across all atlas-packed resources. When a later image has
                // the same name, its ID is added to the first entry's list, so that list grows
                // past one and the name is excluded below.
                foreach (int[] info in loadList_)
                {
                    int rsId   = info[0];
                    int aSize = info[1];
                    if (aSize < 0)
                    {
                        continue;
                    }
                    
                    ResourceManager res = getRes_(rsId);
                    foreach (Image img in res.img)
                    {
                        if (img == null)
                        {
                            continue;
                        }

                        bool find = true;
                        foreach (object[] dupli in dupliList)
                        {
                            string    name     = (string)dupli[0];
                            List<int> rsIdList = (List<int>)dupli[1];

                            if (name.Equals(img.GetName()))
                            {
                                rsIdList.Add(rsId);
                                Log.Info("rsId : " + rsId + " " + img.GetName() + " は画像名が重複してるためアトラス化しません");
                            }
                        }

                        if (find)
                        {
                            List<int> rsIdList = new List<int>();
                            rsIdList.Add(rsId);
                            dupliList.Add(new object[]{img.GetName(), rsIdList});
                        }
                    }
                }
            }

            // 重複している画像名を対象外にする
            List<string> dupliListTmp2 = new List<string>();
            {
                foreach (object[] dupli in dupliList)
                {
                    string    name     = (string)dupli[0];
                    List<int> rsIdList = (List<int>)dupli[1];
                    
                    // A name held by two or more resources is left out of every atlas.
                    if (1 < rsIdList.Count)
                    {
                        dupliListTmp2.Add(name);
                    }
                }
            }
            
            // アトラス画像取得
            bool useHint = false;
            // The atlas data passed in is used as a placement hint only if it loads and every
            // packed resource, minus the duplicate names, passes the check against its atlas size.
            if (ImageAtlasUtil.Load(atlasDat, loadList_))
            {
                // 画像がなくアトラスサイズが取得できたか確認
                bool useHintTmp = true;
                for (int i = 0; i < loadList_.Length; i++)
                {
                    int rsId       = loadList_[i][0];
                    int atlasSize = loadList_[i][1];
                    if (atlasSize < 0)
                    {
                        continue;
                    }
                    
                    ResourceManager res = getRes_(rsId);

                    // 重複リストにあったら対象対象外にする
                    List<Image> imgResTmp = new List<Image>();
                    foreach (Image img in res.img)
                    {
                        if (img == null || dupliListTmp2.Contains(img.GetName()))
                        {
                            continue;
                        }

                        imgResTmp.Add(img);
                    }
                    
                    if (!ImageAtlasUtil.Check(atlasSize, imgResTmp.ToArray()))
                    {
                        useHintTmp = false;
                        break;
                    }
                }

                if (useHintTmp)
                {
                    Log.Info("[ use hint mode ]");
                    useHint = true;
                    ImageAtlasUtil.SetHint();
                }
            }

            // アトラスにはならない画像の枚数を調査する
            {
                // Counts the images that will really be packed: not null, not a duplicate name,
                // and strictly smaller than the atlas size in both width and height.
                int dispCnt = 0;
                for (int i = 0; i < loadList_.Length; i++)
                {
                    int rsId       = loadList_[i][0];
                    int atlasSize = loadList_[i][1];
                    if (atlasSize < 0)
                    {
                        continue;
                    }

                    ResourceManager res = getRes_(rsId);
                    foreach (Image img in res.img)
                    {
                        if (img == null)
                        {
                            continue;
                        }

                        // 重複リストにあったら対象対象外にする
                        if (dupliListTmp2.Contains(img.GetName()))
                        {
                            continue;
                        }

                        // アトラスサイズ以上のものは結合しない
                        if (atlasSize <= img.GetWidth())
                        {
                            continue;
                        }

                        if (atlasSize <= img.GetHeight())
                        {
                            continue;
                        }
                        
                        dispCnt++;
                    }
                }

                int loadMaxTmp = loadMax;
                int loadCntTmp = loadCnt;
                
                // While atlases are being built, the caller's progress counters measure packed
                // images instead, and LOAD_ATLAS_COLOR is set. Both counters are put back before
                // returning.
                if (0 < dispCnt)
                {
                    loadMax = dispCnt;
                    loadCnt = 0;
                    LOAD_ATLAS_COLOR = new int[]{ 128,255,128 };
                }

                // Atlas group numbers are shared across resources and go up by one after each
                // resource, so no two resources share an atlas.
                int group = 0;
                ImageAtlasManager manager = ImageAtlasManager.GetInstance();
                for (int i = 0; i < loadList_.Length; i++)
                {
                    int rsId       = loadList_[i][0];
                    int atlasSize = loadList_[i][1];
                    if (atlasSize < 0)
                    {
                        continue;
                    }
                    
                    ResourceManager res = getRes_(rsId);

                    // In hint mode, each image/group pair from the hint is assigned on a worker
                    // thread, and the loop waits for that resource's assignments before going on.
                    if (useHint)
                    {
                        List<object[]> setAtlasList = ImageAtlasUtil.GetImgList(res.img);
                        foreach (object[] setAtlas in setAtlasList)
                        {
                            if (onThreadSetAtlas == null)
                            {
                                onThreadSetAtlas = SetImageAtlas;
                            }

                            ThreadPool.QueueThread(onThreadSetAtlas, setAtlas);
                        }
                        
                        LoadWait(ref loadCnt, setAtlasList.Count);
                    }
                    else
                    {
                        // Without a hint, a square atlas of the entry's size is created for the
                        // current group before its images are placed.
                        manager.CreateImageAtlas(group, atlasSize, atlasSize, Image.Format.ARGB32, Image.Filter.Default);

                        // サイズをかけてアトラスの数をあらかじめ指定する
                        List<Image> imgRes = new List<Image>();
                        foreach (Image img in res.img) // あらかじめ情報を収集
                        {
                            if (img == null) { continue; }
                            if (dupliListTmp2.Contains(img.GetName()))
                            {
                                continue;
                            }

                            if (atlasSize <= img.GetWidth()) { continue; }
                            if (atlasSize <= img.GetHeight()) { continue; }
                            imgRes.Add(img);
                        }

                        {// ソート
                            if (onSortJudge == null)
                            {
                                onSortJudge = Sort_GET_SIZE;
                            }

                            // Sorts the images largest area first, so big images take space before
                            // small ones fill the gaps.
                            Sort(true, imgRes, onSortJudge);
                        }
                        
                        // 配置の確定
                        foreach (Image img in imgRes)
                        {
                            // When the image does not fit, the group number goes up and a new
                            // atlas is created, repeating until SetImageAtlasId stops reporting
                            // Over; each placed image adds one to the progress count.
                            while (img.SetImageAtlasId(group) == Image.Result.Over) { group++; manager.CreateImageAtlas(group, atlasSize, atlasSize, Image.Format.ARGB32, Image.Filter.Default); }
                            loadCnt++;
                        }
                    }
                    
                    group++;
                }

                LOAD_ATLAS_COLOR = null;
                loadMax          = loadMaxTmp;
                loadCnt          = loadCntTmp;
            }

            // The result is the atlas data as it stands after placement, which can be passed back
            // into a later Load as the hint.
            return ImageAtlasUtil.Save();
        }

        private static int[][] loadList_ = null;

        private static WaitCallback onThreadLoad;

        /// <summary>
        /// Polls the pool, adding finished work items to count as they drain so progress updates
        /// while waiting. When the pool is empty, count is set to its starting value plus max,
        /// whatever the polling added.
        /// </summary>
        private static void LoadWait(ref int count, int max)
        {
            int countTmp = count;
            int cnt      = ThreadPool.GetWorkCount();
            while (ThreadPool.IsWork())
            {
                int tmp = ThreadPool.GetWorkCount();
                int use = cnt - tmp;
                if (0 < use)
                {
                    cnt -= use;
                    count += use;
                }
            }

            count = countTmp + max;
        }

        private static WaitCallback onThreadSetAtlas;

        /// <summary>
        /// Worker body for hint mode; the state is an object array holding the image and its group
        /// number.
        /// </summary>
        private static void SetImageAtlas(object state)
        {
            object[] setAtlas = (object[])state;
            Image img      = (Image)setAtlas[0];
            int    group   = (int)setAtlas[1];
            img.SetImageAtlasId(group);
        }

        /// <summary>リソースの読み込み</summary>
        /// <param name="state">リソースＩＤ</param>
        private static void LoadResource(object state)
        {
            // Runs on a worker thread, so the get and set delegates are called from several
            // threads at once. An existing resource is disposed and replaced by a new, empty
            // manager.
            int rsId = (int)state;
            ResourceManager res = getRes_(rsId);
            if (res != null)
            {
                // 読み込みされてたら、解放する
                res.Dispose();
            }
            
            res = new ResourceManager(null, null, null, null, null, null, null);
            // Sound takes priority for its registered ID. Otherwise a registered image loader is
            // used, and if none is registered the data is read from record store 1 at the
            // resource's ID.
            if (rsId == rsSndId_)
            {
                loadSound_(res); // サウンド
            }
            else if (loadImg_ != null)
            {
                loadImg_(rsId, res); // 画像
            }
            else
            {
                res.Load(RecordStore.ReadRecord(1, rsId), 3);
            }

            // The new manager becomes visible to later getRes_ calls only here, after it has
            // finished loading.
            setRes_(rsId, res);
        }

        /// <summary>サイズを2のべき乗に調整する</summary>
        /// <param name="size">元のサイズ</param>
        /// <returns>調整後のサイズ</returns>
        private static int AdjustImgSize(int size)
        {
            // Returns 0 for non-positive sizes and 1 for 1. Otherwise it steps through 2, 4, 8 and
            // so on until it finds the size itself or the power of two just above it. For example,
            // 600 lies between 512 and 1024, so 1024 is returned.
            if (size <= 0)
            {
                return 0;
            }

            if (size == 1)
            {
                return 1;
            }

            int exp = 1;
            while (true)
            {
                int cur = pow(2, exp);
                if (cur == size)
                {
                    return cur;
                }

                int next = cur * 2;
                if (cur <= size && size < next)
                {
                    return next;
                }

                exp++;
            }
        }

        /// <summary>べき乗を計算する</summary>
        private static int pow(int x, int y)
        {
            // Integer power for non-negative exponents; an exponent of 0 or less gives 1, and
            // pow(2, 3) multiplies 2 by 2 twice to give 8.
            int result = 1;
            if (y > 0)
            {
                result = x;
            }

            for (int i = 1; i < y; i++)
            {
                result *= x;
            }
            return result;
        }

        public delegate ResourceManager GetResourceManager(int rsId);

        public delegate void SetResourceManager(int rsId, ResourceManager res);

        public delegate void LoadSound(ResourceManager res);
        
        public delegate void LoadImage(int rsId, ResourceManager res);

        public delegate double SortJudge(object obj);

        /// <summary>画像を読み込む時の色</summary>
        public static int[] LOAD_ATLAS_COLOR = null;

        /// <summary>画像の面積取得メソッド</summary>
        private static double Sort_GET_SIZE(object o)
        {
            // Width times height is computed as an int, then widened to double for the sort.
            Image img_ = (Image)o;
            return img_.GetWidth() * img_.GetHeight();
        }
        
        private static SortJudge onSortJudge;
        
        /// <summary>指定の条件で昇順・降順に並び変える</summary>
        /// <param name="upsort">並び順（ｔｒｕｅ:降順　ｆａｌｓｅ:昇順)</param>
        /// <param name="list">並び替えるリスト</param>
        /// <param name="judge">並び替え基準メソッド</param>
        public static List<T> Sort<T>(bool upsort, List<T> list, SortJudge judge)
        {
            // Exchange sort in place: each slot i is compared with every later slot from the end
            // backwards and swapped when out of order. With upsort true, [1,3,2] becomes [2,3,1]
            // and then [3,2,1]; the same list object is returned.
            for (int i = 0; i < list.Count - 1; i++)
            {
                for (int j = list.Count - 1; i < j; j--)
                {
                    object x = list[i];
                    object y = list[j];

                    bool change = false;
                    if (upsort && judge(x) < judge(y)) { change = true; }
                    if (!upsort && judge(x) > judge(y)) { change = true; }

                    if (change)
                    {
                        list[i] = (T)y;
                        list[j] = (T)x;
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// The private constructor keeps the class static-only.
        /// </summary>
        private ThreadLoadResource()
        {
        }
    }
}
