/*
 * Saves game state to save slot 0 through AppData, either in one synchronous pass or on a
 * background auto-save thread. The public SaveGame posts work to the UI thread. There, under
 * SaveGame_lock, it either reserves a pending save, which a forced Unlock replays, or runs the
 * subclass OnSaveGame between the Pre/PostSaveGame hooks. Subclasses pass pack callbacks to the
 * protected SaveGame overload. Manual saves pack every bin at once, while auto saves snapshot the
 * active forms and start AutoSaveRun, whose MakeSaveData repacks bins and locks frame updates for
 * unstable ones until two packs agree. The asCancel_ and asRedo_ flags, polled through IsBreak,
 * let CancelAutoSave or a newer request stop or restart that thread.
 */
using System;
using System.Collections.Generic;

using bririlin.common.cfg;
using bririlin.unity.form;
using bririlin.unity.native;
using bririlin.unity.system;
using bririlin.unity.util;

using main;

using java.lang;
using JSystem = java.lang.JSystem;
using java.util;

namespace bririlin.unity.ui
{
	public abstract class SaveRecorder
	{
		/// <summary>
		/// Each constructed subclass overwrites this, so GetInstance returns the most recently
		/// created recorder.
		/// </summary>
		protected static SaveRecorder objectInstance_;

		private bool			existAutoSave_;

		private long[]			lastSaveTime_ =	new long[2];
		/// <summary>
		/// Pending requests from SaveGame with immediate false: index 0 is a manual save, index 1
		/// an auto save. Only Unlock(true) replays them.
		/// </summary>
		private bool[]			saveReserve_ =	new bool[2];
		
		/// <summary>
		/// Owner thread and re-entry depth for Lock/Unlock; other threads spin in Lock while the
		/// count is above zero.
		/// </summary>
		private JThread			lockThread_;
		private int				lockThreadCount_;

		private object			SaveGame_lock = new object();
		
		/// <summary>
		/// Arguments of the running auto-save request, read by the background thread in AutoSaveRun
		/// and MakeSaveData.
		/// </summary>
		private PropertyBase	asProperty_;
		private PackMethod		asPackMethod_;
		private PreSaveMethod	asPreSaveMethod_;
		private PostSaveMethod	asPostSaveMethod_;
		private PrePackMethod	asPrePackMethod_;
		private PostPackMethod	asPostPackMethod_;
		/// <summary>
		/// asRedo_ asks the running auto save to restart with fresh data and asCancel_ asks it to
		/// stop; both are polled through IsBreak.
		/// </summary>
		private bool			asRedo_;
		private bool			asCancel_;
		private bool			asLog_;
		private JThread			asThread_;
		/// <summary>
		/// Forms whose process mode was not NONE or SLEEP when the auto save was requested; packing
		/// waits until one of them is the top form.
		/// </summary>
		private List<FormBase>	asForms_;
		/// <summary>
		/// True from the start of each auto-save pass until its packed data is accepted;
		/// IsAutoSaving reports only inside this window.
		/// </summary>
		private bool			asCheckSaveForm_;

		//--------------------------------------------------------
		
		public delegate byte[] PackMethod(int id);
		public delegate void PreSaveMethod();
		public delegate void PostSaveMethod(byte[] save);
		public delegate void PrePackMethod();
		public delegate void PostPackMethod(byte[][] data);
		
		//--------------------------------------------------------

		protected SaveRecorder(bool existAutoSave)
		{
			objectInstance_ =	this;
			existAutoSave_ =	existAutoSave;
		}

		public static SaveRecorder GetInstance()
		{
			return	objectInstance_;
		}

		/// <summary>
		/// Runs on the UI thread. With immediate false it only sets a reservation flag. With
		/// immediate true it holds Lock for the whole save, so a nested Lock from the same thread
		/// only deepens the count.
		/// </summary>
		public void SaveGame(bool auto = false, bool immediate = true)
		{
			AppData.CheckMyData();
			
			if (!GameDefines.loginFinish)
				return;
			if (!GameDefines.IsEnableSave)
				return;
			
			IApplication.GetCurrentApp().RunOnUiThread(delegate()
			{
				lock (SaveGame_lock)
				{
					if (!immediate)
					{
						saveReserve_[auto ? 1 : 0] = true;
						return;
					}
					else
					{
						Lock();
						BririlinBase bririlin =	BririlinBase.GetInstance();
						try
						{
							// A manual save first stops any running auto-save thread and waits for
							// it to exit.
							if (!auto)
								CancelAutoSave();
							bririlin.OnSaveGameBegin();
							PreSaveGame();
							OnSaveGame(auto);
							PostSaveGame();
							bririlin.OnSaveGameEnd();
						}
						finally
						{
							Unlock();
						}
					}
				}
				// Reached only after an immediate save; a reservation returns before this.
				IApplication.GetCurrentApp().StartAsyncConnectThread();
			}, true);
		}
		
		public abstract void	OnSaveGame(bool auto);
		
		//--------------------------------------------------------
		
		public void SaveSystem()
		{
			if (!GameDefines.loginFinish)
				return;
			
			IApplication.GetCurrentApp().RunOnUiThread(delegate()
			{
				// Shares SaveGame_lock with SaveGame, so system and game save bodies never overlap
				// on the UI thread.
				lock (SaveGame_lock)
				{
					OnSaveSystem();
				}
			}, true);
		}
		
		public abstract void	OnSaveSystem();
		
		//--------------------------------------------------------

		public void Lock()
		{
			// Re-entrant: the owning thread passes straight through and only increments the count,
			// while other threads poll every 10 ms until the count drops to zero.
			JThread thread =	JThread.CurrentThread();
			while (lockThreadCount_ > 0 && lockThread_ != thread)
			{
				try
				{
					JThread.Sleep(10);
				}
				catch (System.Threading.ThreadAbortException)
				{
				}
			}

			lockThread_ =		JThread.CurrentThread();
			lockThreadCount_++;
		}

		public void Unlock()
		{
			Unlock(false);
		}

		public void Unlock(bool forced)
		{
			// Each Lock needs one Unlock; forced resets the count to zero at any depth and then
			// replays reserved saves.
			lockThreadCount_--;
			if (lockThreadCount_ <= 0 || forced)
			{
				lockThreadCount_ =	0;
				lockThread_ =		null;
			}
			if (forced)
			{
				for (int i = 0; i < saveReserve_.Length; i++)
				{
					if (!saveReserve_[i])
						continue;
					try
					{
						// The flag is cleared before the call so the reservation is used up even
						// if SaveGame throws; index 1 replays as an auto save, index 0 as a manual
						// one.
						saveReserve_[i] =	false;
						SaveGame((1 == i), true);
					}
					catch (Exception e)
					{
						if (Config.PRINT)
							Log.Info(e);
					}
				}
			}
		}

		//--------------------------------------------------------

		protected void SaveGame(bool auto, PropertyBase property, PackMethod packMethod, PreSaveMethod preSaveMethod, PostSaveMethod postSaveMethod, PrePackMethod prePackMethod, PostPackMethod postPackMethod, bool log)
		{
			IApplication bririlin =	IApplication.GetCurrentApp();
			FormManagerBase fm =	bririlin.GetFormManager();

			// A terminating app always saves synchronously, even for an auto request.
			if (bririlin.IsTermination() || !auto)
			{
				CancelAutoSave();

				// Keeps the current bin references so they can be restored: with 3 bins, data
				// holds the 3 old arrays, packMethod(0..2) replaces them for ToByteArray, and the
				// final Array.Copy puts the old ones back.
				byte[][] data =						new byte[property.bins.Length][];
				Array.Copy(property.bins, data, data.Length);

				if (preSaveMethod != null)
					preSaveMethod();
				if (prePackMethod != null)
					prePackMethod();
				for (int i = 0; i < property.bins.Length; i++)
					property.bins[i] =				packMethod(i);
				if (postPackMethod != null)
					postPackMethod(property.bins);
				byte[] save =						property.ToByteArray();
				if (postSaveMethod != null)
					postSaveMethod(save);

				byte[] dat =						new byte[save.Length];
				Array.Copy(save, dat, save.Length);

				if (dat != null)
					AppData.GetInstance().SaveData(dat, 0);

				Array.Copy(data, property.bins, data.Length);
			}
			else
			{
				// The form list is rebuilt even when a thread is already running, so a restarted
				// pass checks against the newest set of active forms.
				asForms_ =					new List<FormBase>();
				for (int i = 0; i < fm.GetFormsNum(); i++)
				{
					FormBase f =			fm.GetForm(i);
					if (f.GetProcessMode() == FormBase.ProcessMode.NONE || f.GetProcessMode() == FormBase.ProcessMode.SLEEP)
						continue;
					asForms_.Add(f);
				}

				// Only one auto-save thread runs. A request during a run sets asRedo_, which makes
				// IsBreak abandon the current pass so it loops again; the new callbacks are not
				// stored in that case.
				if (asThread_ != null)
				{
					asRedo_ =				true;
					return;
				}

				asProperty_ =				property;
				asPackMethod_ =				packMethod;
				asPreSaveMethod_ =			preSaveMethod;
				asPostSaveMethod_ =			postSaveMethod;
				asPrePackMethod_ =			prePackMethod;
				asPostPackMethod_ =			postPackMethod;
				asLog_ =					log;
				asRedo_ =					false;

				asThread_ =					new JThread(AutoSaveRun);
				asThread_.Start();
			}
		}

		//--------------------------------------------------------

		private struct AutoSaveLogData
		{
			public long	LockTotalTime;
			public long	LockTime;
			public int	TryCount;
			public int[]	DataIds;
			public int[]	DataMis;
		}
		/// <summary>
		/// Body of the auto-save thread. Each pass runs the pre-save hooks, packs with
		/// MakeSaveData, checks that a captured form is still on top, then runs the post-save
		/// hooks. Only the bytes of the last completed pass are written to slot 0.
		/// </summary>
		private void AutoSaveRun()
		{
			IApplication bririlin =	IApplication.GetCurrentApp();
			FormManagerBase fm =	bririlin.GetFormManager();

			byte[] save =			null;

			try
			{
				do
				{
					asRedo_ =		false;
					asCheckSaveForm_ =	true;
					AutoSaveLogData log;
					long time0 =	JSystem.CurrentTimeMillis();
					PreSaveGame();
					if (asPreSaveMethod_ != null)
						asPreSaveMethod_();
					// A redo requested during the pre-save hooks is dropped, because packing has
					// not started yet.
					if (asRedo_)
						asRedo_ =	false;
					if (asCancel_)
						return;

					long time1 =	JSystem.CurrentTimeMillis();
					Property dst =	MakeSaveData(asProperty_, out log);
					long time2 =	JSystem.CurrentTimeMillis() - time1;

					// In a do-while, continue jumps to the while(asRedo_) test, so a changed top
					// form ends the loop unless a redo is pending. save keeps its earlier value,
					// null on the first pass.
					if (!CheckSaveForm())
						continue;
					if (asCancel_)
						return;
					if (asRedo_)
						continue;

					asCheckSaveForm_ = false;
					if (asPostSaveMethod_ != null)
						asPostSaveMethod_(dst.ToByteArray());
					PostSaveGame();
					if (asCancel_)
						return;
					if (asRedo_)
						continue;
					
					// Debug toast. It lists bin ids with nonzero mismatch counts in MakeSaveData's
					// sorted order, e.g. "miss : 4,1" when bins 4 and 1 differed between packs.
					if (asLog_)
					{
						string miss =	string.Empty;
						for (int i = 0; i < log.DataIds.Length; i++)
						{
							if (log.DataMis[i] == 0)
								continue;
							if (miss.Length != 0)
								miss +=	",";
							miss +=		log.DataIds[i];
						}
						string msg =	"try : " + log.TryCount + "\npack : " + time2 + " ms\ntotal : " + (JSystem.CurrentTimeMillis() - time0) + " ms";
						if (miss.Length > 0)
							msg +=		"\nmiss : " + miss;
						if (log.LockTotalTime > 0)
							msg +=		"\nlock : " + log.LockTime + " / " + log.LockTotalTime + " ms";
						BririlinPlugin.ShowToast(msg, 0);
					}
					
					// The loop repeats if a redo arrived during the post-save hooks.
					save =				dst.ToByteArray();
				}
				while (asRedo_);
				
				if (save != null)
				{
					byte[] dat =		new byte[save.Length];
					Array.Copy(save, dat, save.Length);
					if (dat != null)
						AppData.GetInstance().SaveData(dat, 0);
				}
			}
			catch (Exception e)
			{
				if (Config.PRINT)
					Log.Info(e);
				if (asLog_)
					BririlinPlugin.ShowToast(e.ToString(), 0);
			}
			finally
			{
				// Clearing asThread_ on every exit is what CancelAutoSave waits for and what lets
				// the next request start a new thread.
				asThread_ =			null;
			}
		}

		/// <summary>
		/// Returns dst filled with consistent packed bins, or null once IsBreak fires or
		/// WaitLateUpdate fails. Phase f 0 makes up to two packs, each accepted outright if no
		/// frame update started during it and no pack threw. Otherwise each later try runs phase 1
		/// and compares two packs bin by bin.
		/// </summary>
		private Property MakeSaveData(PropertyBase src, out AutoSaveLogData log)
		{
			IApplication bririlin =					IApplication.GetCurrentApp();
			FormManagerBase fm =					bririlin.GetFormManager();

			Property dst =							src.ToProperty();

			log =									new AutoSaveLogData();

			int n =									src.bins.Length;

			bool fr;
			// dat[0] and dat[1] hold two packs of all n bins. iDats is the bin order,
			// most-mismatched first after sorting, and mDats holds the mismatch count at the same
			// position; the log shares both arrays.
			byte[][][] dat =						JTool.MakeArray<byte[][][]>(2, n, 0);
			int[] iDats =							new int[n];
			int[] mDats =							new int[n];
			for (int i = 0 ; i < iDats.Length ; i++)
				iDats[i] =							i;
			
			log.DataIds =							iDats;
			log.DataMis =							mDats;

			for (int f = 0;;)
			{
				if (IsBreak())
					return								null;
				
				log.TryCount++;
				// From the fifth try on, every count is bumped so frNum covers all bins and the
				// whole pack runs under the update lock; if the packs still disagree, the method
				// throws.
				fr =									(log.TryCount >= 5);
				if (fr)
				{
					for (int x = 0 ; x < mDats.Length ; x++)
						mDats[x]++;
				}

				if (f == 0)
				{
					for (int q = 0 ; q < dat.Length ; q++)
					{
						if (!fm.WaitLateUpdate())
							return null;
						WaitSaveForm();

						long time =						fm.GetUpdateStartTime();

						if (IsBreak())
							return								null;
						
						if (asPrePackMethod_ != null)
							asPrePackMethod_();
						
						if (IsBreak())
							return								null;
						
						CopyProperty(dst, src);
						Exception me =						null;
						for (int i = 0 ; i < iDats.Length ; i++)
						{
							if (IsBreak())
								return								null;

							try
							{
								dat[q][iDats[i]] =				asPackMethod_(iDats[i]);
							}
							catch (Exception e)
							{
								me =							e;
								dat[q][iDats[i]] =				null;
							}
							
							if (IsBreak())
								return								null;
						}
						
						if (IsBreak())
							return								null;
						
						if (asPostPackMethod_ != null)
							asPostPackMethod_(dat[q]);

						if (IsBreak())
							return								null;
						
						// An unchanged update start time means no frame update began while
						// packing, so this single pack is taken as consistent.
						if (time == fm.GetUpdateStartTime() && me == null)
							return SetBin(dst, dat[q]);
					}
					// Both quick packs failed, so the comparison below checks dat[0] against
					// dat[1], which come from two different frames.
					f =										1;
				}
				else if (f == 1)
				{
					// Because iDats is sorted by mismatch count, the first frNum positions are
					// exactly the bins that have differed so far.
					int frNum =								0;
					for (int i = 0 ; i < mDats.Length ; i++)
					{
						if (mDats[i] > 0)
							frNum++;
					}

					if (!fm.WaitLateUpdate())
						return null;
					WaitSaveForm();
					
					// Frame updates are held back while the unstable bins are packed;
					// UnlockUpdate's return value is added to the logged lock time.
					fm.LockUpdate();
					try
					{
						if (IsBreak())
							return null;
						if (asPrePackMethod_ != null)
							asPrePackMethod_();
						if (IsBreak())
							return null;
						CopyProperty(dst, src);
						// Unstable bins are packed once under the lock and stored in both slots,
						// so they compare equal unless the pack returns null.
						for (int i = 0 ; i < frNum ; i++)
						{
							if (IsBreak())
								return null;
							dat[0][iDats[i]] =	dat[1][iDats[i]] =	asPackMethod_(iDats[i]);
							if (IsBreak())
								return null;
						}
					}
					finally
					{
						long t =							fm.UnlockUpdate();
						log.LockTotalTime +=				t;
						log.LockTime =						t;
					}
					
					// Stable bins are packed outside the lock: the previous pack moves to dat[0]
					// and a fresh one goes to dat[1], so the comparison checks they did not
					// change.
					for (int i = frNum ; i < iDats.Length ; i++)
					{
						if (IsBreak())
							return null;
						
						dat[0][iDats[i]] =						dat[1][iDats[i]];
						dat[1][iDats[i]] =						asPackMethod_(iDats[i]);

						if (IsBreak())
							return null;
					}

					if (IsBreak())
						return null;

					if (asPostPackMethod_ != null)
						asPostPackMethod_(dat[1]);

					if (IsBreak())
						return null;
				}

				if (IsBreak())
					return								null;

				bool result =							true;
				for (int i = 0 ; i < iDats.Length ; i++)
				{
					int ind =							iDats[i];
					// A bin matches only if both packs are non-null with equal length and equal
					// bytes, so a null pack always counts as a mismatch.
					bool sameler =						(dat[0][ind] != null && dat[1][ind] != null && dat[0][ind].Length == dat[1][ind].Length);
					if (sameler)
					{
						for (int j = 0 ; j < dat[0][ind].Length ; j++)
						{
							if (dat[0][ind][j] != dat[1][ind][j])
							{
								sameler =						false;
								break;
							}
						}
					}
					
					if (!sameler)
					{
						mDats[i]++;
						result =							false;
					}
				}
				
				if (IsBreak())
					return								null;

				if (result)
					return SetBin(dst, dat[1]);

				// Bubble sort by mismatch count, descending, moving iDats with mDats. Example:
				// counts [0,2,1] for bins [0,1,2] become [2,1,0] for bins [1,2,0], so bins 1 and 2
				// are packed under the lock on the next try.
				for (int i = 0 ; i < iDats.Length - 1 ; i++)
				{
					for (int j = iDats.Length - 1 ; j > i ; j--)
					{
						if (mDats[j - 1] < mDats[j])
						{
							int tmp =	iDats[j];
							iDats[j] =		iDats[j - 1];
							iDats[j - 1] =	tmp;
							tmp =	mDats[j];
							mDats[j] =		mDats[j - 1];
							mDats[j - 1] =	tmp;
						}
					}
				}

				if (fr)
					throw new Exception("serialize failure (full syncro)");
			}
		}

		/// <summary>
		/// Polls every 100 ms until a captured form is on top. It throws if one form or none
		/// remains and returns without waiting once cancelled.
		/// </summary>
		private void WaitSaveForm()
		{
			while (!asCancel_)
			{
				FormManagerBase fm =	IApplication.GetCurrentApp().GetFormManager();
				if (CheckSaveForm())
					return;
				if (fm.GetFormsNum() <= 1)
					throw new Exception("serialize failure (changed form)");
				JThread.Sleep(100);
			}
		}

		private bool CheckSaveForm()
		{
			try
			{
				FormManagerBase fm =				IApplication.GetCurrentApp().GetFormManager();
				FormBase top =						fm.GetTopForm();
				// Any failure while reading the form manager counts as no save form on top.
				return asForms_.Contains(top);
			}
			catch
			{
				return false;
			}
		}

		private bool IsBreak()
		{
			return asCancel_ || asRedo_;
		}

		//--------------------------------------------------------

		private void CopyProperty(Property dst, PropertyBase srcobj)
		{
			// Copies values, not wrappers: arrays are reallocated only when their lengths differ
			// and set to null when the source is null, and SecureProperty entries are unwrapped
			// with Get(). Nested pros are copied recursively into the same dst.pros indexes,
			// creating a Property where dst has none.
			if (dst == null && srcobj == null)
				return;
			if (srcobj is Property)
			{
				Property src =		(Property)srcobj;
				if (src.ints == null)
					dst.ints =	null;
				else if (dst.ints == null || src.ints.Length != dst.ints.Length)
					dst.ints =	new int[src.ints.Length];
				if (src.ints != null)
					Array.Copy(src.ints, dst.ints, src.ints.Length);
				if (src.lngs == null)
					dst.lngs =	null;
				else if (dst.lngs == null || src.lngs.Length != dst.lngs.Length)
					dst.lngs =	new long[src.lngs.Length];
				if (src.lngs != null)
					Array.Copy(src.lngs, dst.lngs, src.lngs.Length);
				if (src.strs == null)
					dst.strs =	null;
				else if (dst.strs == null || src.strs.Length != dst.strs.Length)
					dst.strs =	new string[src.strs.Length];
				if (src.strs != null)
					Array.Copy(src.strs, dst.strs, src.strs.Length);
				if (src.pros != null)
				{
					for (int i = 0 ; i < src.pros.Length ; i++)
					{
						if (src.pros[i] == null)
							dst.pros[i] =			null;
						else if (dst.pros[i] == null)
							dst.pros[i] =			new Property();
						CopyProperty(dst.pros[i], src.pros[i]);
					}
				}
			}
			if (srcobj is SecureProperty)
			{
				SecureProperty src =		(SecureProperty)srcobj;
				if (src.ints == null)
					dst.ints =	null;
				else if (dst.ints == null || src.ints.Length != dst.ints.Length)
					dst.ints =	new int[src.ints.Length];
				if (src.ints != null)
				{
					for (int i = 0 ; i < src.ints.Length ; i++)
						dst.ints[i] =	src.ints[i].Get();
				}
				if (src.lngs == null)
					dst.lngs =	null;
				else if (dst.lngs == null || src.lngs.Length != dst.lngs.Length)
					dst.lngs =	new long[src.lngs.Length];
				if (src.lngs != null)
				{
					for (int i = 0 ; i < src.lngs.Length ; i++)
						dst.lngs[i] =	src.lngs[i].Get();
				}
				if (src.strs == null)
					dst.strs =	null;
				else if (dst.strs == null || src.strs.Length != dst.strs.Length)
					dst.strs =	new string[src.strs.Length];
				if (src.strs != null)
				{
					for (int i = 0 ; i < src.strs.Length ; i++)
						dst.strs[i] =	src.strs[i].Get();
				}
				if (src.pros != null)
				{
					for (int i = 0 ; i < src.pros.Length ; i++)
					{
						if (src.pros[i] == null)
							dst.pros[i] =			null;
						else if (dst.pros[i] == null)
							dst.pros[i] =			new Property();
						CopyProperty(dst.pros[i], src.pros[i]);
					}
				}
			}
			if (srcobj is bririlin.unity.secure.XProperty)
			{
				bririlin.unity.secure.XProperty src =		(bririlin.unity.secure.XProperty)srcobj;
				if (src.ints == null)
					dst.ints =	null;
				else if (dst.ints == null || src.ints.Length != dst.ints.Length)
					dst.ints =	new int[src.ints.Length];
				if (src.ints != null)
				{
					for (int i = 0 ; i < src.ints.Length ; i++)
						dst.ints[i] =	src.ints[i];
				}
				if (src.lngs == null)
					dst.lngs =	null;
				else if (dst.lngs == null || src.lngs.Length != dst.lngs.Length)
					dst.lngs =	new long[src.lngs.Length];
				if (src.lngs != null)
				{
					for (int i = 0 ; i < src.lngs.Length ; i++)
						dst.lngs[i] =	src.lngs[i];
				}
				if (src.strs == null)
					dst.strs =	null;
				else if (dst.strs == null || src.strs.Length != dst.strs.Length)
					dst.strs =	new string[src.strs.Length];
				if (src.strs != null)
				{
					for (int i = 0 ; i < src.strs.Length ; i++)
						dst.strs[i] =	src.strs[i];
				}
				if (src.pros != null)
				{
					for (int i = 0 ; i < src.pros.Length ; i++)
					{
						if (src.pros[i] == null)
							dst.pros[i] =			null;
						else if (dst.pros[i] == null)
							dst.pros[i] =			new Property();
						CopyProperty(dst.pros[i], src.pros[i]);
					}
				}
			}
		}

		private Property SetBin(Property dst, byte[][] src)
		{
			// Copies bin references, not bytes, into dst.bins.
			Array.Copy(src, dst.bins, src.Length);
			return dst;
		}

		//--------------------------------------------------------

		public bool IsAutoSaving()
		{
			// True only while an auto-save thread exists, has not yet accepted its data, and a
			// captured form is on top.
			return (asThread_ != null && asCheckSaveForm_ && CheckSaveForm());
		}

		public void CancelAutoSave()
		{
			// Sets the stop flag, waits until AutoSaveRun clears asThread_, then clears the flag
			// so the next auto save is not cancelled at once.
			asCancel_ =	true;
			IApplication.GetCurrentApp().Wait(delegate()
			{
				return (asThread_ == null);
			}, 1L, 0L);
			asCancel_ =	false;
		}

		//--------------------------------------------------------

		protected virtual void PreSaveGame()
		{
		}

		/// <summary>
		/// This hook and PreSaveGame do nothing by default; the UI-thread path calls them around
		/// OnSaveGame, and AutoSaveRun calls them on the auto-save thread.
		/// </summary>
		protected virtual void PostSaveGame()
		{
		}
	}
}
