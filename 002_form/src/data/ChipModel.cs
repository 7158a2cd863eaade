/*
 * Describes one kind of map chip: it is loaded from a tab-separated data row and carries per-game
 * state such as stock, discovery state and extra level cap. Load parses the fixed column order and
 * derives a few values. NewGame resets the runtime state and uses the sprite set returned by
 * GetSeb to build per-frame lookup tables for gaps, lights, depth runs, terrain, movement, nodes
 * and sight lines. Serialize and Deserialize persist only the runtime state. The level-based
 * getters compute values from explicit tables or from a shared quadratic formula. GetWayMap and
 * GetSightLine read tables that only NewGame fills.
 */
using System;
using System.Collections.Generic;
using java.lang;
using java.io;
using java.util;
using Serializer = bririlin.unity.util.StreamUtil;
namespace data {
/// <summary>
/// Static data comes from Load. Runtime fields are reset by NewGame and restored by Deserialize,
/// and flag bits are tested through Check against flag_.
/// </summary>
public class ChipModel : BaseData {
    public int sort_;
    public string name_;
    public string tag_;
    public int edit_;
    public int editLink_;
    public int type_;
    public int category_;
    public int geology_;
    public int[][] terrainBlocks_;
    public int[] ripplesL_;
    public int[] ripplesS_;
    /// <summary>
    /// Packs two values: seb_ / 1000 selects the resource group and seb_ % 1000 selects the sprite
    /// set inside it. For example, 2005 gives group 2, set 5.
    /// </summary>
    int seb_;
    public int sebNight_;
    public int frame_;
    public int[] randomFrames_;
    public int[] productAnimation_;
    public int[][] rotate_;
    public int sizeWidth_;
    public int sizeHeight_;
    public int[][] moveMapFrames_;
    public int[][][] moveMapCells_;
    public int[][][] moveMapNodes_;
    public int depth_;
    public int[] solidLayers_;
    public int height_;
    public int firstHaveNum_;
    public string explain_;
    public int cost1_;
    public int cost2_;
    public int buildCost_;
    public int upkeepCost_;
    public int removalCost_;
    /// <summary>
    /// GetBuildTime treats this as milliseconds and truncates it to whole minutes.
    /// </summary>
    long buildTime_;
    public int productType_;
    public int environment_;
    public int environmentTeam_;
    public int environmentBonus_;
    public int environmentReduce_;
    public string effName_;
    public string effOmit_;
    public string effUnit_;
    public int levelMax_;
    public int[][] upgradeTable_;
    /// <summary>
    /// The cost, product and effect curves each have an initial value plus Add and Mul factors.
    /// Load stores the factors as data percentages divided by 100, so 250 becomes 2.5.
    /// </summary>
    private int upgradeCostInit_;
    private float upgradeCostAdd_;
    private float upgradeCostMul_;
    private long upgradeProductInit_;
    private float upgradeProductAdd_;
    private float upgradeProductMul_;
    private int upgradeEffectInit_;
    private float upgradeEffectAdd_;
    private float upgradeEffectMul_;
    /// <summary>
    /// When non-empty, these per-level tables replace the formula and are indexed by level - 1.
    /// Entries in the time table are multiplied by 1000, and formula results are counted in minutes
    /// before they become milliseconds.
    /// </summary>
    private int[] productTimeTable_;
    private int[] productValueTable_;
    public int appliId_;
    public int collisionType_;
    public int[] data_;
    public int lightBrightness_;
    public int[][] lightPositions_;
    public int lightRange_;
    public int[][] lightDirections_;
    /// <summary>
    /// Lists the frames that count as gaps. A single -1 entry marks every frame.
    /// </summary>
    int[] spaceFrames_;
    public int[] treeFrames_;
    public bool sightLineLoop_;
    public int[][] sightLine_;
    public int[][] attentions_;
    public static readonly int[] ROADTYPECOLORS = new int[]{bririlin.unity.ui.Graphics.GetColorOfRGB(0x1e, 0x1e, 0x1e), bririlin.unity.ui.Graphics.GetColorOfRGB(109, 58, 0), bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 240), bririlin.unity.ui.Graphics.GetColorOfRGB(0x19, 0x37, 0xcb)};
    public static readonly int[][] CRANE_ANIMATION = new int[][]{new int[]{4, 4, 0}, new int[]{5, 8, 0}, new int[]{6, 2, 0}, new int[]{7, 2, 0}, new int[]{8, 6, 0}, new int[]{8, 6, 1}, new int[]{7, 2, 1}, new int[]{6, 2, 1}, new int[]{5, 8, 1}, new int[]{4, 4, 1}, new int[]{3, 8, 1}, new int[]{2, 2, 1}, new int[]{1, 2, 1}, new int[]{0, 6, 1}, new int[]{0, 6, 0}, new int[]{1, 2, 0}, new int[]{2, 2, 0}, new int[]{3, 8, 0}};
    public static readonly float[][] LIGHT_DIRECTIONS = new float[][]{new float[]{0f, -1f}, new float[]{1.4f, -1.4f}, new float[]{1f, 0f}, new float[]{1.4f, 1.4f}, new float[]{0f, 1f}, new float[]{-1.4f, 1.4f}, new float[]{-1f, 0f}, new float[]{-1.4f, -1.4f}};
    public static readonly int[][] POWERUPLABO_EFFECT = new int[][]{null, new int[]{29, 13}, new int[]{30, 13}, null};
    public static readonly int[][] TVICON_POS = new int[][]{null, new int[]{32, -5, 50}, new int[]{18, -5, 0}, null};
    public static readonly int[][] FLAGMAN_POS = new int[][]{new int[3], new int[]{
        5,
        0,
        0
    }, new int[]{
        0,
        -8,
        4
    }, new int[]{
        5,
        8,
        4
    }, new int[]{
        0,
        -8,
        4
    }, new int[]{
        5,
        8,
        4
    }, new int[]{
        20,
        0,
        0
    }, new int[]{
        25,
        0,
        0
    }, new int[]{
        10,
        0,
        0
    }, new int[]{
        15,
        0,
        0
    }, new int[]{
        10,
        2,
        -3
    }, new int[]{
        15,
        2,
        -3
    }};
    public const int STATE_UNFINDED = 0;
    public const int STATE_FINDED = 1;
    public int state_;
    /// <summary>
    /// Bit masks for flag_. Bits above 31 need long constants, and FLAG_OBJECT is also written as a
    /// long because 0x80000000 does not fit in a positive int.
    /// </summary>
    public const int FLAG_INIT = 0x00000001;
    public const int FLAG_LOWEST = 0x00000002;
    public const int FLAG_GROUND = 0x00000004;
    public const int FLAG_BUILDING = 0x00000008;
    public const int FLAG_EXPLOSION = 0x00000010;
    public const int FLAG_COMBINE = 0x00000020;
    public const int FLAG_UNIQUE = 0x00000040;
    public const int FLAG_BUILD_ENABLE = 0x00000080;
    public const int FLAG_DESTRUCT_ENABLE = 0x00000100;
    public const int FLAG_STOCK = 0x00000200;
    public const int FLAG_INVISIBLE = 0x00000400;
    public const int FLAG_CAR_ONLY = 0x00000800;
    public const int FLAG_HUMAN_ONLY = 0x00001000;
    public const int FLAG_VISIT = 0x00002000;
    public const int FLAG_SELECT = 0x00004000;
    public const int FLAG_STATIC = 0x00008000;
    public const int FLAG_BUMP = 0x00010000;
    public const int FLAG_BUMPOBJ = 0x00020000;
    public const int FLAG_LIQUID = 0x00040000;
    public const int FLAG_ROAD = 0x00080000;
    public const int FLAG_ENVIRONMENT = 0x00100000;
    public const int FLAG_CONTINUE = 0x00200000;
    public const int FLAG_ON_GRASS = 0x00400000;
    public const int FLAG_NEED_WAY = 0x00800000;
    public const int FLAG_EXPOSE = 0x01000000;
    public const int FLAG_LABO = 0x02000000;
    public const int FLAG_DOWN = 0x04000000;
    public const int FLAG_FIXED_BRIGHTNESS = 0x08000000;
    public const int FLAG_AUDIENCE = 0x10000000;
    public const int FLAG_STAND = 0x20000000;
    public const int FLAG_SPEEDUP = 0x40000000;
    public const long FLAG_OBJECT = 0x80000000L;
    public const long FLAG_PLAY = 0x000000100000000L;
    public const long FLAG_CLOSE = 0x000000200000000L;
    /// <summary>
    /// PushStock keeps this list in descending level order, so PopStock always takes a
    /// highest-level entry.
    /// </summary>
    public System.Collections.Generic.List<data.ChipModel.Stock> stocks_;
    /// <summary>
    /// These tables are built per sprite frame by NewGame and stay null when GetSeb returns null.
    /// </summary>
    public bool[] spaceTable_;
    public int[] terrainTable_;
    public int[][][] moveMapTable_;
    public int[][][] nodeMapTable_;
    public bool checkHeight_;
    public int buildCount_;
    /// <summary>
    /// ChangeState sets this only when the chip moves into STATE_FINDED from another state.
    /// </summary>
    public bool new_;
    public int[][] lightTable_;
    public int[] sightLineTable_;
    /// <summary>
    /// Added to levelMax_ in GetLevelMax. It is persisted, while levelMax_ comes from data.
    /// </summary>
    public int levelMaxGain_;
    /// <summary>
    /// GetWayMap reuses this buffer and returns it, so each call overwrites the result of the
    /// previous call.
    /// </summary>
    public bool[][] wayMap_;
    public int[] ripples_;
    /// <summary>
    /// Indices into each depthLayers_ entry. Slot 0 holds (count &lt;&lt; 16) | start and slot 1
    /// holds the depth multiplied by 500.
    /// </summary>
    public const int DLAY_LAYER = 0;
    public const int DLAY_DEPTH = 1;
    public const int DLAY_END = 2;
    public int[][][] depthLayers_;
    public const int ROADTYPE_ONROAD = 0;
    public const int ROADTYPE_OFFROAD = 1;
    public const int ROADTYPE_WET = 2;
    public const int ROADTYPE_FLOZEN = 3;
    /// <summary>
    /// Eleven rows, one for each GEOLOGY_ value below GEOLOGY_END. The five columns follow the
    /// GEOLOGYPARAM_ indices.
    /// </summary>
    public static readonly int[][] GEOLOGYPARAMS = new int[][]{new int[]{0, -1, 0, 0x64, 0}, new int[]{1, 66, 0, 0x64, 1}, new int[]{1, 66, 0, 0x64, 1}, new int[]{1, 66, 0, 0x64, 1}, new int[]{3, 67, 0, 0x64, 1}, new int[]{3, 67, 0, 0x64, 1}, new int[]{2, 67, 1, 0x64, 1}, new int[]{2, 66, 1, 0xc8, 2}, new int[]{1, 66, 0, 0x64, 1}, new int[]{1, 66, 0, 0x64, 1}, new int[]{2, 67, 1, 0x64, 0}};
    public const int TYPE_ROAD = 0;
    public const int TYPE_FACTORY = 1;
    public const int CATEGORY_ENVIRONMENT = 0;
    public const int CATEGORY_GATHER = 1;
    public const int CATEGORY_FACILITY = 2;
    public const int PRODUCT_MONEY = 0;
    public const int PRODUCT_DATA = 1;
    public const int PRODUCT_FUEL = 2;
    public const int PRODUCT_NITRO = 3;
    public const int EDIT_WAY = 8;
    public const int GEOLOGY_ROAD = 0;
    public const int GEOLOGY_EARTH = 1;
    public const int GEOLOGY_GRASS = 2;
    public const int GEOLOGY_SAND = 3;
    public const int GEOLOGY_SNOW = 4;
    public const int GEOLOGY_ICE = 5;
    public const int GEOLOGY_WATER = 6;
    public const int GEOLOGY_MAGMA = 7;
    public const int GEOLOGY_RANCH = 8;
    public const int GEOLOGY_SANDGRAIN = 9;
    public const int GEOLOGY_WET = 10;
    public const int GEOLOGY_END = 11;
    public const int GEOLOGYPARAM_ROADTYPE = 0;
    public const int GEOLOGYPARAM_SE = 1;
    public const int GEOLOGYPARAM_LIQUID = 2;
    public const int GEOLOGYPARAM_DAMAGE = 3;
    public const int GEOLOGYPARAM_SHOCK = 4;
    public const int COLLISIONTYPE_ALL = 0;
    public const int COLLISIONTYPE_CIRCLE = 1;
    public const int COLLISIONTYPE_GUARDRAIL = 2;
    public const int COLLISIONTYPE_ADRAIL = 3;
    public const int COLLISIONTYPE_BOARD = 4;
    /// <summary>
    /// Column indices of a rotate_ row: the direction, the frame it starts at, and a priority
    /// marker where 1 chooses the default frame.
    /// </summary>
    public const int ROT_DIR = 0;
    public const int ROT_FRAME = 1;
    public const int ROT_PRIORITY = 2;
    public ChipModel(int no, string src) {
      Load(no, src);
    }
    /// <summary>
    /// Reads the columns strictly in order, and two columns are skipped by bumping index. Inserting
    /// or removing a column shifts every later read. A malformed number raises whatever exception
    /// the ParseInt/ParseLong helpers throw.
    /// </summary>
    public void Load(int no, string src) {
      sort_ = no;
      int index = 0;
      string[] cols = bririlin.unity.util.StringUtil.Split(src, "\t");
      id_ = java.lang.JInteger.ParseInt(cols[index++]);
      name_ = cols[index++];
      tag_ = cols[index++];
      edit_ = java.lang.JInteger.ParseInt(cols[index++]);
      editLink_ = java.lang.JInteger.ParseInt(cols[index++]);
      index = index + 1;
      type_ = java.lang.JInteger.ParseInt(cols[index++]);
      category_ = java.lang.JInteger.ParseInt(cols[index++]);
      geology_ = java.lang.JInteger.ParseInt(cols[index++]);
      terrainBlocks_ = global::main.AppData.GetInt2Array(cols[index++]);
      ripplesL_ = global::main.AppData.GetIntArray(cols[index++]);
      ripplesS_ = global::main.AppData.GetIntArray(cols[index++]);
      seb_ = java.lang.JInteger.ParseInt(cols[index++]);
      sebNight_ = java.lang.JInteger.ParseInt(cols[index++]);
      // Only the first element of the parsed array is kept as the default frame.
      frame_ = global::main.AppData.GetIntArray(cols[index++])[0];
      randomFrames_ = global::main.AppData.GetIntArray(cols[index++]);
      index = index + 1;
      productAnimation_ = global::main.AppData.GetIntArray(cols[index++]);
      rotate_ = global::main.AppData.GetInt2Array(cols[index++]);
      sizeWidth_ = java.lang.JInteger.ParseInt(cols[index++]);
      sizeHeight_ = java.lang.JInteger.ParseInt(cols[index++]);
      moveMapFrames_ = global::main.AppData.GetInt2Array(cols[index++]);
      moveMapCells_ = global::main.AppData.GetInt3Array(cols[index++]);
      moveMapNodes_ = global::main.AppData.GetInt3Array(cols[index++]);
      depth_ = java.lang.JInteger.ParseInt(cols[index++]);
      solidLayers_ = global::main.AppData.GetIntArray(cols[index++]);
      height_ = java.lang.JInteger.ParseInt(cols[index++]);
      firstHaveNum_ = java.lang.JInteger.ParseInt(cols[index++]);
      explain_ = cols[index++];
      // Both costs are stored one higher than the data. cost2_ is then scaled by the footprint
      // area further down.
      cost1_ = java.lang.JInteger.ParseInt(cols[index++]) + 1;
      cost2_ = java.lang.JInteger.ParseInt(cols[index++]) + 1;
      buildCost_ = java.lang.JInteger.ParseInt(cols[index++]);
      upkeepCost_ = java.lang.JInteger.ParseInt(cols[index++]);
      removalCost_ = java.lang.JInteger.ParseInt(cols[index++]);
      buildTime_ = JLong.ParseLong(cols[index++]);
      productType_ = java.lang.JInteger.ParseInt(cols[index++]);
      environment_ = java.lang.JInteger.ParseInt(cols[index++]);
      environmentTeam_ = java.lang.JInteger.ParseInt(cols[index++]);
      environmentBonus_ = java.lang.JInteger.ParseInt(cols[index++]);
      environmentReduce_ = java.lang.JInteger.ParseInt(cols[index++]);
      effName_ = cols[index++];
      effOmit_ = cols[index++];
      effUnit_ = cols[index++];
      levelMax_ = java.lang.JInteger.ParseInt(cols[index++]);
      upgradeTable_ = global::main.AppData.GetInt2Array(cols[index++]);
      // Must hold three rows of at least three ints, in this order: upgrade cost, product and
      // effect. Each row is initial value, add percentage, mul percentage.
      int[][] sp = global::main.Util.GetInt2Array(cols[index++]);
      upgradeCostInit_ = sp[0][0];
      upgradeCostAdd_ = sp[0][1] / 100f;
      upgradeCostMul_ = sp[0][2] / 100f;
      upgradeProductInit_ = sp[1][0];
      upgradeProductAdd_ = sp[1][1] / 100f;
      upgradeProductMul_ = sp[1][2] / 100f;
      upgradeEffectInit_ = sp[2][0];
      upgradeEffectAdd_ = sp[2][1] / 100f;
      upgradeEffectMul_ = sp[2][2] / 100f;
      productTimeTable_ = global::main.AppData.GetIntArray(cols[index++]);
      productValueTable_ = global::main.AppData.GetIntArray(cols[index++]);
      appliId_ = java.lang.JInteger.ParseInt(cols[index++]);
      collisionType_ = java.lang.JInteger.ParseInt(cols[index++]);
      data_ = global::main.AppData.GetIntArray(cols[index++]);
      lightBrightness_ = java.lang.JInteger.ParseInt(cols[index++]);
      lightPositions_ = global::main.Util.GetInt2Array(cols[index++]);
      lightRange_ = java.lang.JInteger.ParseInt(cols[index++]);
      lightDirections_ = global::main.Util.GetInt2Array(cols[index++]);
      spaceFrames_ = global::main.AppData.GetIntArray(cols[index++]);
      treeFrames_ = global::main.AppData.GetIntArray(cols[index++]);
      sightLineLoop_ = java.lang.JInteger.ParseInt(cols[index++]) == 1;
      sightLine_ = global::main.Util.GetInt2Array(cols[index++]);
      attentions_ = global::main.Util.GetInt2Array(cols[index++]);
      flag_ = JLong.ParseLong(cols[index++]);
      // For example, a raw cost2 of 4 becomes 5, and on a 2x2 chip that becomes 20.
      cost2_ = cost2_ * sizeWidth_ * sizeHeight_;
      // A negative default frame is clamped to 0. Any rotation row whose priority is 1 then
      // overrides it, and the last such row wins.
      if (frame_ < 0) {
        frame_ = 0;
      }
      for (int i = 0; i < rotate_.Length; ++i) {
        if (rotate_[i][2] == 1) {
          frame_ = rotate_[i][1];
        }
      }
      // A footprint of two or more cells always gets FLAG_BUILDING, whatever the flag column said.
      if (sizeWidth_ * sizeHeight_ >= 2) {
        flag_ |= FLAG_BUILDING;
      }
      // ripples_ holds the L ripples followed by the S ripples.
      System.Collections.Generic.List<int> list = new System.Collections.Generic.List<int>();
      for (int i = 0; i < ripplesL_.Length; ++i) {
        list.Add(ripplesL_[i]);
      }
      for (int i = 0; i < ripplesS_.Length; ++i) {
        list.Add(ripplesS_[i]);
      }
      ripples_ = list.ToArray();
    }
    /// <summary>
    /// Gives a fresh stock of firstHaveNum_ level-1 entries with date 0 and an empty name. Having
    /// any starting stock, or FLAG_INIT, marks the chip as found. Every table below is sized by the
    /// sprite set's frame count.
    /// </summary>
    public override void NewGame() {
      stocks_ = new System.Collections.Generic.List<data.ChipModel.Stock>();
      for (int i = 0; i < firstHaveNum_; ++i) {
        stocks_.Add(new data.ChipModel.Stock(1, 0, string.Empty));
      }
      levelMaxGain_ = 0;
      new_ = false;
      buildCount_ = 0;
      state_ = STATE_UNFINDED;
      if (Check(FLAG_INIT) || firstHaveNum_ > 0) {
        state_ = STATE_FINDED;
      }
      bririlin.unity.ui.Seb seb__sp = GetSeb();
      if (seb__sp != null) {
        spaceTable_ = new bool[seb__sp.GetMaxFrame()];
        // A single -1 entry means that every frame is a gap.
        if (spaceFrames_.Length == 1 && spaceFrames_[0] == -1) {
          for (int i = 0; i < spaceTable_.Length; ++i) {
            spaceTable_[i] = true;
          }
        } else {
          for (int i = 0; i < spaceFrames_.Length; ++i) {
            // Only logs when Config.PRINT is on. The write below still runs, so an out-of-range
            // frame throws.
            if (bririlin.common.cfg.Config.PRINT && spaceTable_.Length <= spaceFrames_[i]) {
              bririlin.unity.util.Log.Info((name_ + "の隙間が範囲外:" + spaceFrames_[i]) + "/" + spaceTable_.Length, null);
            }
            spaceTable_[spaceFrames_[i]] = true;
          }
        }
        // Inverts lightDirections_, where row i lists frames, into per-frame lists of light
        // indices. For example, {{0,2},{2}} gives lightTable_[0] = {0} and lightTable_[2] = {0,1}.
        if (lightPositions_.Length > 0) {
          System.Collections.Generic.List<int>[] lights = new System.Collections.Generic.List<int>[seb__sp.GetMaxFrame()];
          for (int i = 0; i < lights.Length; ++i) {
            lights[i] = new System.Collections.Generic.List<int>();
          }
          for (int i = 0; i < lightDirections_.Length; ++i) {
            for (int j = 0; j < lightDirections_[i].Length; ++j) {
              lights[lightDirections_[i][j]].Add(i);
            }
          }
          lightTable_ = new int[lights.Length][];
          for (int i = 0; i < lights.Length; ++i) {
            lightTable_[i] = lights[i].ToArray();
          }
        }
        // For each frame, splits its sprites into runs. A sprite whose [1] is -9 is a marker: it
        // closes the open run and starts a new one just after itself, taking its depth from [7].
        // Sprites whose [1] is above -10 and not -1 extend the run.
        int framemax = seb__sp.GetMaxFrame();
        depthLayers_ = new int[framemax][][];
        for (int f = 0; f < framemax; ++f) {
          System.Collections.Generic.List<int[]> layer = new System.Collections.Generic.List<int[]>();
          int[][] sprites = seb__sp.GetSprites(f);
          int firststart = -1;
          int firstend = -1;
          int firstdepth = 15;
          // Loops one extra time with a null sprite so that the last run is closed. Example: [A,
          // marker(depth 3), B, C] yields {1<<16|0, 7500} using the default depth 15, then
          // {2<<16|2, 1500}.
          for (int i = 0; i < (sprites.Length + 1); ++i) {
            int[] sprite_t = null;
            if (i < sprites.Length) {
              sprite_t = sprites[i];
            }
            if (sprite_t == null || sprite_t[1] == -9) {
              // A marker with no ordinary sprites after it leaves firstend at -1, so it adds
              // nothing.
              if (firststart != -1 && firstend != -1 && (firstend - firststart + 1) > 0) {
                int[] data_t = new int[2];
                data_t[0] = (((firstend - firststart + 1) << 16) | firststart);
                data_t[1] = firstdepth * 500;
                layer.Add(data_t);
              }
              firststart = -1;
              firstend = -1;
            }
            if (sprite_t == null) {
              continue;
            }
            if (sprite_t[1] == -9) {
              firststart = (i + 1);
              firstdepth = sprite_t[7];
            } else {
              if (sprite_t[1] != -1 && sprite_t[1] > -10) {
                if (firststart == -1) firststart = i;
                firstend = i;
              }
            }
          }
          depthLayers_[f] = layer.ToArray();
        }
        // In each terrain row, the first value is the terrain id assigned to every frame listed
        // after it. Frames that are not listed stay 0.
        if (terrainBlocks_.Length > 0) {
          terrainTable_ = new int[seb__sp.GetMaxFrame()];
          for (int i = 0; i < terrainBlocks_.Length; ++i) {
            for (int j = 1; j < terrainBlocks_[i].Length; ++j) {
              terrainTable_[terrainBlocks_[i][j]] = terrainBlocks_[i][0];
            }
          }
        }
        // Every frame defaults to the last moveMapCells_ grid, then frames listed in
        // moveMapFrames_ row i take grid i. Frames share the same array references, and
        // moveMapCells_ must not be empty.
        moveMapTable_ = new int[seb__sp.GetMaxFrame()][][];
        for (int i = 0; i < moveMapTable_.Length; ++i) {
          moveMapTable_[i] = moveMapCells_[moveMapCells_.Length - 1];
        }
        for (int i = 0; i < moveMapFrames_.Length; ++i) {
          for (int j = 0; j < moveMapFrames_[i].Length; ++j) {
            moveMapTable_[moveMapFrames_[i][j]] = moveMapCells_[i];
          }
        }
        // Follows the same mapping as the movement grid, but empty node entries are skipped, so
        // those frames keep null or the default.
        nodeMapTable_ = new int[seb__sp.GetMaxFrame()][][];
        if (moveMapNodes_.Length > 0) {
          for (int i = 0; i < nodeMapTable_.Length; ++i) {
            if (moveMapNodes_[moveMapNodes_.Length - 1].Length > 0) {
              nodeMapTable_[i] = moveMapNodes_[moveMapNodes_.Length - 1];
            }
          }
          for (int i = 0; i < moveMapFrames_.Length; ++i) {
            for (int j = 0; j < moveMapFrames_[i].Length; ++j) {
              if (moveMapNodes_[i].Length > 0) {
                nodeMapTable_[moveMapFrames_[i][j]] = moveMapNodes_[i];
              }
            }
          }
        }
        // Frames without a sight line map to -1. In the non-looping case, row i lists the frames
        // that use line i.
        sightLineTable_ = new int[0];
        int sightcnt_t = 0;
        for (int i = 0; i < sightLine_.Length; ++i) {
          if (sightLine_[i].Length > 0) ++sightcnt_t;
        }
        if (sightcnt_t > 0) {
          sightLineTable_ = new int[seb__sp.GetMaxFrame()];
          main.Util.ArrayInit(sightLineTable_, -1);
          if (sightLineLoop_) {
            int[] sightframes = new int[sightcnt_t];
            for (int i = 0; i < sightLine_.Length; ++i) {
              if (sightLine_[i].Length > 0) {
                sightframes[sightLine_[i][0]] = i;
              }
            }
            for (int i = 0; i < sightLineTable_.Length; ++i) {
              sightLineTable_[i] = sightframes[(i % sightcnt_t)];
            }
          } else {
            for (int i = 0; i < sightLine_.Length; ++i) {
              for (int j = 0; j < sightLine_[i].Length; ++j) {
                sightLineTable_[sightLine_[i][j]] = i;
              }
            }
          }
        }
        // Set when the second value of the sprite bounding rectangle is negative.
        checkHeight_ = seb__sp.GetBoundingRect()[1] < 0;
      }
    }
    /// <summary>
    /// Must read in exactly the order that Serialize writes. save_.ints[13] gates fields that older
    /// saves lack: the name needs 12, the date 29 and levelMaxGain_ 33. Fields that are absent keep
    /// their defaults.
    /// </summary>
    public override void Deserialize(java.io.InputStream stream) {
      global::main.AppData app = global::main.AppData.GetInstance();
      state_ = Serializer.ReadInt(stream);
      new_ = Serializer.ReadBoolean(stream);
      stocks_ = new System.Collections.Generic.List<data.ChipModel.Stock>();
      if (Check(FLAG_UNIQUE)) {
        int len = Serializer.ReadByte(stream);
        for (int i = 0; i < len; ++i) {
          data.ChipModel.Stock stock = new data.ChipModel.Stock(1, 0, string.Empty);
          stock.Level = Serializer.ReadInt(stream);
          if (app.save_.ints[13] >= 12) {
            stock.Name = Serializer.ReadString(stream);
          }
          if (app.save_.ints[13] >= 29) {
            stock.Date = Serializer.ReadLong(stream);
          }
          // Chips that have levels never restore a stock below level 1.
          if (HasLevel() && stock.Level <= 0) {
            stock.Level = 1;
          }
          stocks_.Add(stock);
        }
      }
      // The new_ value read here replaces the one read above, which mirrors Serialize writing it
      // twice.
      if (Check(FLAG_BUILD_ENABLE)) {
        new_ = Serializer.ReadBoolean(stream);
      }
      if (app.save_.ints[13] >= 33) {
        levelMaxGain_ = Serializer.ReadInt(stream);
      }
    }
    /// <summary>
    /// Always writes the full layout, including names, dates and levelMaxGain_, which Deserialize
    /// accepts at the newest save version.
    /// </summary>
    public override void Serialize(java.io.OutputStream stream) {
      Serializer.WriteInt(stream, state_);
      Serializer.WriteBoolean(stream, new_);
      if (Check(FLAG_UNIQUE)) {
        // The count is stored as one byte cast to sbyte, so it only holds counts up to 127.
        Serializer.WriteByte(stream, (sbyte)stocks_.Count);
        for (int i = 0; i < stocks_.Count; ++i) {
          Serializer.WriteInt(stream, stocks_[i].Level);
          Serializer.WriteString(stream, stocks_[i].Name);
          Serializer.WriteLong(stream, stocks_[i].Date);
        }
      }
      if (Check(FLAG_BUILD_ENABLE)) {
        Serializer.WriteBoolean(stream, new_);
      }
      Serializer.WriteInt(stream, levelMaxGain_);
    }
    /// <summary>
    /// Re-entering the found state while already found leaves new_ unchanged.
    /// </summary>
    public void ChangeState(int state) {
      if (state_ != STATE_FINDED && state == STATE_FINDED) {
        new_ = true;
      }
      state_ = state;
    }
    public int GetWidthNum() {
      return sizeWidth_;
    }
    public int GetHeightNum() {
      return sizeHeight_;
    }
    public bool IsEmptyChip() {
      return false;
    }
    public bririlin.unity.ui.Seb GetSeb() {
      return GetResource().seb[(seb_ % 1000)];
    }
    /// <summary>
    /// The sub-manager index follows seb_ % 1000 only in group 1 when that value is below 3.
    /// Otherwise it is 0, so 1002 selects resChip_[1][2] and 2005 selects resChip_[2][0].
    /// </summary>
    public bririlin.unity.ui.ResourceManager GetResource() {
      int rid = seb_ / 1000;
      int i = 0;
      if (rid == 1 && (seb_ % 1000) < 3) {
        i = seb_ % 1000;
      }
      return global::main.AppData.GetInstance().resChip_[rid][i];
    }
    /// <summary>
    /// Returns false rather than throwing when no tables were built or the frame is out of range.
    /// </summary>
    public bool CheckSpace(int frame) {
      if (spaceTable_ == null || frame < 0 || spaceTable_.Length <= frame) {
        return false;
      }
      return spaceTable_[frame];
    }
    public bool CheckDestruction() {
      return Check(FLAG_DESTRUCT_ENABLE);
    }
    /// <summary>
    /// A table entry is used when one exists; otherwise init + (level-1)*add + t*t*mul + 0.1 is
    /// truncated, with t = (level-1)*10/13, and then rounded by GetRoundValue. For example, init
    /// 100, add 5, mul 2 at level 14 gives 100 + 65 + 200 = 365. Levels below 1 index the table out
    /// of range.
    /// </summary>
    public int GetValue(int level = 1) {
      if (productValueTable_.Length > 0) {
        return productValueTable_[(level - 1)];
      }
      float level3_t = (level - 1) * 10f / 13f;
      int value_t = (int)(upgradeEffectInit_ + (level - 1) * upgradeEffectAdd_ + level3_t * level3_t * upgradeEffectMul_ + 0.1f);
      return main.Util.GetRoundValue(value_t);
    }
    /// <summary>
    /// The formula counts in minutes. When the initial value exceeds 10, results under 60 snap to
    /// multiples of 15, results under 120 snap to multiples of 30, and the rest truncate to whole
    /// hours. For example, 52 becomes 45, 100 becomes 90 and 150 becomes 120, and 45 minutes
    /// returns 2,700,000 ms.
    /// </summary>
    public long GetProductTime(int level = 1) {
      if (productTimeTable_.Length > 0) {
        return productTimeTable_[(level - 1)] * 1000L;
      }
      float level3_t = (level - 1) * 10f / 13f;
      long time_t = (int)(upgradeProductInit_ + (level - 1) * upgradeProductAdd_ + level3_t * level3_t * upgradeProductMul_ + 0.1f);
      if (upgradeProductInit_ > 10) {
        if (time_t < 60) time_t = ((time_t + 5) / 15 * 15); else if (time_t < 120) time_t = ((time_t + 10) / 30 * 30); else time_t = (time_t / 60 * 60);
      }
      return time_t * 60L * 1000L;
    }
    /// <summary>
    /// Uses the same curve and then truncates down to a multiple of 50. For example, init 1000, add
    /// 120, mul 30 at level 3 gives about 1311, which becomes 1300.
    /// </summary>
    public long GetUpgradeCost(int level = 1) {
      float level3_t = (level - 1) * 10f / 13f;
      int cost_t = (int)(upgradeCostInit_ + (level - 1) * upgradeCostAdd_ + level3_t * level3_t * upgradeCostMul_ + 0.1f);
      cost_t = (cost_t / 50 * 50);
      return cost_t;
    }
    /// <summary>
    /// The level argument is ignored, so every level uses the same sprite id.
    /// </summary>
    public int GetSebId(int level = 1) {
      return seb_;
    }
    public int GetLevelMax() {
      return levelMax_ + levelMaxGain_;
    }
    public bool HasLevel() {
      return levelMax_ > 1;
    }
    public int GetStockNum() {
      return stocks_.Count;
    }
    public void ClearStock() {
      stocks_.Clear();
    }
    /// <summary>
    /// Returns null on an empty stock. Otherwise it removes the front entry, which PushStock keeps
    /// at the highest level.
    /// </summary>
    public data.ChipModel.Stock PopStock() {
      if (stocks_.Count <= 0) {
        return null;
      }
      data.ChipModel.Stock stock = stocks_[0];
      stocks_.RemoveAt(0);
      return stock;
    }
    /// <summary>
    /// Inserts before the first lower-level entry, so equal levels stay in arrival order: [5,3,1]
    /// plus 3 gives [5,3,3,1]. A date of 0 becomes the current time. Chip 249 also turns on the
    /// app-wide FLAG_DOWN once.
    /// </summary>
    public void PushStock(int level, long date = 0, string name = "") {
      global::main.AppData app = global::main.AppData.GetInstance();
      int i = 0;
      for (; i < stocks_.Count; ++i) {
        if (stocks_[i].Level < level) break;
      }
      if (date == 0) {
        date = global::main.AppData.GetTimeMillis();
      }
      stocks_.Insert(i, new data.ChipModel.Stock(level, date, name));
      if (this.id_ == 249 && !app.Check(data.ChipModel.FLAG_DOWN)) {
        app.On(data.ChipModel.FLAG_DOWN);
      }
    }
    /// <summary>
    /// One owned instance: level, acquisition time in milliseconds and name.
    /// </summary>
    public class Stock {
      public string Name;
      public int Level;
      public long Date;
      public Stock(int level = 1, long date = 0, string name = "") {
        Name = name;
        Level = level;
        Date = date;
      }
    }
    /// <summary>
    /// Picks a sprite id by footprint. Any size other than 1x2, 2x1 or 2x2 falls back to the first
    /// id.
    /// </summary>
    public int GetBuildSebId() {
      int sebid = 61;
      if (sizeWidth_ == 1 && sizeHeight_ == 2) {
        sebid = 62;
      }
      if (sizeWidth_ == 2 && sizeHeight_ == 1) {
        sebid = 63;
      }
      if (sizeWidth_ == 2 && sizeHeight_ == 2) {
        sebid = 64;
      }
      return sebid;
    }
    /// <summary>
    /// Returns -1 for any product type outside the four PRODUCT_ values, including the -1 that
    /// IsProduct treats as non-producing.
    /// </summary>
    public int GetCropSebId() {
      if (productType_ == PRODUCT_MONEY) {
        return 98;
      } else if (productType_ == PRODUCT_DATA) {
        return 69;
      } else if (productType_ == PRODUCT_FUEL) {
        return 45;
      } else if (productType_ == PRODUCT_NITRO) {
        return 46;
      }
      return -1;
    }
    /// <summary>
    /// Maps each product type to a fixed itemData_ slot and returns null when the type matches
    /// none.
    /// </summary>
    public ItemData GetCropItem() {
      global::main.AppData app = global::main.AppData.GetInstance();
      if (productType_ == PRODUCT_MONEY) {
        return app.itemData_[0];
      }
      if (productType_ == PRODUCT_FUEL) {
        return app.itemData_[3];
      }
      if (productType_ == PRODUCT_NITRO) {
        return app.itemData_[4];
      }
      if (productType_ == PRODUCT_DATA) {
        return app.itemData_[1];
      }
      return null;
    }
    /// <summary>
    /// The Build skill value is a percentage taken off the base time, and the result is truncated
    /// to whole minutes. For example, 100,000 ms with a skill of 10 gives 90,000, which becomes
    /// 60,000.
    /// </summary>
    public long GetBuildTime() {
      if (buildTime_ <= 0) {
        return 0;
      }
      global::main.AppData app = global::main.AppData.GetInstance();
      long BOOST_HOUR_t = app.GetSkillValue(SkillData.Script.Build);
      return global::main.AppData.ClampMin(buildTime_ - buildTime_ * BOOST_HOUR_t / 100, 0) / 60000 * 60000;
    }
    /// <summary>
    /// Only non-corner border cells are evaluated. Each one compares its height with the inward
    /// neighbour given by the DIRECT1 entry for its side, where [0] steps columns and [1] steps
    /// rows. It becomes true when that neighbour is at most 1 higher. Interior cells and corners
    /// stay false.
    /// </summary>
    public bool[][] GetWayMap(int frame) {
      int width = moveMapTable_[frame][0].Length;
      int height = moveMapTable_[frame].Length;
      if (wayMap_ == null || wayMap_.Length != height || wayMap_[0].Length != width) {
        wayMap_ = java.util.JTool.MakeArray<bool[][]>(new int[]{height, width});
      }
      global::main.Util.ArrayInit(wayMap_, false);
      for (int i = 0; i < height; ++i) {
        for (int j = 0; j < width; ++j) {
          if ((j == 0 || j == width - 1) && (i == 0 || i == height - 1)) {
            continue;
          }
          int[] direct = null;
          if (j == 0) {
            direct = global::main.AppData.DIRECT1[1];
          }
          if (i == 0) {
            direct = global::main.AppData.DIRECT1[2];
          }
          if (j == width - 1) {
            direct = global::main.AppData.DIRECT1[3];
          }
          if (i == height - 1) {
            direct = global::main.AppData.DIRECT1[0];
          }
          if (direct == null) {
            continue;
          }
          int[][] map = moveMapTable_[frame];
          int val1 = map[i][j];
          int val2 = map[(i + direct[1])][(j + direct[0])];
          int dif = val2 - val1;
          if (dif <= 1) {
            wayMap_[i][j] = true;
          }
        }
      }
      return wayMap_;
    }
    public bool CheckRotate() {
      return rotate_.Length > 0;
    }
    /// <summary>
    /// Reduces the frame to its rotation base, then returns that row's direction. It returns 0 when
    /// no row matches.
    /// </summary>
    public int GetRotateDirect(int frame) {
      frame = GetBaseFrame(frame);
      for (int i = 0; i < rotate_.Length; ++i) {
        if (rotate_[i][1] == frame) {
          return rotate_[i][0];
        }
      }
      return 0;
    }
    public bool IsProduct() {
      return !(productType_ == -1);
    }
    public ItemData GetStockItem() {
      global::main.AppData app = global::main.AppData.GetInstance();
      if (id_ == 206) {
        return app.itemData_[3];
      }
      if (id_ == 207) {
        return app.itemData_[4];
      }
      if (id_ == 250) {
        return app.itemData_[5];
      }
      return null;
    }
    public static readonly int[][] PARKING_OFFSET = new int[][]{new int[]{1, 2}, new int[]{2, 3}, new int[]{-2, 3}, new int[]{0, 2}};
    /// <summary>
    /// Only on road chips, only when a race map is loaded and only when weather is 1, the map's
    /// road type picks the geology, and a result of 0 is replaced with GEOLOGY_WET.
    /// </summary>
    public int GetGeology(int weather = 0) {
      global::main.AppData app = global::main.AppData.GetInstance();
      int geology_t = geology_;
      if (Check(FLAG_ROAD) && app.mapRace_ != null && weather == 1) {
        int type = app.mapRace_.GetRoad(GetSebId(1) % 1000);
        geology_t = game.map.Map.ROAD_GEOLOGY[type];
        if (geology_t == 0) {
          geology_t = GEOLOGY_WET;
        }
      }
      return geology_t;
    }
    public int GetMecTrainings() {
      return 6;
    }
    /// <summary>
    /// Returns the largest rotation start frame that does not exceed the given frame. With starts
    /// 0, 4 and 8, frame 6 gives 4. A frame below every start, or a chip without rotations, is
    /// returned unchanged.
    /// </summary>
    public int GetBaseFrame(int frame) {
      int val_t = -1;
      for (int i = 0; i < rotate_.Length; ++i) {
        if (frame < rotate_[i][1]) {
          continue;
        }
        if (val_t == -1 || rotate_[i][1] >= val_t) {
          val_t = rotate_[i][1];
        }
      }
      if (val_t == -1) {
        return frame;
      }
      return val_t;
    }
    /// <summary>
    /// Returns -1 when the frame is outside the table, including the empty table left when no sight
    /// lines exist.
    /// </summary>
    public int GetSightLine(int frame) {
      if (0 <= frame && frame < sightLineTable_.Length) {
        return sightLineTable_[frame];
      }
      return -1;
    }
    /// <summary>
    /// Non-audience chips give 0. Otherwise the result is the index plus one of the first row
    /// listing the frame, so a frame in row 0 and a frame found nowhere both give 1.
    /// </summary>
    public int GetAttentionLevel(int frame) {
      if (!Check(FLAG_AUDIENCE)) {
        return 0;
      }
      for (int i = 0; i < attentions_.Length; ++i) {
        for (int j = 0; j < attentions_[i].Length; ++j) {
          if (attentions_[i][j] == frame) {
            return i + 1;
          }
        }
      }
      return 1;
    }
    public int GetLoopAnimation() {
      if (this.id_ == 239) {
        return 2;
      }
      if (this.id_ == 247) {
        return GEOLOGY_WET;
      }
      return 0;
    }
    /// <summary>
    /// 1048576 equals FLAG_ENVIRONMENT. Each level above 1 adds 3 percent of the base (integer
    /// division) plus 1, so 20 at level 5 gives 20 + 2 + 4 = 26.
    /// </summary>
    public int GetFacilEnvironment(int level = 1) {
      int value = environment_;
      if (Check(1048576L)) {
        value += value * 3 * (level - 1) / 100 + (level - 1);
      }
      return value;
    }
    /// <summary>
    /// Three chip ids map to race maps 0 to 2 and any other id returns null. When maps 1 or 2 have
    /// no record, the map 0 record is used instead.
    /// </summary>
    public game.CarRecord GetWinningRecord() {
      int mapNo = -1;
      if (this.id_ == 241) {
        mapNo = 0;
      }
      if (this.id_ == 286) {
        mapNo = 1;
      }
      if (this.id_ == 287) {
        mapNo = 2;
      }
      if (mapNo == -1) {
        return null;
      }
      global::main.AppData app = global::main.AppData.GetInstance();
      game.CarRecord record_t = app.entryData_[9].GetWinningRecord(mapNo);
      if (record_t == null && mapNo != 0) {
        record_t = app.entryData_[9].GetWinningRecord(0);
      }
      return record_t;
    }
}
}
