/*
 * Builds the data behind a lottery screen and draws its prizes. The constructor loads one LotData
 * per display category, picks sample cars and a sample part to show on the signboards, and picks
 * one limited-lottery banner to feature by weighted random. DrawCategory draws one category
 * signboard centred on a point, using scroll_ to animate it. MakeLotteryItem draws a prize in
 * three steps: a prize type from lot.ratios_, a value tier from ValueRatio, then one candidate
 * weighted by rarity. Limited banners can take over the car or item pool before the normal
 * candidates are gathered.
 */
using System; // Enum
using System.Collections.Generic; // List 
using bririlin;
using bririlin.unity.ui;
using java.util; // Vector

using main;

using data;

//-----------------------------------------------
namespace game.ui
{
	public class LotteryManager {
		public AppData		apdat_;

		public Vector		boxes_				= new Vector();
		public Vector		effects_			= new Vector();

		public Vector		boxBuffer_			= new Vector();
		
		/// <summary>
		/// Fifteen LotObjects whose third constructor argument steps by 13, giving 0, 13, …, 182.
		/// </summary>
		public List<LotObject> lotRopes_;

		/// <summary>
		/// Slot order follows the ids array in the constructor: slot 0 holds category 2, slot 1
		/// category 0, slot 2 category 1. A slot stays null when no LotData matches.
		/// </summary>
		public LotData[]	categories_;
		public LotData[]	lotteries_;
		
		public int			shake_;
		public int			scissorFrame_;
		public int			category_;
		/// <summary>
		/// Drives the rotation of the category 1 emblem, the scrolling caption and the footer shine
		/// in DrawCategory. It is only reset here.
		/// </summary>
		public int			scroll_;
		public int[]		scissors_;
		
		PartsData	sampleParts_;
		CarKit		sampleCar_;
		CarKit		samplePremiumCar_;

		public List<DataPack> limitedLotteries_;
		/// <summary>
		/// The banner picked in the constructor, or null when the weighted draw yields -1.
		/// </summary>
		public DataPack limitedLottery_;

		//------------------------------
		// static

		public const int	MODE_FADE_IN		= 0;
		public const int	MODE_SELECT_CATEGORY= 1;
		public const int	MODE_SELECT_COUNT	= 2;
		public const int	MODE_START			= 3;
		public const int	MODE_RUN			= 4;
		public const int	MODE_DECIDE			= 5;
		public const int	MODE_FINISH			= 6;
		public const int	MODE_CLOSE			= 7;
		public const int	MODE_FADE_OUT		= 99;

		/// <summary>
		/// DrawCategory uses this as the vertical offset of the ball centre from the signboard's
		/// top, not as a width.
		/// </summary>
		public const int	CATE_WIDTH			= 75;
		public const int	CATE_HEIGHT			= 98;
		
		public const int	COUNT_WIDTH			= 79;
		public const int	COUNT_HEIGHT		= 71;

		//------------------------------
		
		public struct LotPrize {
			public DataPack Data;
			public int Value, Rare;
			
			public LotPrize(DataPack data, int value, int rare) {
				this.Data = data;
				this.Value = value;
				this.Rare = rare;
			}
		}

		public LotteryManager() {
			this.apdat_ = AppData.GetInstance();
			
			// 初期設定
			lotRopes_ = new List<LotObject>();
			for(int i = 0 ; i < 15 ; i ++)
				lotRopes_.Add(new LotObject(0, 0, i * 13, 0, 0));

			// For each id, the first LotData with that category and num_ == 1 wins.
			int[] ids = { 2 , 0 , 1 };
			this.categories_ = new LotData[ids.Length];
			for(int i = 0 ; i < this.categories_.Length ; i ++) {
				int id = ids[i];
				foreach(LotData lot in this.apdat_.lotData_)
					if(lot != null && lot.category_ == id && lot.num_ == 1) {
						this.categories_[i] = lot;
						break;
					}
			}
			
			// The first common (rare_ 0) part with type_ 1 is drawn on the category 2 signboard.
			// It stays null if none exists.
			foreach(PartsData parts in apdat_.partsData_)
				if(parts != null && parts.rare_ == 0 && parts.type_ == 1) {
					this.sampleParts_ = parts;
					break;
				}
			
			this.sampleCar_	= new CarKit(new Car(0, 0, 19));
			this.sampleCar_.isLots_ = true;

			this.samplePremiumCar_	= new CarKit(new Car(0, 0, 18));
			this.samplePremiumCar_.isLots_ = true;
			
			this.scroll_ = 0;

			// 限定ガチャ
			limitedLotteries_ = new List<DataPack>();
			limitedLottery_	= null;

			// Indexed in step with limitedLotData_, so null or hidden banners keep weight 0 and
			// can never be picked.
			int[] ratios = new int[apdat_.limitedLotData_.Length];
			int existNum = 0;
			int limitedCarExistNum = 0;
			// First pass counts shown ticket banners (type 3) and shown limited-car banners (type
			// 0); the second pass needs both counts.
			foreach (LimitedLotteryData limitedLot in apdat_.limitedLotData_) {
				if (limitedLot == null || !limitedLot.shown_) continue;
				if (limitedLot.banner_[0].type_ == 3) {
					existNum++;
				}

				if (limitedLot.banner_[0].type_ == 0) {
					limitedCarExistNum++;
				}
			}

			for (int i=0; i < apdat_.limitedLotData_.Length; i++) {
				if (apdat_.limitedLotData_[i] == null) continue;
				if (!apdat_.limitedLotData_[i].shown_) continue;		// 公開可能か

				// 抽選設定
				ratios[i] = 100;
				LimitedLotteryData data = apdat_.limitedLotData_[i];
				// A new ticket banner gets 100000. Otherwise the weight works out to 15 × cars /
				// tickets: with 2 car banners and 1 ticket banner, 15*200/100/1 = 30. Integer
				// division can shrink it: 1 car and 4 tickets give 3. existNum is at least 1 here,
				// because this banner itself was counted.
				if (data.banner_[0].type_ == 3) {
					// チケットの抽選値を調整
					if (data.new_) {
						ratios[i] = 100000;
					} else {
						// 存在している限定くるまの抽選値合計
						int existRatio = limitedCarExistNum * 100;
						if (existRatio <= 0) {
							// 限定くるまが一つもなかったら比率を定数にする
							ratios[i] = 15;
						} else {
							// 比率を１５にするには５、存在している限定くるまの分で割ってならす
							ratios[i] = 15 * existRatio / 100 / existNum;
						}
					}
				} else {
					// New non-ticket banners get 1000000, so they almost always win over the 100
					// of older banners.
					ratios[i] = data.new_? 1000000 : 100;
				}

				limitedLotteries_.Add(new DataPack(apdat_.limitedLotData_[i]));
			}

			int index = Util.RandomChoice(ratios);
			if (index != -1) {	// 当たり
				// Matches by reference to the source entry, because limitedLotteries_ holds
				// wrappers rather than the entries themselves.
				foreach (DataPack data in limitedLotteries_) {
					if (data.data_ == apdat_.limitedLotData_[index]) {
						limitedLottery_ = data;
					}
				}
			}
		}
		
		public void Dispose() {}
		
		/// <summary>
		/// Shared by all instances, so each DrawCategory call overwrites the array the previous
		/// call returned.
		/// </summary>
		private static int[] DrawCategory_Result = new int[4];
		
		/// <summary>
		/// Returns {left, top, width, height} of the signboard, with width and height taken from
		/// sprite 23's bounds. dark and focus tint the board, and select shows a tap prompt on free
		/// categories.
		/// </summary>
		public int[] DrawCategory(Graphics g, int x, int y, LotData category, int jump, bool dark, bool focus, bool select) {
			var sebData = apdat_.resLottery_.seb[23].GetBoundingRect();
			int w = sebData[2], h = sebData[3];
			int[] ret = DrawCategory_Result;
			ret[0] = x - w / 2;
			ret[1] = y - h / 2;
			ret[2] = w;
			ret[3] = h;
			
			// From here x and y are the top-left corner rather than the centre.
			x -= w / 2;
			y -= h / 2;
			
			// 看板
			apdat_.resLottery_.DrawSeb(g, x, y, 23);
			
			int cx = x + w / 2, cy = y + CATE_WIDTH;
			
			if((category.category_ == 1)) {
				g.PushMatrix(Matrix.RotateTemporary(scroll_));
					apdat_.resLottery_.DrawSeb(g, cx, cy - 20, 26);
				g.PopMatrix();
			}
			
			// ボール
			float zoom = 1.5f;
			// The ball is drawn at 0.75 scale. Sprite 16 is used when ratios_[0] (the car prize
			// weight) is positive, else 14, and frame 2 is used when Check(2) holds.
			g.PushMatrix(Matrix.ScaleTemporary(0.5f * zoom, 0.5f * zoom));
			g.SetRenderMode(1, 128, 127);
				apdat_.resLottery_.DrawSeb(g, cx, cy, 11);
			g.SetRenderMode();
			
			int cd = category.ratios_[0] > 0? 16 : 14;
			int crp = category.Check(2)? 2 : 0;
			apdat_.resLottery_.DrawSeb(g, cx, cy, cd, crp);
			g.PopMatrix();
			
			
			if(category.category_ == 0) {
				apdat_.DrawKit(g, cx, cy - 5 - jump, sampleCar_, 0.5f * zoom, false, true);
			}
			
			if(category.category_ == 1) {
				apdat_.DrawKit(g, cx, cy - 5 - jump, samplePremiumCar_, 0.5f * zoom, false, true);
			}
			
			if(category.category_ == 2) {
				// The part is drawn twice with different GetDrawParts flags; only the second copy
				// is lifted by jump.
				apdat_.DrawParts(g, cx, cy - 6, sampleParts_, 0, (int)(50 * zoom), this.apdat_.GetDrawParts(false, true, false, false, true), true, false, -1);
				apdat_.DrawParts(g, cx, cy - 6 - jump, sampleParts_, 0, (int)(50 * zoom), this.apdat_.GetDrawParts(false, false, true, false, true), true, false, -1);
			}
			
			g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f));
				// The bounding width is halved to match the 0.5 scale, so the footer stays
				// centred.
				int footerWidth = apdat_.resLottery_.seb[24].GetBoundingRect(category.category_)[2] / 2;
				if(category.Check(2))
					Util.DrawShine(g, x + w / 2 - footerWidth / 2, y + 4, apdat_.resLottery_.seb[24], category.category_, scroll_, 1);
				else
					apdat_.resLottery_.DrawSeb(g, x + w / 2 - footerWidth / 2, y + 4, 24, category.category_);
			g.PopMatrix();
			
			// 説明
			cy = y + h - 12;
			g.PushFont(8);
			int labelWidth = g.StringWidth(category.explain_) + 60;
			// Two copies of the caption, labelWidth apart, make the text wrap around without a
			// gap. With labelWidth 100 and scroll_ 140, cpos is 100 and cstart is x+5. C# keeps
			// the sign on %, so scroll_ 0 gives -40 % 100 = -40 and cstart x+45.
			int cpos = scroll_ - 40;
			int cstart = x + 5 - cpos % labelWidth;
			
			g.PushClip(x + 3, 0, w - 6, 240);
				g.SetColor(0, 0, 0, 128);
				g.FillRect(x, cy - 1, w, 10);
				g.SetColor(255, 255, 255);
				g.DrawString(category.explain_, cstart, cy);
				g.DrawString(category.explain_, cstart + labelWidth, cy);
			g.PopClip();
			g.PopFont();
			
			// Frame 1 of sprite 23 goes on top of the caption.
			apdat_.resLottery_.DrawSeb(g, x, y, 23, 1);
			if(select && category.free_) {
				// タップしてね
				g.PushMatrix(Matrix.TranslateTemporary(x + w/2, y + h + 8));
					g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f));
						apdat_.resLottery_.DrawSebAnchor(g, 0, 0, 27, 0, 34);
						apdat_.resLottery_.DrawSebAnchor(g, 0, 0, 27, 1, 34);
					g.PopMatrix();
				g.PopMatrix();
			}
			else if(!category.free_ && category.GetFreeTicketsNum() > 0) {
				 // 無料券のアイコン
				ItemData ticket = category.GetFreeTicket();
				apdat_.DrawIcon(g, x + 3, y + h - 28, ticket, false, false);
				int px = x + 3 + 12, py = y + h - 28 + 3;
				apdat_.DrawNumImage(g, 0x5F, category.GetFreeTicketsNum(), px + 5, py);
			}
			
			// Redraws the board with a black blend for dark or a white blend for focus; dark takes
			// precedence when both are set.
			if(dark || focus) {
				if(dark) { g.PushBlendMode(1, 0, 0, 0, 255); g.PushRenderMode(1, 164, 91); }
				else if(focus) { g.PushBlendMode(1, 255, 255, 255, 255); g.PushRenderMode(1, 64, 191); }
				apdat_.resLottery_.DrawSeb(g, x, y, 23);
				g.PopRenderMode();
				g.PopBlendMode();
			}

			return ret;
		}
		
		/// <summary>
		/// premium picks the pool: 0 common, 1 rare, 2 top rarity, with free further limiting tier
		/// 0. The result wraps a new CarKit, a new Parts, or the chosen item's own DataPack.
		/// </summary>
		public DataPack MakeLotteryItem(LotData lot, int premium, bool free) {
			DataPack item = null;
			for(;;) {
				/* アイテムの種類 */
				List<LotPrize> prizes = new List<LotPrize>();;
				int prizeType = 0;
				// The prize type is redrawn until some candidate exists. A type that adds nothing
				// (e.g. item types 3–7) just loops again.
				while(prizes.Count == 0) {
					prizeType = Util.RandomChoice(lot.ratios_);
					if(prizeType == 0) {
						// 限定くるまを対象に入れる
						List<LimitedLotteryData> limitedLoteries = new List<LimitedLotteryData>();
						foreach (LimitedLotteryData limitedLot in apdat_.limitedLotData_) {
							if (limitedLot == null || !limitedLot.shown_) continue;
							if (limitedLot.banner_[0].type_ != 0) continue;
							
							// 確率調整
							int rate = limitedLot.ratio_;
							// Hit chance out of 10000. premium 0 takes a tenth of ratio_, premium
							// 1 uses it as is, and premium 2 always hits. For example, ratio_ 500
							// becomes 50 (0.5%) for premium 0.
							if (premium == 0) {
								rate /= 10;
							}
							if(premium == 2)
								rate = 10000;

							// 当たり
							if (Util.Random(10000) < rate) {
								limitedLoteries.Add(limitedLot);
							}
						}

						if (limitedLoteries.Count > 0) {
							// 限定抽選で当たった
							LimitedLotteryData limitedLot = limitedLoteries[Util.Random(limitedLoteries.Count)];
							// 抽選を行う
							int[] ratios = new int[apdat_.carData_.Length];
							foreach (int[] value in limitedLot.contents_) {
								CarData carData = apdat_.carData_[value[0]];
								int ratio = value[1];
								ratios[carData.id_] = ratio;
							}

							int result = Util.RandomChoice(ratios);
							if (result != -1) {
								CarData carData = apdat_.carData_[result];
								prizes.Add(new LotPrize(new DataPack(carData), carData.GetValue(0), carData.rare_));
								// Leaves the type loop with this single car as the only candidate.
								// The tier loop below then zeroes other tiers until it lands on
								// that car's value.
								break;
							}
						}

						// One random body style, filtered by rarity: premium 0 takes rare_ 0 (free
						// draws also need flag 256), 1 takes rare_ 1, and 2 takes rare_ 2 or more.
						int bodyStyle = Util.Random(apdat_.bodyStyleData_.Length);
						foreach(CarData car in apdat_.carData_) {
							if(car == null || !car.isLottery_ || car.bodyStyle_ != bodyStyle) continue;
							if(free && premium == 0 && !car.Check(256)) continue;	// 無料くるま以外
							if(premium == 0 && car.rare_ != 0) continue;
							if(premium == 1 && car.rare_ != 1) continue;
							if(premium == 2 && car.rare_ < 2) continue;
							prizes.Add(new LotPrize(new DataPack(car), car.GetValue(0), car.rare_));
						}
					}
					else if(prizeType == 1) {
						// One random part type. premium 0 keeps only rare_ 0 parts, and higher
						// premiums drop rare_ 0.
						int bodyStyle = Util.Random(apdat_.partsTypeData_.Length);
						foreach(PartsData parts in apdat_.partsData_) {
							if(parts == null || !parts.isLottery_ || bodyStyle != parts.type_) continue;
							if(free && premium == 0 && !parts.Check(2)) continue;	// 無料パーツ以外
							if(premium > 0? parts.rare_ == 0 : parts.rare_ > 0) continue;	// 最高レアリティは大抵レア枠、一般枠は最高レアリティ
							prizes.Add(new LotPrize(new DataPack(parts), parts.GetValue(0), parts.rare_));
						}
					}
					else if(prizeType == 2) {
						// アイテムを対象に入れる前に、限定ガチャかどうか判定
						List<LimitedLotteryData> limitedLoteries = new List<LimitedLotteryData>();
						foreach (LimitedLotteryData limitedLot in apdat_.limitedLotData_) {
							if (limitedLot == null || !limitedLot.shown_) continue;
							if (limitedLot.banner_[0].type_ != 3) continue;
							// 限定ガチャはこのチェック不要かな→とりあえずチェック
							if (limitedLot.max_ != -1) {
								ItemData itemData = apdat_.itemData_[(int)limitedLot.banner_[0].contents_];
								if (itemData.stock_ >= limitedLot.max_) continue;
							}

							// 確率調整
							int rate = limitedLot.ratio_;
							if (premium == 0) {
								rate /= 10;
							}
							if(premium == 2)
								rate = 10000;

							// 当たり
							if (Util.Random(10000) < rate) {
								limitedLoteries.Add(limitedLot);
							}
						}

						if (limitedLoteries.Count > 0) {
							// 限定抽選で当たった
							LimitedLotteryData limitedLot = limitedLoteries[Util.Random(limitedLoteries.Count)];
							// 抽選を行う
							int[] ratios = new int[apdat_.itemData_.Length];
							foreach (int[] value in limitedLot.contents_) {
								ItemData itemData = apdat_.itemData_[value[0]];
								int ratio = value[1];
								ratios[itemData.id_] = ratio;
							}

							int result = Util.RandomChoice(ratios);
							if (result != -1) {
								ItemData itemData = apdat_.itemData_[result];
								prizes.Add(new LotPrize(new DataPack(itemData), itemData.GetValue(), itemData.rare_));
								break;
							}
						}

						// Eight outcomes: 0 needs flag 8, 1 needs flag 32, 2 accepts any item, and
						// 3–7 add nothing, forcing a redraw.
						int itemType = Util.Random(8);
						foreach(ItemData item2 in apdat_.itemData_) {
							if(item2 == null || !item2.isLottery_) continue;
							if(premium > 0? item2.rare_ == 0 : item2.rare_ > 0) continue;	// 最高レアリティは大抵レア枠、一般枠は最高レアリティ
							bool ok = false;
							if(itemType == 0 && item2.Check(8)) ok = true;
							else if(itemType == 1 && item2.Check(32)) ok = true;
							else if(itemType == 2) ok = true;
							if(ok) prizes.Add(new LotPrize(new DataPack(item2), item2.GetValue(), item2.rare_));
						}
					}
				}
				
				if(prizes.Count <= 0) return null;	// 算出された種類が存在しない場合はNG

				/* 値の大きさ */
				int[] valueRatios = new int[11];
				for(int i = 0 ; i < valueRatios.Length ; i ++) {
					if(prizeType == 0) valueRatios[i] = ValueRatio.GetRatio(ValueRatio.Type.Car,   i, true);
					else if(prizeType == 1) valueRatios[i] = ValueRatio.GetRatio(ValueRatio.Type.Parts, i, true);
					else if(prizeType == 2) valueRatios[i] = ValueRatio.GetRatio(ValueRatio.Type.Item,  i, true);
				}
				
				// A tier with no candidates has its weight set to 0, so it cannot be drawn again
				// on the next attempt.
				for(;;) {
					/* 大きさの決定 */
					int valueRatio = Util.RandomChoice(valueRatios);
					List<LotPrize> objs = new List<LotPrize>();
					foreach(LotPrize pr in prizes)
						if(pr.Value == valueRatio) objs.Add(pr);
					
					// 決められた大きさのパーツがなければ枠を変えて選びなおし
					if(objs.Count <= 0) { valueRatios[valueRatio] = 0; continue; }
					
					/* 実際のパーツ */
					int[] ratios = new int[objs.Count];
					for(int i = 0 ; i < objs.Count ; i ++) {
						// Cars use their lotRatio_, everything else 100, halved per rarity level
						// and floored at 1: rare 2 turns 100 into 25.
						int ratio = 100;
						if(objs[i].Data.type_ == 2) ratio = objs[i].Data.Get<data.CarData>().lotRatio_;
						for(int j = 0 ; j < objs[i].Rare ; j ++) ratio /= 2;	// 高レアリティほど出にくく
						ratios[i] = AppData.ClampMin(ratio, 1);
					}
					
					int objIndex = Util.RandomChoice(ratios);
					
					/* 当選！ */
					DataPack obj = objs[objIndex].Data;
					if(obj.type_ == 2) {
						// The won car starts with durability equal to GetSpeck(0) and is flagged
						// as a lottery car.
						Car car = new Car(0, 0, obj.Get<data.CarData>().id_);
						car.durability_ = car.GetSpeck(0);
						car.isLots_ = true;
						return new DataPack(new CarKit(car));
					}
					else if(obj.type_ == 0) {
						Parts parts = new Parts(obj.Get<data.PartsData>(), null);
						parts.SetRandomFeature();
						
						// Grade odds: r 0–1 gives 3 (2%), 2–7 gives 2 (6%), 8–19 gives 1 (12%),
						// and the remaining 80% keep the default grade.
						int r = Util.Random(100);
						if(r < 2) parts.SetGrade(3);
						else if(r < 8) parts.SetGrade(2);
						else if(r < 20) parts.SetGrade(1);
						
						return new DataPack(parts);
					}
					else if(obj.type_ == 4) {
						// Items are returned as the candidate's own DataPack, not a new instance.
						return obj;
					}
				}
			}
		}
	}
}
