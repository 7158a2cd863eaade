/*
 * Runs one timed lab job for a building. The job can be a technology upgrade, a character training
 * or research. Its steps are int rows laid out by the WORKTASK_ indexes, and the DataPacks in
 * workData_ are the materials it uses. Init cancels any earlier job and clears the queue, the
 * AddWorkTask overloads fill it, and Start takes the materials and the technology cost, lays out
 * the rows and totals the time. EndWorkTask pops the head row and records training results. Stop
 * refunds a started job when cancelling, and then always returns the task to TYPE_NONE. Serialize
 * and Deserialize must keep the same field order.
 */
namespace game
{
	using System;
	using bririlin.unity;
	using java.util;
	using java.io;
	using bririlin.unity.ui;

	using bririlin.unity.util;
	using bririlin.unity.graph;
	
	using game.map;
	using form;

	using Vector = java.util.Vector;
	
	// 研究開発用機能
	public class LaboTask
	{
		/// <summary>
		/// Shared by every instance and set by the first constructor.
		/// </summary>
		private static main.AppData apdat_;
		
		public DataPack target_; //研究対象データ
		public long passageTime_; // 経過ミリ秒
		public long totalTime_; // 合計時間
		public int medal_; // 取得したメダル
		public long lastTime_;
		public long workTime_;
		public bool end_;
		public int endFrame_;
		public int endLength_;
		public bool endEvent_;
		public bool start_; // 開始処理したか
		
		public const int WORKTASK_FROM = 0;
		public const int WORKTASK_TO = 1;
		public const int WORKTASK_TIME = 2;
		public const int WORKTASK_POINT = 3;
		public const int WORKTASK_MONEY = 4;
		public const int WORKTASK_X = 5;
		public const int WORKTASK_Y = 6;
		public const int WORKTASK_H = 7;
		public const int WORKTASK_VALUE = 8;
		public const int WORKTASK_ARG1 = 9;
		public const int WORKTASK_ARG2 = 10;
		public const int WORKTASK_ARG3 = 11;
		
		public const int WORKTASK_END = 12;
		
		public Vector workTask_; //作業タスク
		public Vector workData_;
		public Vector insertData_;
		public Vector removeData_;
		
		public const int TYPE_NONE      = -1;
		public const int TYPE_TECHNOLOGY = 0;
		public const int TYPE_TRAINING   = 1;
		public const int TYPE_RESEARCH   = 2;
		
		public int type_;
		
		public System.Collections.Generic.List<int[]> trainingResult_ = new System.Collections.Generic.List<int[]>();

		public LaboTask()
		{
			if (apdat_ == null) apdat_ = main.AppData.GetInstance();
			
			target_ = null;
			workTask_ = new Vector();
			workData_ = new Vector();
			insertData_ = new Vector();
			removeData_ = new Vector();
			trainingResult_ = new System.Collections.Generic.List<int[]>();
			type_ = TYPE_NONE;
		}
		
		public void Init(int type, DataPack target)
		{
			// Stopping first refunds a previous job that had started, before its fields are
			// overwritten; insertData_ and removeData_ are rebuilt later by Start.
			Stop(true);
			
			type_ = type;
			target_ = target;
			passageTime_ = 0;
			totalTime_ = 0;
			lastTime_ = 0;
			workTime_ = 0;
			workTask_ = new Vector();
			workData_ = new Vector();
			start_ = false;
		}
		
		public void AddWorkTask(DataPack data, int to, int time)
		{
			AddWorkTask(data, to, time, 0);
		}
		
		public void AddWorkTask(DataPack data, int to, int time, int usePoint)
		{
			int[] l = new int[WORKTASK_END];
			// A FROM of -1 marks a row that carries a DataPack, and only these overloads add to
			// workData_, so the two lists need not line up by index.
			l[WORKTASK_FROM] = -1;
			l[WORKTASK_TO] = to;
			l[WORKTASK_TIME] = time;
			l[WORKTASK_POINT] = usePoint;
			
			workTask_.AddElement(l);
			workData_.AddElement(data);
		}
		
		public void AddWorkTask(int from, int to, int time)
		{
			AddWorkTask(from, to, time, 0);
		}
		
		public void AddWorkTask(int from, int to, int time, int usePoint)
		{
			int[] l = new int[WORKTASK_END];
			l[WORKTASK_FROM] = from;
			l[WORKTASK_TO] = to;
			l[WORKTASK_TIME] = time;
			l[WORKTASK_POINT] = usePoint;
			
			workTask_.AddElement(l);
		}
		
		public void AddWorkTask(int point)
		{
			// A point-only row: FROM, TO and TIME are all -1.
			int[] l = new int[WORKTASK_END];
			l[WORKTASK_FROM] = -1;
			l[WORKTASK_TO] = -1;
			l[WORKTASK_TIME] = -1;
			l[WORKTASK_POINT] = point;
			
			workTask_.AddElement(l);
		}
		
		public void AddWorkTaskTechnology(int time)
		{
			int[] l = new int[WORKTASK_END];
			l[WORKTASK_FROM] = -1;
			l[WORKTASK_TO] = -1;
			l[WORKTASK_TIME] = time;
			
			workTask_.AddElement(l);
		}
		
		public void AddWorkTaskTraining(data.Character chara)
		{
			Building b = GetBuilding();
			
			int[] add = new int[WORKTASK_END];
			add[WORKTASK_FROM] = -1;
			add[WORKTASK_TO] = -1;
			// The cost is saved in the row so that Stop can refund it, and the character id is
			// saved for EndWorkTask.
			add[WORKTASK_TIME] = b.GetTrainingTime();
			add[WORKTASK_MONEY] = b.GetTrainingCost();
			add[WORKTASK_VALUE] = chara.id_;
			workTask_.AddElement(add);
		}
		
		//状態作ったり破棄したり、データのコピーはしない
		public void Start()
		{
			// 素材を持っていかれる
			Building b = GetBuilding();
			
			Store store = Store.GetInstance();
			for (int i = 0; i < workData_.Size(); i++)
			{
				DataPack pack = (DataPack) workData_.ElementAt(i);
				
				// Packs whose opt_[0] is 1 are not taken. Type 4 packs use up one item, and type 1
				// packs use up the part.
				if (pack.opt_ != null && pack.opt_.Length > 0 && pack.opt_[0] == 1)
				{
					continue;
				}
				
				if (pack.type_ == 4)
				{
					store.Sub(pack.Get<data.ItemData>(), 1);
				}
				if (pack.type_ == 1)
				{
					store.Sub(pack.Get<Parts>());
				}
			}
			
			// 作業タスクの準備
			int time = 0;
			
			endLength_ = 50;
			totalTime_ = 0;
			for (int i = 0; i < workTask_.Size(); i++)
			{
				int[] workTask = (int[]) workTask_.ElementAt(i);
				
				totalTime_ += workTask[WORKTASK_TIME];
				// The end length becomes 70 when the last row carries data. Each data row is then
				// placed 15 units further left per slot, and one slot is skipped when the first
				// such row is not at index 0. For example, rows [from 3, from -1, from -1] give X
				// of -15 and then -30.
				if (i == workTask_.Size() - 1 && workTask[WORKTASK_FROM] == -1)
				{
					endLength_ = 70;
				}
				
				if (workTask[WORKTASK_FROM] == -1)
				{
					int prog = 15;
					
					if (time == 0 && i != 0)
					{
						time++;
					}
					
					workTask[WORKTASK_X] = time * -prog;
					workTask[WORKTASK_Y] = -6;
					workTask[WORKTASK_H] = 0;
					time++;
				}
			}

			lastTime_ = main.AppData.GetTimeMillis();
			passageTime_ = 0;
			workTime_ = 0;
			end_ = false;
			endFrame_ = 0;
			endEvent_ = false;
			start_ = true;

			// Building model 204 clears param_[3] and uses no end length.
			if (b.model_.id_ == 204)
			{
				b.param_[3] = 0;
				endLength_ = 0;
			}
			
			if (type_ == TYPE_TECHNOLOGY)
			{
				data.TechnologyData tech = target_.Get<data.TechnologyData>();
				apdat_.itemData_[200].SubStock(tech.GetLevelUpCost());
			}

			insertData_ = new Vector();
			removeData_ = new Vector();
			
			for (int i = 0; i < workData_.Size(); i++)
			{
				insertData_.AddElement(workData_.ElementAt(i));
			}
			
			//何故かインサート中にタスクを追加することがあるので保存
			apdat_.AutoSave();
		}
		
		public void Stop(bool cancel = true)
		{
			if (type_ == TYPE_NONE) return;
			
			Store store = Store.GetInstance();
			
			if (type_ == TYPE_TRAINING && trainingResult_.Count > 0)
			{
				// Training results are shown even when stopping without a refund.
				SubForm sub = new SubForm(114);
				sub.qlist1_ = trainingResult_.ToArray();
				apdat_.Push(sub);
			}

			// キャンセル処理 (only a started task has taken its materials and cost)
			if (cancel && start_)
			{
				// 素材を返却
				for (int i = 0; i < workData_.Size(); i++)
				{
					DataPack pack = (DataPack) workData_.ElementAt(i);
					
					// Refunds follow the same skip rule as Start. The technology cost refunded is
					// the current level-up cost.
					if (pack.opt_ != null && pack.opt_.Length > 0 && pack.opt_[0] == 1)
					{
						continue;
					}
					
					if (pack.type_ == 4)
					{
						store.Add(pack.Get<data.ItemData>(), 1);
					}
					if (pack.type_ == 1)
					{
						store.Add(pack.Get<Parts>(), false);
					}
				}
				
				if (type_ == TYPE_TECHNOLOGY)
				{
					data.TechnologyData tech = target_.Get<data.TechnologyData>();
					if (tech != null)
					{
						int cost = tech.GetLevelUpCost();
						if (cost > 0)
						{
							apdat_.itemData_[200].AddStock(cost);
						}
					}
				}
				
				// Training money is summed from every row still queued.
				int money = 0;
				for (int i = 0; i < workTask_.Size(); i++)
				{
					int[] workTask = (int[]) workTask_.ElementAt(i);
					money += workTask[WORKTASK_MONEY];
				}
				
				if (money > 0)
				{
					apdat_.AddMoney(money, true);
				}
			}
			
			target_ = null;
			workTask_ = new Vector();
			workData_ = new Vector();
			trainingResult_ = new System.Collections.Generic.List<int[]>();
			type_ = TYPE_NONE;
			end_ = false;
			start_ = false;
		}
		
		public void Cancel()
		{
			// 処理中止
			if (type_ == TYPE_NONE)
			{
				return;
			}
			
			Stop(true);
			apdat_.AutoSave();
		}
		
		public int GetProgressRatio()
		{
			if (type_ == TYPE_NONE)
			{
				return 0;
			}
			
			if (totalTime_ <= 0)
				return 0;
			
			// For example, 30 minutes passed out of 120 gives 25, clamped to 0..100.
			return (int)main.AppData.Clamp(passageTime_ * 100 / totalTime_, 0, 100);
		}
		
		public void Serialize(OutputStream os)
		{
			// The type is written as a signed byte so TYPE_NONE (-1) fits, and an idle task writes
			// nothing else.
			StreamUtil.WriteByte(os, (sbyte) type_);
			if (type_ == TYPE_NONE)
			{
				return;
			}
			
			target_.Serialize(os, true);

			StreamUtil.WriteLong(os, passageTime_);
			StreamUtil.WriteLong(os, totalTime_);
			StreamUtil.WriteLong(os, lastTime_);
			StreamUtil.WriteLong(os, workTime_);
			StreamUtil.WriteBoolean(os, end_);
			StreamUtil.WriteInt(os, endFrame_);
			StreamUtil.WriteInt(os, endLength_);
			StreamUtil.WriteBoolean(os, endEvent_);
			StreamUtil.WriteBoolean(os, start_);

			StreamUtil.WriteInt(os, workTask_.Size());
			for (int i = 0; i < workTask_.Size(); i++)
			{
				int[] workTask = (int[]) workTask_.ElementAt(i);
				// Each row writes its full length and is read back as WORKTASK_END ints, so every
				// row must stay 12 ints long.
				for (int j = 0; j < workTask.Length; j++)
				{
					StreamUtil.WriteInt(os, workTask[j]);
				}
			}
			
			StreamUtil.WriteInt(os, workData_.Size());
			for (int i = 0; i < workData_.Size(); i++)
			{
				DataPack data = (DataPack) workData_.ElementAt(i);
				data.Serialize(os, true);
			}
			
			StreamUtil.WriteInt(os, insertData_.Size());
			for (int i = 0; i < insertData_.Size(); i++)
			{
				DataPack data = (DataPack) insertData_.ElementAt(i);
				data.Serialize(os, true);
			}
			
			StreamUtil.WriteInt(os, removeData_.Size());
			for (int i = 0; i < removeData_.Size(); i++)
			{
				DataPack data = (DataPack) removeData_.ElementAt(i);
				data.Serialize(os, true);
			}
			
			if (type_ == LaboTask.TYPE_TRAINING)
			{
				StreamUtil.WriteInt(os, trainingResult_.Count);

				for (int i = 0; i < trainingResult_.Count; i++)
				{
					int[] v = trainingResult_[i];
					StreamUtil.WriteArray(os, v, 4);
				}
			}
		}
		
		public void Deserialize(InputStream stream)
		{
			type_ = StreamUtil.ReadByte(stream);
			if (type_ == LaboTask.TYPE_NONE)
			{
				return;
			}
			
			target_ = new DataPack();
			target_.Deserialize(stream);
			
			passageTime_ = StreamUtil.ReadLong(stream);
			totalTime_ = StreamUtil.ReadLong(stream);
			lastTime_ = StreamUtil.ReadLong(stream);
			workTime_ = StreamUtil.ReadLong(stream);
			end_ = StreamUtil.ReadBoolean(stream);
			endFrame_ = StreamUtil.ReadInt(stream);
			endLength_ = StreamUtil.ReadInt(stream);
			endEvent_ = StreamUtil.ReadBoolean(stream);
			start_ = StreamUtil.ReadBoolean(stream);

			workTask_ = new Vector();
			int size = StreamUtil.ReadInt(stream);
			for (int i = 0; i < size; i++)
			{
				int[] work = new int[LaboTask.WORKTASK_END];
				for (int j = 0; j < work.Length; j++)
				{
					work[j] = StreamUtil.ReadInt(stream);
				}
				workTask_.AddElement(work);
			}
			
			workData_ = new Vector();
			size = StreamUtil.ReadInt(stream);
			for (int i = 0; i < size; i++)
			{
				DataPack dp = new DataPack();
				dp.Deserialize(stream);
				workData_.AddElement(dp);
			}
			
			insertData_ = new Vector();
			size = StreamUtil.ReadInt(stream);
			for (int i = 0; i < size; i++)
			{
				DataPack dp = new DataPack();
				dp.Deserialize(stream);
				insertData_.AddElement(dp);
			}
			
			removeData_ = new Vector();
			size = StreamUtil.ReadInt(stream);
			for (int i = 0; i < size; i++)
			{
				DataPack dp = new DataPack();
				dp.Deserialize(stream);
				removeData_.AddElement(dp);
			}
			
			// Other types leave trainingResult_ as it was.
			if (type_ == LaboTask.TYPE_TRAINING)
			{
				trainingResult_ = new System.Collections.Generic.List<int[]>();
				size = StreamUtil.ReadInt(stream);
				for (int i = 0; i < size; i++)
				{
					trainingResult_.Add(StreamUtil.ReadArray<int[]>(stream, 4));
				}
			}
		}
		
		public static int GetWorkTimeTechnology(data.TechnologyData tech)
		{
			// Eased hours are turned into milliseconds, so 3 hours gives 10,800,000.
			int v = Graph.Easing(3, 72, 9, tech.level_, -80);
			
			return v * 60 * 60 * 1000;
		}
		
		public long GetRemainingTime()
		{
			return main.AppData.ClampMin(totalTime_ - passageTime_, 0);
		}
		
		public long GetTotalTime()
		{
			// Unlike totalTime_, which is fixed at Start, this sum drops as EndWorkTask removes
			// rows.
			long time = 0;
			for (int i = 0; i < workTask_.Size(); i++)
			{
				int[] workTask = (int[]) workTask_.ElementAt(i);
				time += workTask[WORKTASK_TIME];
			}
			return time;
		}
		
		public bool IsCancelable()
		{
			// Only a running task reports as cancelable; Cancel does nothing to an idle one.
			if (type_ != TYPE_NONE)
			{
				return true;
			}
			
			return false;
		}
		
		public game.map.Building GetBuilding()
		{
			// Matches by reference and returns null when no building holds this task.
			for (int i = 0; i < apdat_.mapFactory_.buildings_.Size(); i++)
			{
				Building b1 = (Building) apdat_.mapFactory_.buildings_.ElementAt(i);
				if (b1.laboTask_ == this)
				{
					return b1;
				}
			}
			return null;
		}
		
		public void EndWorkTask()
		{
			// With an empty queue nothing happens. For a training row, the result is the
			// building's base experience plus the character's GetExpInt and Experience skill
			// percent. That result is only recorded for display and is not applied here.
			if (workTask_.Size() <= 0) return;
			
			if (type_ == LaboTask.TYPE_TRAINING)
			{
				int[] workTask = (int[]) workTask_.ElementAt(0);
				data.Character c = apdat_.characters_[workTask[WORKTASK_VALUE]];
				
				int v = GetBuilding().GetTrainingExp();
				v += c.GetExpInt(v);
				
				v += v * c.GetSkillValue(data.SkillData.Script.Experience, true) / 100;
				
				trainingResult_.Add(new int[]{c.id_, v});
			}
			
			workTask_.RemoveElementAt(0);
		}
	}
}
