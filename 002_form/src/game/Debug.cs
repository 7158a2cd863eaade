/*
 * Static helpers that read master data from the AppData singleton and build tab- and
 * newline-separated tables in one string, which they write with Log.Info. Rows and columns come
 * from sampling: one record per GetValue() bucket, the lowest, middle and highest of a sorted
 * group, or a cut list of levels and ranks. Temporary Car and Parts objects are built from the
 * data to read derived values. PrintCharaInitStatus and PrintCharaStatus level up the Character
 * objects held by AppData in place, and PrintPartsExp overrides part type level limits and
 * restores them at the end.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using bririlin;
using bririlin.unity;
using bririlin.unity.util;
using game;
using game.map;
using main;
using data;

namespace game
{
	public class Debug
	{
		//修理
		public static void PrintRepair()
		{
			AppData appData = AppData.GetInstance();
		}

		//もらえるバナナ合計
		public static void PrintBanana()
		{
			AppData appData = AppData.GetInstance();

			// Denominator of the final line: the sum of every levelCost_ entry over all non-null
			// technologies.
			int total = 0;
			foreach ( TechnologyData tech in appData.technologyData_ )
			{
				if ( tech == null ) continue;

				for ( int i = 0; i < tech.levelCost_.Length; i++ ) total += tech.levelCost_[i];
			}

			string str = string.Empty;
			int all = 0;
			//観客差し入れ図鑑
			{
				int num = 0;
				foreach ( Character chr in appData.characters_ )
				{
					if ( chr == null || !chr.Check( Character.FLAG_AUDIENCE ) ) continue;

					// audienceCompGift_ holds an index into itemData_ and a count; only gifts
					// whose item has id_ 200 add their count.
					ItemData data = appData.itemData_[chr.audienceCompGift_[0]];
					if ( data.id_ == 200 ) num += chr.audienceCompGift_[1];
				}
				all += num;
				str += Language.LT( "\t<0>\n", num );
			}

			//アドバイザーからのプレゼント
			{
				int num = 0;
				foreach ( EntryData data in appData.entryData_ )
				{
					if ( data == null ) continue;

					DataPack pack = data.GetPrizeItem();
					if ( pack == null ) continue;
					if ( pack.type_ != DataPack.TYPE_ITEM_DATA ) continue;

					// Only item-type prize packs reach here, and for those whose item has id_ 200
					// the quantity is read from opt_[0].
					if ( pack.Get<ItemData>().id_ == 200 ) num += pack.opt_[0];
				}
				all += num;
				str += Language.LT( "\t<0>\n", num );
			}

			//企業からのプレゼント
			{
				int num = 0;
				foreach ( SponsorData data in appData.sponsorData_ )
				{
					if ( data == null ) continue;

					for ( int i = 0; i < data.rewards_.Length; i++ )
					{
						// Each reward is a pair of itemData_ index and count, summed when the
						// item's id_ is 200.
						int item = data.rewards_[i][0];
						int num2 = data.rewards_[i][1];

						ItemData items = appData.itemData_[item];
						if ( items.id_ == 200 ) num += num2;
					}
				}
				all += num;
				str += Language.LT( "\t<0>\n", num );
			}

			// Each of the three lines above holds one source's count; this last line pairs the sum
			// of all three sources with the technology cost total.
			str += Language.LT( "合計\t<0>/<1>", all + "\t" + total );
			Log.Info( str );
		}

		//ライバル順位ボーナス一覧
		public static void PrintRankBonus()
		{
			AppData appData = AppData.GetInstance();
			// Sales at rank 200 act as the column filter: every item index with a positive value
			// there becomes a column, and later rank rows read the same indexes.
			int[] rankSales = RankBonusData.GetRankSales( 200 );

			//20個ずつにして配列化する
			List< List< int > > tables = new List< List< int > >();
			tables.Add( new List< int >() );
			for ( int i = 0; i < rankSales.Length; i++ )
			{
				if ( rankSales[i] <= 0 ) continue;
				// A new table starts once the current one has 20 columns, so 45 qualifying items
				// become tables of 20, 20 and 5 columns.
				if ( tables[tables.Count - 1].Count >= 20 ) tables.Add( new List< int >() );

				tables[tables.Count - 1].Add( i );
			}

			//テーブル毎
			string str = string.Empty;
			for ( int t = 0; t < tables.Count; t++ )
			{
				List< int > table = tables[t];

				//列ヘッダを埋める
				for ( int i = 0; i < table.Count; i++ )
				{
					// Header cells are item names from itemData_, prefixed by the 図 label for
					// ZUKAN items; the row starts with an empty cell above the rank column.
					str = str + "\t" + ( appData.itemData_[table[i]].category_ == ItemData.CATEGORYS.ZUKAN ? Language.LT( "図", string.Empty ) : string.Empty ) + appData.itemData_[table[i]].name_;
				}
				str += "\n";

				//列データを埋める
				for ( int rank = 1; rank <= 100; )
				{
					str = str + string.Empty + rank;
					// rankSales is reused to hold the sales for the rank of this row.
					rankSales = RankBonusData.GetRankSales( rank );

					for ( int i = 0; i < table.Count; i++ )
					{
						str = str + "\t" + rankSales[table[i]];
					}
					str += "\n";

					//等差数列だけだと賞金配分見えないので指定順位にカットした
					if ( rank == 1 )
					{
						rank = 5;
					}
					else if ( rank == 5 )
					{
						rank = 10;
					}
					else
					{
						rank += 10;
					}
				}
			}

			Log.Info( str );
		}

		//気持ち良い加速性能一覧
		//最高出力のみ
		public static void PrintSpeck()
		{
			AppData appData = AppData.GetInstance();

			// Slots are indexed by GetValue(), so that value must stay below 11; only the first
			// car of the CAR body style seen for each value is kept.
			CarData[] carModalData = new CarData[11];
			PartsData[] partsTypeData = new PartsData[11];
			foreach ( CarData carData in appData.carData_ )
			{
				if ( carData == null ) continue;
				if ( carData.bodyStyle_ != ( int )BodyStyleData.TYPES.CAR ) continue;
				if ( carModalData[carData.GetValue()] != null ) continue;
				carModalData[carData.GetValue()] = carData;
			}

			foreach ( PartsData partsData in appData.partsData_ )
			{
				if ( partsData == null ) continue;
				if ( partsData.type_ != ( int )PartsTypeData.TYPES.DENBA ) continue;
				if ( partsTypeData[partsData.GetValue()] != null ) continue;
				partsTypeData[partsData.GetValue()] = partsData;
			}

			// Speck indexes shown for each car; -1 marks a derived column holding the integer
			// average of GetSpeck(1), GetSpeck(2) and GetSpeck(3).
			int[] attribute = new int[] { 1, 2, 3, 7, -1 };
			string str = string.Empty;

			// Level -1 writes the car name row, level 0 the speck name row, and levels 1 to 100
			// the values; only value rows get a leading level cell.
			for ( int level = -1; level <= 100; level++ )
			{
				//列ヘッダを埋める
				if ( level > 0 ) str = str + string.Empty + level;
				for ( int carModalType = 0; carModalType < carModalData.Length; carModalType++ )
				{
					CarData carData = carModalData[carModalType];
					if ( carData == null ) continue;

					// A fresh Car is built for every level and car, with speck_ filled from the
					// CarData, before values are read; the two header rows skip SetLevel.
					Car data = new Car( 0, 0, carData.id_ );
					if ( level > 0 ) data.SetLevel( level );
					for ( int i = 0; i < data.speck_.Length; i++ ) data.speck_[i] = carData.GetSpeck( i );

					for ( int i = 0; i < attribute.Length; i++ )
					{
						int num = attribute[i];
						if ( level == -1 )
						{
							// The name fills the first of the car's five columns and the other
							// four stay empty, so headers line up with the value columns.
							if ( i == 0 ) str = str + "\t" + carData.GetValue() + " " + carData.name_;
							else str = str + "\t";
						}
						else if ( level == 0 )
						{
							str = str + "\t" + ( num == -1 ? Language.LT( "平均", string.Empty ) : CarData.SPECKNAMES[num] );
						}
						else if ( num == -1 )
						{
							str += "\t" + ( data.GetSpeck( 1 ) + data.GetSpeck( 2 ) + data.GetSpeck( 3 ) ) / 3;
						}
						else
						{
							str += "\t" + data.GetSpeck2( num );
						}
					}
				}
				str += "\n";
			}
			Log.Info( str );
		}

		//車種ごとの必要経験値を一覧化する
		public static void PrintCarExp()
		{
			AppData appData = AppData.GetInstance();

			//必要経験値が同じ車種をひとまとめにしておいてやる
			List< int[] > tables = new List<int[]>();
			foreach ( CarData car in appData.carData_ )
			{
				if ( car == null ) continue;

				// Cars are grouped by their required exp at level 98: a car is skipped when an
				// already kept car has the same value, so only the first car of each group is
				// listed.
				int exp = car.GetNextExp( 98 );
				bool isAdd = true;
				foreach ( int[] item in tables )
				{
					if ( item[98] != exp ) continue;
					isAdd = false;
				}
				if ( ! isAdd ) continue;

				// Layout: slot 0 holds the car id, slots 1 to 199 hold GetNextExp for that level.
				int[] item2 = new int[200];
				item2[0] = car.id_;
				for ( int i = 1; i < item2.Length; i++ )
				{
					item2[i] = car.GetNextExp( i );
				}
				tables.Add( item2 );
			}

			//昇順ソート
			ArrayUtil.Sort( tables, delegate ( int[] x, int[] y )
			{
				// Orders the columns by the level 1 requirement, ascending.
				return x[1] - y[1];
			});

			string str = string.Empty;
			for ( int i = 0; i < 200; i++ )
			{
				string str2 = string.Empty;
				foreach ( int[] item in tables )
				{
					// Row 0 is the header of car value and name, looked up in carData_ by the
					// stored id_; every later row starts with its level.
					if ( i == 0 ) str2 = str2 + "\t" + appData.carData_[item[0]].GetValue() + ":" + appData.carData_[item[0]].name_;
					else
					{
						if ( str2.Length == 0 ) str2 += i;
						str2 = str2 + "\t" + item[i];
					}
				}
				if ( str.Length > 0 ) str += "\n";
				str += str2;
			}
			Log.Info( str );
		}

		//車種ごとの燃料コストを一覧化する
		public static void PrintCarFuelCost()
		{
			AppData appData = AppData.GetInstance();

			//ボディスタイル毎に3つずつ抜く
			CarData[][] cars = ArrayUtil.MakeArray< CarData[][] >( appData.bodyStyleData_.Length, 3 );
			for ( int i = 0; i < appData.bodyStyleData_.Length; i++ )
			{
				//対象ボディスタイルだけ取り出す
				List< CarData > list = new List< CarData >();
				foreach ( CarData item in appData.carData_ )
				{
					if ( item == null ) continue;
					if ( item.bodyStyle_ != i ) continue;
					list.Add( item );
				}

				//生産コストでソートする
				ArrayUtil.Sort( list, delegate ( CarData x, CarData y )
				{
					return x.GetFuelCost( 1 ) - y.GetFuelCost( 1 );
				});

				// After sorting by GetFuelCost(1) the lowest, middle and highest are taken: with 5
				// cars that is indexes 0, 2 and 4, and with 1 car the same car fills all three.
				cars[i][0] = list[0];
				cars[i][1] = list[list.Count / 2];
				cars[i][2] = list[list.Count - 1];
			}

			//パーツ種類ごとに3個抜く
			PartsData[][] partsData = ArrayUtil.MakeArray< PartsData[][] >( appData.partsTypeData_.Length, 3 );
			for ( int i = 0; i < appData.partsTypeData_.Length; i++ )
			{
				List< PartsData > list = new List< PartsData >();
				foreach ( PartsData item in appData.partsData_ )
				{
					if ( item == null ) continue;
					if ( item.type_ != i ) continue;
					list.Add( item );
				}

				//生産コストでソートする
				ArrayUtil.Sort( list, delegate ( PartsData x, PartsData y )
				{
					return x.GetFuelCost( 1 ) - y.GetFuelCost( 1 );
				});

				// Part types with no parts keep null entries.
				if ( list.Count == 0 ) continue;
				partsData[i][0] = list[0];
				partsData[i][1] = list[list.Count / 2];
				partsData[i][2] = list[list.Count - 1];
			}

			//パーツ状態
			string[] partsLabel = new string[] { Language.LT( "初期", string.Empty ), Language.LT( "低ﾊﾟｰﾂ", string.Empty ), Language.LT( "低ﾊﾟｰﾂ+MAX", string.Empty ), Language.LT( "中ﾊﾟｰﾂ", string.Empty ), Language.LT( "中ﾊﾟｰﾂ+MAX", string.Empty ), Language.LT( "高ﾊﾟｰﾂ", string.Empty ), Language.LT( "高ﾊﾟｰﾂ+MAX", string.Empty ) };
			//ヘッダ列を作る
			string str = string.Empty;
			for ( int i = 0; i < partsLabel.Length; i++ )
			{
				str = str + "\t" + partsLabel[i];
			}
			str += "\n";

			// Maps equip slot number to part type index; the slots filled are capped by both these
			// 8 entries and the car's GetSpeck(4).
			int[] indexs = new int[] { 0, 1, 2, 5, 4, 8, 6, 10 };
			List< int > list2 = new List< int >();
			for ( int n1 = 0; n1 < cars.Length; n1++ )
				for ( int n2 = 0; n2 < cars[n1].Length; n2++ )
					for ( int l = 0; l < 2; l++ )
					{
						if ( l == 0 ) str += cars[n1][n2].name_;
						else str += "Lv 99";

						for ( int n3 = 0; n3 < partsLabel.Length; n3++ )
						{
							// A new Car is built for each cell so equipment from the previous
							// column never carries over; 28 speck entries are copied from the
							// data.
							Car car = new Car( 0, 0, cars[n1][n2].id_ );
							for ( int i = 0; i < 28; i++ ) car.speck_[i] = cars[n1][n2].GetSpeck( i );
							if ( l == 1 ) car.SetLevel( 99 );

							//初期パーツ以外なら強制パーツ変更
							if ( n3 >= 1 )
							{
								for ( int type = 0; type < indexs.Length && type < car.GetSpeck( 4 ); type++ )
								{
									int out_ = indexs[type];
									// Column n3 picks a part tier through (n3 - 1) / 2, 0 lowest,
									// 1 middle, 2 highest of the sampled parts, and even n3 also
									// sets the part level to 99; n3 4 gives tier 1 and (4 - 1) % 2
									// = 1, a middle part at level 99.
									Parts item = new Parts( partsData[out_][( n3 - 1 ) / 2], null );
									if ( ( n3 - 1 ) % 2 == 1 ) item.level_ = 99;
									car.SetEquip( type, item );
								}
							}

							int value = car.GetFuelCost();
							str = str + "\t" + value;
							list2.Add( value );
						}
						str += "\n";
					}
			Log.Info( str );
		}

		//合成コスト一覧
		public static void PrintComposeCost()
		{
			AppData appData = AppData.GetInstance();

			//先にリストを作ってしまう
			CarData[] carModalData = new CarData[11];
			PartsData[] partsTypeData = new PartsData[11];
			ItemData[] itemTypeData = new ItemData[11];
			ItemData[] itemTypeData2 = new ItemData[11];

			foreach ( CarData item in appData.carData_ )
			{
				if ( item == null ) continue;
				if ( carModalData[item.GetValue()] != null ) continue;
				carModalData[item.GetValue()] = item;
			}

			foreach ( PartsData item in appData.partsData_ )
			{
				if ( item == null ) continue;
				if ( partsTypeData[item.GetValue()] != null ) continue;
				partsTypeData[item.GetValue()] = item;
			}

			foreach ( ItemData item in appData.itemData_ )
			{
				if ( item == null ) continue;
				if ( !item.Check( ItemData.FLAG_COMPOSE ) ) continue;

				if ( item.Check( ItemData.FLAGS.COMPOSE_ONLY_ONE ) )
				{
					if ( itemTypeData2[item.GetValue()] != null ) continue;
					itemTypeData2[item.GetValue()] = item;
				}
				else
				{
					if ( itemTypeData[item.GetValue()] != null ) continue;
					itemTypeData[item.GetValue()] = item;
				}
			}

			string str = string.Empty;

			//車
			foreach ( CarData data in carModalData )
			{
				if ( data == null ) continue;
				// i 0 is the header row, then 1 to 10 by one and 20 to 100 by ten, because the
				// step switches once i reaches 10.
				for ( int i = 0; i <= 100; )
				{
					if ( i == 0 ) str += data.GetValue() + " " + data.name_;
					else str += i;

					Car data2 = new Car( 0, 0, data.id_ );
					data2.SetLevel( i );

					//車
					foreach ( CarData data3 in carModalData )
					{
						if ( data3 == null ) continue;
						if ( i == 0 ) { str += Language.LT( "\t<0> 車", data3.GetValue() ); continue; }

						Car target = new Car( 0, 0, data3.id_ );
						// Cost of composing the sampled car at level i with each sampled car as
						// the material, then with each sampled item.
						str = str + "\t" + appData.GetComposeCost( data2, null, new DataPack( target ) );
					}
					//アイテム
					foreach ( ItemData data3 in itemTypeData )
					{
						if ( data3 == null ) continue;
						if ( i == 0 ) { str += Language.LT( "\t<0> ｱｲﾃﾑ", data3.GetValue() ); continue; }

						str = str + "\t" + appData.GetComposeCost( data2, null, new DataPack( data3 ) );
					}

					if ( i < 10 ) i++;
					else i += 10;
					str += "\n";
				}
				// Only the first non-null car model serves as the base; the loop only finds it.
				break;
			}

			//パーツ
			foreach ( PartsData data in partsTypeData )
			{
				if ( data == null ) continue;
				for ( int i = 0; i <= 100; )
				{
					if ( i == 0 ) str += data.GetValue() + " " + data.name_;
					else str += i;

					Parts data2 = new Parts( data, null );
					data2.level_ = i;

					//パーツ
					foreach ( PartsData data3 in partsTypeData )
					{
						if ( data3 == null ) continue;
						if ( i == 0 ) { str += Language.LT( "\t<0> ﾊﾟｰﾂ", data3.GetValue() ); continue; }

						Parts target = new Parts( data3, null );
						// For parts the base goes in GetComposeCost's second argument with null
						// for the car; again only the first non-null part type is used as the
						// base.
						str = str + "\t" + appData.GetComposeCost( null, data2, new DataPack( target ) );
					}
					//アイテム
					foreach ( ItemData data3 in itemTypeData )
					{
						if ( data3 == null ) continue;
						if ( i == 0 ) { str += Language.LT( "\t<0> ｱｲﾃﾑ", data3.GetValue() ); continue; }

						str = str + "\t" + appData.GetComposeCost( null, data2, new DataPack( data3 ) );
					}

					if ( i < 10 ) i++;
					else i += 10;
					str += "\n";
				}
				break;
			}

			Log.Info( str );
		}

		//キャラの初期ステとLv60時のステ一覧
		public static void PrintCharaInitStatus()
		{
			AppData appData = AppData.GetInstance();

			// Index 0 collects player characters and index 1 those with COMP; a character with
			// both flags appears in both lists.
			List< Character >[] tables = new List<Character>[2];
			for ( int i = 0; i < tables.Length; i++ ) tables[i] = new List<Character>();
			foreach ( Character chr in appData.characters_ )
			{
				if ( chr == null || !chr.Check( Character.FLAG_EMPLOY ) ) continue;

				if ( chr.Check( Character.FLAGS.PLAYER ) ) tables[0].Add( chr );
				if ( chr.Check( Character.FLAGS.COMP ) ) tables[1].Add( chr );
			}

			string str = string.Empty;
			for ( int p = 0; p < tables.Length; p++ )
			{
				//ヘッダーを作る
				for ( int i = 0; i < Character.STATUS_END; i++ )
				{
					str = str + "\t" + Character.STATUSNAME[i];
				}
				for ( int i = 0; i < Character.STATUS_END; i++ )
				{
					str = str + "\t" + Character.STATUSNAME[i];
				}
				str += "\n";

				for ( int i = 0; i < tables[p].Count; i++ )
				{
					str += tables[p][i].name_;
					for ( int j = 0; j < Character.STATUS_END; j++ )
					{
						str = str + "\t" + tables[p][i].status_[j];
					}
					while ( tables[p][i].level_ < 60 ) tables[p][i].LevelUp();
					// LevelUp above acts on the Character held in AppData, which stays at level 60
					// after this method returns.
					for ( int j = 0; j < Character.STATUS_END; j++ )
					{
						str = str + "\t" + tables[p][i].status_[j];
					}
					str += "\n";
				}
			}
			Log.Info( str );
		}

		//ポテンシャルごとのステ一覧
		public static void PrintCharaStatus()
		{
			AppData appData = AppData.GetInstance();

			// Buckets by potential_ / 2, so potentials 4 and 5 share bucket 2 and potential_ / 2
			// must stay below RANK_MAX; each bucket keeps the first level 1 player and first level
			// 1 COMP character found.
			Character[][] tables = new Character[AppData.RANK_MAX][];
			for ( int i = 0; i < tables.Length; i++ ) tables[i] = new Character[2];
			foreach ( Character chr in appData.characters_ )
			{
				if ( chr == null || !chr.Check( Character.FLAG_EMPLOY ) || chr.level_ > 1 ) continue;

				int pot = chr.potential_ / 2;
				if ( chr.Check( Character.FLAGS.PLAYER ) && tables[pot][0] == null ) tables[pot][0] = chr;
				if ( chr.Check( Character.FLAGS.COMP ) && tables[pot][1] == null ) tables[pot][1] = chr;
			}


			string str = string.Empty;
			// Levels are reached cumulatively on the same characters, so the list has to stay
			// ascending.
			int[] lvs = new int[] { 1, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100 };
			for ( int i = 0; i < tables.Length; i++ )
			{
				if ( tables[i] == null ) continue;
				for ( int p = 0; p < 2; p++ )
				{
					str += "\t";
					for ( int j = 0; j < tables[i].Length; j++ )
					{
						Character chr = tables[i][j];
						if ( chr == null ) continue;
						// Each character spans STATUS_END + 1 columns, the extra one for
						// GetEnergyMax.
						for ( int k = 0; k < Character.STATUS_END + 1; k++ )
						{
							if ( p == 0 )
							{
								// RANKNAMES is indexed by the raw potential_, not by the bucket.
								if ( k == 0 ) str = str + AppData.RANKNAMES[chr.potential_] + " " + chr.name_;
							}
							else
							{
								if ( k < Character.STATUS_END ) str = str + Character.STATUSNAME[k];
								else str = str + Language.LT( "気力", string.Empty );
							}
							str += "\t";
						}
					}
					str += "\n";
				}

				for ( int j = 0; j < lvs.Length; j++ )
				{
					int level = lvs[j];
					if ( j == 0 )
					{
						str += "\t";
						for ( int k = 0; k < tables[i].Length; k++ )
						{
							Character chr = tables[i][k];
							if ( chr == null ) continue;
							for ( int l = 0; l < Character.STATUS_END + 1; l++ )
							{
								// Before the level 1 row, a row shows each status's
								// lvupStatusRange_ pair as [0] - [1], with the energy column left
								// empty.
								if ( l < Character.STATUS_END ) str = str + chr.lvupStatusRange_[l][0] + " - " + chr.lvupStatusRange_[l][1];
								else str = str + string.Empty;
								str += "\t";
							}
						}
						str += "\n";
					}

					str += level + "\t";
					for ( int k = 0; k < tables[i].Length; k++ )
					{
						Character chr = tables[i][k];
						if ( chr == null ) continue;
						while ( chr.level_ < level ) chr.LevelUp();
						// Characters are levelled in place in AppData up to the current sample
						// level before their values are read.
						for ( int l = 0; l < Character.STATUS_END + 1; l++ )
						{
							if ( l < Character.STATUS_END ) str += chr.GetStatus( l );
							else str += chr.GetEnergyMax();
							str += "\t";
						}
					}
					str += "\n";
				}
			}
			Log.Info( str );
		}

		//パーツの必要経験値
		public static void PrintPartsExp()
		{
			AppData appData = AppData.GetInstance();

			// Saves every part type's levelLimit_ and sets it to 999 while the table is built; the
			// loop at the end writes the saved values back, so all GetNextExp calls must stay
			// between the two loops.
			int[] levelLimit = new int[appData.partsTypeData_.Length];
			for ( int i = 0; i < levelLimit.Length; i++ )
			{
				if ( appData.partsTypeData_[i] == null ) continue;
				levelLimit[i] = appData.partsTypeData_[i].levelLimit_;
				appData.partsTypeData_[i].levelLimit_ = 999;
			}

			//必要経験値が同じパーツをひとまとめにしておいてやる
			List< int[] > tables = new List<int[]>();
			foreach ( PartsData car in appData.partsData_ )
			{
				if ( car == null ) continue;

				// Parts are grouped the same way as cars, keyed on the exp needed at level 98.
				int exp = car.GetNextExp( 98 );
				bool isAdd = true;
				foreach ( int[] item in tables )
				{
					if ( item[98] != exp ) continue;
					isAdd = false;
				}
				if ( ! isAdd ) continue;

				int[] item2 = new int[200];
				item2[0] = car.id_;
				for ( int i = 1; i < item2.Length; i++ )
				{
					item2[i] = car.GetNextExp( i );
				}
				tables.Add( item2 );
			}

			//昇順ソート
			ArrayUtil.Sort( tables, delegate ( int[] x, int[] y )
			{
				return x[1] - y[1];
			});

			string str = string.Empty;
			for ( int i = 0; i < 200; i++ )
			{
				string str2 = string.Empty;
				foreach ( int[] item in tables )
				{
					// partsData_ is indexed by the stored id_ to fetch value and name.
					if ( i == 0 ) str2 = str2 + "\t" + appData.partsData_[item[0]].GetValue() + ":" + appData.partsData_[item[0]].name_;
					else
					{
						if ( str2.Length == 0 ) str2 += i;
						str2 = str2 + "\t" + item[i];
					}
				}
				if ( str.Length > 0 ) str += "\n";
				str += str2;
			}
			Log.Info( str );

			// Restores the saved limits; null types are skipped in both loops, so indexes stay
			// aligned.
			for ( int i = 0; i < levelLimit.Length; i++ )
			{
				if ( appData.partsTypeData_[i] == null ) continue;
				appData.partsTypeData_[i].levelLimit_ = levelLimit[i];
			}
		}

		//キャラの必要経験値を表形式で横に並べて表示する
		public static void PrintCharaExp()
		{
			AppData appData = AppData.GetInstance();
			string str = string.Empty;
			for ( int i = 0; i < AppData.nextExpTable_.Length; i++ )
			{
				// Entry i of nextExpTable_ is listed as level i + 1.
				str += ( i + 1 ) + "\t" + AppData.nextExpTable_[i] + "\n";
			}
			Log.Info( str );
		}

		//キャラの初期ステを表形式で横に並べて表示する
		public static void PrintCharaStatus2()
		{
			AppData appData = AppData.GetInstance();
			string str = string.Empty;

			foreach ( Character item in appData.characters_ )
			{
				if ( item == null ) continue;

				// COMP characters are listed first, then after a blank line player characters;
				// each row has recruitEnv_ in brackets, the name, and all statusInit_ values.
				if ( item.Check( Character.FLAGS.COMP ) && item.Check( Character.FLAG_EMPLOY ) )
				{
					str += "[" + item.recruitEnv_ + "] " + item.name_;
					for ( int i = 0; i < item.statusInit_.Length; i++ ) str = str + "\t" + item.statusInit_[i];
					str += "\n";
				}
			}
			str += "\n";

			foreach ( Character item in appData.characters_ )
			{
				if ( item == null ) continue;

				if ( item.Check( Character.FLAGS.PLAYER ) && item.Check( Character.FLAG_EMPLOY ) )
				{
					str += "[" + item.recruitEnv_ + "] " + item.name_;
					for ( int i = 0; i < item.statusInit_.Length; i++ ) str = str + "\t" + item.statusInit_[i];
					str += "\n";
				}
			}
			Log.Info( str );
		}

		//施設効果の一覧
		public static void PrintBuildSpeck()
		{
			AppData appData = AppData.GetInstance();

			List< ChipModel > models = new List<ChipModel>();
			foreach ( ChipModel chip in appData.chipModels_ )
			{
				if ( chip == null ) continue;
				// Only chips whose GetValue() is positive become columns.
				if ( chip.GetValue() > 0 ) models.Add( chip );
			}

			string str = string.Empty;
			// The row count follows the first chip's levelMax_; chips with a lower max get empty
			// cells past it, and levels above it are not shown for any chip.
			int max = models[0].levelMax_;
			for ( int lv = 0; lv <= max; lv++ )
			{
				if ( lv == 0 ) str += Language.LT( "施設効果", string.Empty );
				else str = str + string.Empty + lv;
				foreach ( ChipModel chip in models )
				{
					if ( lv == 0 ) str = str + "\t" + chip.name_;
					else if ( lv <= chip.levelMax_ ) str = str + "\t" + chip.GetValue( lv );
					else str += "\t";
				}
				str += "\n";
			}

			Log.Info( str );
		}

		//ギアと性能の関係計算を綿密に行って文章に出す
		public static void PrintGear()
		{
			string str = Language.LT( "速度性能\t加速性能\t最高速\t時間\t距離\tｶｰﾌﾞ\tDﾌｫｰｽ\n", string.Empty );
			List< int > spd = new List<int>();
			// Builds 50, 100, 150, 200, then 300 to 900 by 100, since from 250 on the extra 50
			// skips every odd multiple of 50, giving 11 speeds.
			for ( int speed = 50; speed <= 900; speed += 50 )
			{
				if ( speed > 200 ) speed += 50;
				spd.Add( speed );
			}
			for ( int sai = 0; sai < spd.Count; sai++ )
			{
				int sp1 = spd[sai];
				// Every pair is tabulated, sp1 feeding GetMaxRapid and the steering values and sp2
				// feeding GetAccel, giving 121 rows.
				for ( int saj = 0; saj < spd.Count; saj++ )
				{
					int sp2 = spd[saj];
					float gery = Human.GetMaxRapid( sp1 );
					float gera = Human.GetAccel( sp2, 100 );
					float[] kara = new float[2];
					for ( int i = 0; i < kara.Length; i++ )
					{
						int cond = 0;
						if ( i == 1 ) cond = 100;
						kara[i] = Human.GetSteering( sp1, cond, 100 );
					}

					// sp1 is written only on the first row of its block.
					if ( saj == 0 ) str += sp1;
					str += "\t" + sp2 + "\t" + gery;
					int count = 0;
					float time = 0;
					float distance = 0;
					float gear_Y = gery;
					int gear = 1;
					// Each pass is one step: the step's gain is added to distance until it reaches
					// the GetMaxRapid value; count counts steps and time sums distance after each
					// step.
					while ( distance < gear_Y )
					{
						float delta2 = gera;
						float revise = Human.GetGearRevise( gear );
						float ratio = revise * delta2;
						// Damps ratio past each 0.05 threshold by halving the excess: 0.2 becomes
						// 0.125 at k 1, 0.1125 at k 2, and stops at k 3 since 0.1125 is not above
						// 0.15.
						for ( int k = 1; ; k++ )
						{
							float max = k * 0.05f;
							if ( ratio > max ) ratio = max + ( ratio - max ) * 0.5f;
							else break;
						}
						float cate = revise;
						// With delta2 positive, cate2 below equals the damped ratio; with delta2
						// zero cate keeps revise and cate2 is 0.
						if ( delta2 > 0 ) cate = ratio / delta2;

						float cate2 = cate * delta2;
						// Spends the gain gear by gear: distance is capped at
						// GetGearChangeRapid(gear), NaN meaning no cap, and the leftover is
						// rescaled by the next gear's revise over the current one before gear
						// advances; gear carries over between steps.
						while ( cate2 > 0 )
						{
							float max = Human.GetGearChangeRapid( gear );
							float max2 = cate2;
							if ( ! float.IsNaN( max ) ) max2 = AppData.ClampMax( max2, max - distance );
							if ( max2 > 0 )
							{
								distance += max2;
								cate2 -= max2;
							}
							if ( cate2 > 0 )
							{
								cate2 = cate2 / Human.GetGearRevise( gear ) * Human.GetGearRevise( gear + 1 );
								gear++;
							}
						}

						time += distance;
						count++;
					}
					// Step count divided by 20, the summed distance, then CalcSpeed(200, ...) with
					// the steering values for cond 0 and 100.
					str += "\t" + ( ( float )count / 20 ) + "\t" + time;
					str += "\t" + Human.CalcSpeed( 200, kara[0] ) + "\t" + Human.CalcSpeed( 200, kara[1] );
					str += "\n";
				}
			}
			Log.Info( str );
		}
	}
}
