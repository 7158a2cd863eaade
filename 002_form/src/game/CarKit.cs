/*
 * Holds a stored or gifted car as plain values: model, name, color, grade, level, experience,
 * durability percentage, and the lock and lots flags. A kit can be built from catalog data, from a
 * live Car or from another kit, and it is written to and read from a stream in a fixed field
 * order. A display Car is made lazily from the kit's fields and then answers price and weight
 * queries. The evolution helpers compare this kit with garage cars and stored kits by model
 * reference and grade.
 */
using System;
using System.Text.RegularExpressions;
using main;
using bririlin;
using bririlin.unity.util;
using java.io;
using java.lang;
using JString = java.lang.JString;
using data;

namespace game
{
	/**
	* 保存/プレゼント用の車の情報（種類/色/グレード/進化）
	*/
	public class CarKit
	{
    /// <summary>
    /// Shared AppData, fetched by whichever constructor runs first and later used by the evolution
    /// checks.
    /// </summary>
    static AppData apdat_;

		public CarData car_;
		public string name_, realName_;
		public int color_, grade_, evolution_, exp_;
		public int level_ = 1;
		/// <summary>
		/// Durability kept as a percentage of the car's durability spec rather than an absolute
		/// value, so it can be turned back into durability for any rebuilt car; 100 means full.
		/// </summary>
		public int duraRatio_;
		public bool isLots_;
		public bool lock_;
		private Car displayCar_;//GetCar()使用時に作成
	
		string explain_;
	
		public const int STOCK_MAX = 500;

		public CarKit()
		{
      if (apdat_ == null) apdat_ = AppData.GetInstance();
		}

		public CarKit(CarData car)
		{
      if (apdat_ == null) apdat_ = AppData.GetInstance();
			car_ = car;
			name_ = car.name_;
			// A kit made from catalog data takes the color of the first team entry and starts at
			// grade 0, full durability and the default level of 1.
			color_ = apdat_.teamData_[0].color_;
			grade_ = 0;
			duraRatio_ = 100;
		}

		public CarKit(Car car)
		{
      if (apdat_ == null) apdat_ = AppData.GetInstance();
			car_ = car.GetData();
			name_ = Car.GetSimpleName(car.name_);
			color_ = car.color_;
			grade_ = car.grade_;
			level_ = car.level_;
			exp_ = car.exp_;
			duraRatio_ = 100;
			// The guard keeps a zero spec from dividing. For example, durability 45 with a spec of
			// 90 stores 50.
			if (car.GetSpeck(0, true, true) > 0) duraRatio_ = car.durability_ * 100 / car.GetSpeck(0, true, true);
			isLots_ = car.isLots_;
			lock_ = car.lock_;
			// Models of rank 10 or higher are always flagged as lots, whatever the car's own flag
			// says; Deserialize applies the same rule.
			if (car_.GetRank() >= 10) isLots_ = true;
		}
	
		public CarKit(CarKit kit)
		{
      if (apdat_ == null) apdat_ = AppData.GetInstance();
			car_ = kit.car_;
			name_ = kit.name_;
			color_ = kit.color_;
			grade_ = kit.grade_;
			level_ = kit.level_;
			exp_ = kit.exp_;
			duraRatio_ = kit.duraRatio_;
			isLots_ = kit.isLots_;
			lock_ = kit.lock_;
		}

		/// <summary>
		/// The field order here must match Deserialize exactly. The model is stored only as its id.
		/// </summary>
		public void Serialize(OutputStream stream) {
			StreamUtil.WriteInt( stream, car_.id_ );
			StreamUtil.WriteString( stream, name_ );
			StreamUtil.WriteInt( stream, level_ );
			StreamUtil.WriteInt( stream, exp_ );
			StreamUtil.WriteInt( stream, color_ );
			StreamUtil.WriteInt( stream, grade_ );
			StreamUtil.WriteInt( stream, evolution_ );
			StreamUtil.WriteInt( stream, duraRatio_ );
			StreamUtil.WriteBoolean( stream, isLots_ );
			StreamUtil.WriteString( stream, realName_ );
			StreamUtil.WriteBoolean( stream, lock_ );
		}

		public void Deserialize(InputStream stream) {
			var apdat = AppData.GetInstance();
			int baseId;
			baseId = StreamUtil.ReadInt( stream );
			name_ = StreamUtil.ReadString( stream );
			level_ = StreamUtil.ReadInt( stream );
			exp_ = StreamUtil.ReadInt( stream );
			color_ = StreamUtil.ReadInt( stream );
			grade_ = StreamUtil.ReadInt( stream );
			evolution_ = StreamUtil.ReadInt( stream );
			duraRatio_ = StreamUtil.ReadInt( stream );
			isLots_ = StreamUtil.ReadBoolean( stream );
			// The real name and the lock flag are read only when slot 13 of the save's integer
			// table is at least 7 and at least 10 respectively; otherwise those fields keep their
			// current values.
			if (apdat.save_.ints[13] >= 7)
				realName_ = StreamUtil.ReadString( stream );
			if (apdat.save_.ints[13] >= 10)
				lock_ = StreamUtil.ReadBoolean( stream );
			
			// The model object is looked up from its id only after every field has been read, and
			// the rank rule is then applied to it.
			car_ = apdat.carData_[baseId];
			if (car_.GetRank() >= 10) isLots_ = true;
		}

		public CarData GetData()
		{
			return car_;
		}

		public Car GetCar()
		{
			// The car is built once and cached, so changes made to the kit's fields afterwards do
			// not reach the returned car.
			if (displayCar_ == null) {
				displayCar_ = new Car(0, 0, car_.id_, -1);
				displayCar_.level_ = level_;
				displayCar_.exp_ = exp_;
				displayCar_.color_ = color_;
				displayCar_.grade_ = grade_;
				// Turns the stored percentage back into absolute durability. For example, 50 with
				// a spec of 90 gives 45.
				displayCar_.durability_ = duraRatio_ * displayCar_.GetSpeck(0, true, true) / 100;
				displayCar_.isLots_ = isLots_;
				displayCar_.ResetSpeck(true);
			}
			return displayCar_;
		}

	
		public string GetName(bool kit = true)
		{
			string str = Car.GetSimpleName(name_);
			if (kit) return Language.LT("", str);
			return str;
		}

		public int GetSalePrice()
		{
			Car car = GetCar();
			return car.GetSalePrice();
		}

		public int GetWeight()
		{
			Car car = GetCar();
			return car.GetWeight();
		}

		public string GetExplain()
		{
			// Worked out on the first call and cached. It keeps at most the first two segments of
			// the model's explanation split on <br>, joins them with a space and strips po tags,
			// so 'Fast<br>light<br>rare' becomes 'Fast light'.
			if (explain_ == null) {
				string[] sp;
				sp = StringUtil.Split(car_.explain_, "<br>");

				explain_ = sp[0];
				if (1 < sp.Length) {
					explain_ = explain_ + " " + sp[1];
				}
				explain_ = Regex.Replace(explain_, "(<po=[a-z]+>|</po>)", string.Empty);
			}
			return explain_;
		}

		public long GetCost()
		{
			return GetPrice();
		}

		public long GetPrice()
		{
			Car car = GetCar();
			return car.GetPrice();
		}

		public int GetMedal()
		{
			return 0;
		}

		public int GetPoint()
		{
			return 0;
		}

		public long GetPurchasePrice()
		{
			// Takes a fifth of the price with integer division and passes it to ClampMin with 500;
			// a price of 10000 gives 2000.
			return main.AppData.ClampMin(GetPrice() / 5, 500);
		}

		public bool CheckEvolutionCar(Car car)
		{
			// Only unlocked cars with state 0 qualify. The model must be the same object and the
			// grade must be equal.
			if (car.state_ != 0) return false;
			if (car.lock_) return false;
			return GetData() == car.GetData() && grade_ == car.grade_;
		}

		public bool CheckEvolutionCar(CarKit car)
		{
			// A kit never matches itself. A candidate that AppData.CheckWorkEvolution reports is
			// also rejected.
			if (car != this
        && GetData() == car.GetData() && grade_ == car.grade_ && !car.lock_) {
				if (apdat_.CheckWorkEvolution(car)) {
					return false;
				}
				return true;
			}
			return false;
		}

		public System.Collections.Generic.List<DataPack> GetEvolutionCars()
		{
			Store store = Store.GetInstance();

			var list = new System.Collections.Generic.List<DataPack>();
			// Garage cars come first and are wrapped in new packs. Matching store kits follow and
			// are added as the store's own pack objects.
			foreach (Car car in apdat_.garage_) {
				if (CheckEvolutionCar(car)) {
					list.Add(new DataPack(car));
				}
			}
			foreach (DataPack pack in store.kits_) {
				if (pack.type_ == DataPack.TYPE_CARKIT && CheckEvolutionCar(pack.Get<CarKit>())) {
					list.Add(pack);
				}
			}
			
			return list;
		}

		public BodyStyleData GetBodyStyle() {

			return GetData().GetBodyStyle();
		}
		public int GetGradeLimit() {

			return GetBodyStyle().gradeLimit_;
		}

		public int GetValue() {

			return GetData().GetValue(grade_);
		}

		public int GetRank() {

			return GetData().GetRank();
		}
		
		public int GetEvolutionCost() {
			return GetData().GetEvolutionCost(grade_);
		}
		
		public long GetEvolutionTime() {
			return GetData().GetEvolutionTime(grade_);
		}

		public int GetBox() {
			var data = GetData();
			var box = 0;
			// A rarity above zero gives 1 plus the rarity, so rare 2 gives box 3. Otherwise a lots
			// kit gives 1 and every other kit gives 0.
			if (data.rare_ > 0) box = 1 + data.rare_;
			else if (isLots_) box = 1;
			return box;
		}
		
		public int GetLevelMax() {
			return 99;
		}
		
		public int GetRare()
		{
			return GetData().rare_;
		}
	}
}
