using System.Collections.Generic;
using bririlin.unity.ui;
using java.util;

namespace main
{
	public partial class AppData : SaveRecorder
	{
		public data.ChipModel[] chipModels_;
		/// <summary>
		/// The chip models that change the environment (of the grounds or of the team).
		/// </summary>
		public data.ChipModel[] envChipModels_;
		/// <summary>
		/// Every Human of the grounds and of the race.
		/// </summary>
		public Vector allHumans_ = new Vector();
		public List<game.Human> keepChindons_ = new List<game.Human>();
		public List<game.ReserveTask> reserveTask_ = new List<game.ReserveTask>();
		public game.History history_ = new game.History();
		/// <summary>
		/// The match race logs: [0] the challenges received, [1] the matches the player started.
		/// </summary>
		public List<game.multiplay.BattleLog>[] matchLog_ = new List<game.multiplay.BattleLog>[] { new List<game.multiplay.BattleLog>(), new List<game.multiplay.BattleLog>() };

		/// <summary>
		/// Chip resources by the set of a chip model's seb (the thousands) and, for set 1, its
		/// index 0..2 (data.ChipModel.GetResource); sets 3 and 4 are the title's fchip and
		/// season records.
		/// </summary>
		public ResourceManager[][] resChip_ = new ResourceManager[][] { new ResourceManager[1], new ResourceManager[3], new ResourceManager[1], new ResourceManager[1], new ResourceManager[1] };
		/// <summary>
		/// Colored body images by body (0..99), color and gender.
		/// </summary>
		public Image[][][] imgBody_ = new Image[100][][];
		/// <summary>
		/// Lamp images by the lamp id of a car body.
		/// </summary>
		public Image[] imgCarLamp_ = new Image[100];
		public Image[] imgBreakeLamp_ = new Image[100];

		/// <summary>
		/// The drawing lists (ZLIST_*): rows of 12 ints, their counts, and the counts of rows
		/// with vertex colors.
		/// </summary>
		public int[][][] gameObjects_ = new int[][][] { new int[0][], new int[0][] };
		public int[] gameObjectSize_ = new int[ZLIST_END];
		public int[] gameObjectColorSize_ = new int[ZLIST_END];
		public List<int[]>[] gameObjectColors_ = new List<int[]>[] { new List<int[]>(), new List<int[]>() };
		public List<int[]> objects_ = new List<int[]>();
		public List<int[]> objectPool_ = new List<int[]>();
		public Vector effect_ = new Vector();
		public Vector popupMessages_ = new Vector();
		public bool popupMessageEnable_ = true;

		/// <summary>
		/// Arguments an event script hands on; -1 when none.
		/// </summary>
		public int scriptArgCharacter_ = -1;
		public int scriptArgVisitMoney_ = -1;
		public int scriptArgVisitSatisfaction_ = -1;

		/// <summary>
		/// The season, -1 until GetSeason works it out.
		/// </summary>
		private int season_ = -1;

		private int[] crossPointTmp_ = new int[2];
		private int[][] crossPoint2Tmp_ = new int[][] { new int[2], new int[2] };
		private int[] compositeRect_ = new int[4];
		private short[] compositeRectShort_ = new short[4];
		private int[] getEvenlyDivisionArea_tmp_ = new int[3];
		private float[] drawSeb_tmp = new float[4];
		private int[] drawSelect_tmp = new int[4];
		private int[] drawCommand_tmp = new int[4];
		private int[] getContainRect_tmp = new int[4];
		private int[] getBRectSeb_tmp = new int[4];
		private int[] rotatePoint_tmp = new int[2];
		private int[] transormTopView_tmp = new int[2];
		private int[] transormIsometricView_tmp = new int[2];
		private int[] getIsometricView_tmp = new int[2];
		private int[] getCellCenter_tmp = new int[2];
		private int[] getNearNeighborNode_list = new int[2];
		/// <summary>
		/// The characters of DrawMoney: ten digits of an int and three commas.
		/// </summary>
		private int[] drawMoney_tmp1 = new int[16];
		private int[] drawMoney_tmp2 = new int[16];
		/// <summary>
		/// DrawNitroBoost's buffers, made once for each frame of the boost sprite.
		/// </summary>
		private float[][][] DrawNitroBoost_points = new float[100][][];
		private float[][][] DrawNitroBoost_coords = new float[100][][];
		private float[][] DrawNitroBoost_vertices = new float[100][];
		private float[][] DrawNitroBoost_texCoords = new float[100][];
		private int[][] DrawNitroBoost_indicies = new int[100][];

		/// <summary>
		/// An element packs what a prize, a script or a shop row hands over into one int, in
		/// decimal digits: type * 1000000 + grade * 100000 + color * 10000 + id, for a
		/// DataPack type (DataPack.TYPE_*), a grade and a color below 10 and an id below 10000.
		/// A negative element is nothing (DataPack.TYPE_NONE).
		/// </summary>
		public int PackElements(game.DataPack pack)
		{
			if (pack == null || pack.type_ == game.DataPack.TYPE_NONE)
			{
				return -1;
			}
			int id = 0, grade = 0, color = 0;
			switch (pack.type_)
			{
			case game.DataPack.TYPE_PARTS:
				game.Parts parts = pack.Get<game.Parts>();
				id = parts.GetData().id_;
				grade = parts.grade_;
				break;
			case game.DataPack.TYPE_CAR:
				game.Car car = pack.Get<game.Car>();
				id = car.GetData().id_;
				grade = car.grade_;
				color = car.color_;
				break;
			case game.DataPack.TYPE_INTEGER:
				id = pack.Get<int>();
				break;
			default:
				data.BaseData bd = pack.data_ as data.BaseData;
				id = bd != null ? bd.id_ : 0;
				break;
			}
			return pack.type_ * 1000000 + grade * 100000 + color * 10000 + id;
		}

		/// <summary>
		/// { type, grade, color, id } of an element (PackElements).
		/// </summary>
		public int[] UnpackElementsInfo(int element)
		{
			if (element < 0)
			{
				return new int[] { game.DataPack.TYPE_NONE, 0, 0, -1 };
			}
			return new int[] { element / 1000000, element / 100000 % 10, element / 10000 % 10, element % 10000 };
		}

		public game.DataPack UnpackElements(int element)
		{
			int[] info = UnpackElementsInfo(element);
			int id = info[3];
			switch (info[0])
			{
			case game.DataPack.TYPE_PARTS_DATA:
				return new game.DataPack(partsData_[id]);
			case game.DataPack.TYPE_PARTS:
				game.Parts parts = new game.Parts(partsData_[id]);
				parts.grade_ = info[1];
				return new game.DataPack(parts);
			case game.DataPack.TYPE_CAR_DATA:
				return new game.DataPack(carData_[id]);
			case game.DataPack.TYPE_CAR:
				game.Car car = new game.Car(0, -1, id);
				car.grade_ = info[1];
				car.color_ = info[2];
				return new game.DataPack(car);
			case game.DataPack.TYPE_ITEM_DATA:
				return new game.DataPack(itemData_[id]);
			case game.DataPack.TYPE_CHARA:
				return new game.DataPack(characters_[id]);
			case game.DataPack.TYPE_INTEGER:
				return new game.DataPack(id);
			case game.DataPack.TYPE_DRIVE:
				return new game.DataPack(driveData_[id]);
			case game.DataPack.TYPE_TECHNOLOGY:
				return new game.DataPack(technologyData_[id]);
			case game.DataPack.TYPE_TRAINING:
				return new game.DataPack(trainingData_[id]);
			case game.DataPack.TYPE_SKILL:
				return new game.DataPack(skillData_[id]);
			case game.DataPack.TYPE_BODYSTYLE:
				return new game.DataPack(bodyStyleData_[id]);
			case game.DataPack.TYPE_PARTSTYPE:
				return new game.DataPack(partsTypeData_[id]);
			case game.DataPack.TYPE_SPONSOR:
				return new game.DataPack(sponsorData_[id]);
			case game.DataPack.TYPE_LIMITED_LOT:
				return new game.DataPack(limitedLotData_[id]);
			}
			return new game.DataPack();
		}

		public static int ClampMin(int value, int min)
		{
			return value < min ? min : value;
		}

		public static long ClampMin(long value, long min)
		{
			return value < min ? min : value;
		}

		public static float ClampMin(float value, float min)
		{
			return value < min ? min : value;
		}

		public static int ClampMax(int value, int max)
		{
			return value > max ? max : value;
		}

		public static long ClampMax(long value, long max)
		{
			return value > max ? max : value;
		}

		public static float ClampMax(float value, float max)
		{
			return value > max ? max : value;
		}

		public static int Clamp(int value, int min, int max)
		{
			return ClampMax(ClampMin(value, min), max);
		}

		public static long Clamp(long value, long min, long max)
		{
			return ClampMax(ClampMin(value, min), max);
		}

		public static float Clamp(float value, float min, float max)
		{
			return ClampMax(ClampMin(value, min), max);
		}
	}
}
