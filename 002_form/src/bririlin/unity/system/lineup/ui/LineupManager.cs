/*
 * Chooses which house-ad banners to show. Start refreshes the compressed list from the server and
 * keeps it, with its update time, in lineup preferences. It parses the list into lineupList_ for
 * the device language, then draws num distinct entries by weighted random pick, loading each
 * banner image, and stores them in showLineups_. showCount_ records per game ID how often each
 * entry was shown; Load and Write convert it to and from bytes. GetLineups loads the list without
 * the server call or the draw. instance_ is not assigned in this class.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using bririlin.common.cfg;
using bririlin.unity.io;
using bririlin.unity.native;
using bririlin.unity.ui;
using bririlin.unity.util;
using bririlin.unity.system;
using bririlin.unity.system.lineup.ui;

using java.io;
using java.lang;
using java.util;

namespace bririlin.unity.system.lineup.ui
{
	public class LineupManager {
		protected static LineupManager instance_;
		
		private string appliLinkUrl_;
		private LineupData[] lineupList_ = new LineupData[0];
		/// <summary>
		/// Indexed by game ID, not by list position.
		/// </summary>
		private int[] showCount_ = new int[0];
		/// <summary>
		/// Holds the last successful draw; a short draw leaves it unchanged.
		/// </summary>
		protected LineupData[] showLineups_ = new LineupData[0];
		
		protected LineupManager() {
		}
		
		public static LineupManager GetInstance() {
			return instance_;
		}
		
		public void Init() {
		}
		
		/// <summary>
		/// Reads a 16-bit count, then one byte per game, which is the format Write produces. It
		/// replaces showCount_ whole, and any read failure reaches the caller after the stream is
		/// closed.
		/// </summary>
		public void Load(byte[] data) {
			ByteArrayInputStream stream = null;
			try {
				stream = new ByteArrayInputStream(data);
				int length = StreamUtil.ReadShort(stream);
				showCount_ = new int[length];
				for (int i = 0; i < showCount_.Length; i++) {
					showCount_[i] = StreamUtil.ReadByte(stream);
				}
			} finally {
				if (stream != null) {
					stream.Close();
				}
				stream = null;
			}
		}
		
		/// <summary>
		/// The casts keep only the low 8 bits of each count (300 is stored as 44), and the length
		/// is written as a short.
		/// </summary>
		public byte[] Write() {
			ByteArrayOutputStream stream = null;
			
			try {
				stream = new ByteArrayOutputStream();
				StreamUtil.WriteShort(stream, (short)showCount_.Length);
				for (int i = 0; i < showCount_.Length; i++) {
					StreamUtil.WriteByte(stream, (byte)showCount_[i]);
				}
				return stream.ToByteArray();
			} finally {
				if (stream != null) {
					stream.Close();
				}
				stream = null;
			}
		}
		
		// 同じゲームIDのうちで、言語を取得して登録する。
		private void LoadLineupList(byte[] data) {
			
			try {
				// After expanding, each UTF-8 line holds a game ID followed by one tab-separated
				// entry per language index.
				data = Compressor.Expand(data);
				Vector vector = new Vector();
				
				string[] lines = StringUtil.Split(JString.New(data, "UTF-8"), "\n");
				LineupData[][] array = new LineupData[lines.Length][];
				
				// 言語別のリスト読み込み
				for (int i = 0; i < lines.Length; i++) {
					string[] values = StringUtil.Split(lines[i], "\t");
					
					int gameId = JInteger.ParseInt(values[0]);
					LineupData[] list = new LineupData[values.Length - 1];
					for (int j = 1; j < values.Length; j++) {
						LineupData data2 = new LineupData();
						data2.Load(gameId, values[j]);
						if (data2.url_.IndexOf("http://") == -1) {
							data2.url_ = StringUtil.Replace(appliLinkUrl_, data2.url_);
						}
						
						// A zero-weight entry leaves a null slot, which the language pick skips.
						if (data2.GetRatio() > 0) {
							list[j - 1] = data2;
						}
					}
					array[i] = list;
					
				}
				
				// 端末で使われている言語別リストを取得して登録
				int lang = Language.Get();
				
				// もし登録されていない場合は別言語のものを入れる（例えば日本語しかない場合その他の言語でも日本語リスト）。
				for (int i = lang; i >= 0; i--) {
					// Starts at the device language index and walks down to 0, collecting every
					// game's entry at that index; the first index that yields anything wins. For
					// example, with language 2 and only index 0 filled, index 0's entries are
					// used. Languages are never mixed.
					for (int j = 0; j < array.Length; j++) {
						if (array[j] == null) {
							continue;
						}
						if (i < array[j].Length) {
							if (array[j][i] != null) {
								vector.AddElement(array[j][i]);
							}
						}
					}
					if (vector.Size() > 0) {
						break;
					}
				}
				
				lineupList_ = new LineupData[vector.Size()];
				for (int i = 0; i < lineupList_.Length; i++) {
					lineupList_[i] = (LineupData)vector.ElementAt(i);
				}
			} catch (Exception e) {
				// lineupList_ is replaced only after parsing and picking finish, so an earlier
				// failure keeps the previous list.
				if (Config.PRINT) Log.Info(e);
			}
		}
		
		/// <summary>
		/// Does nothing without the lineup.dat archive in storage. If fewer than num banners can be
		/// shown, nothing is published.
		/// </summary>
		public void Start(int num) {
			BririlinBase bririlin = BririlinBase.GetInstance();
			
			string packageName = IApplication.GetCurrentApp().GetPackageName();
			int pos = packageName.LastIndexOf('.');
			if (pos != -1) {
				packageName = StringEx.SubstringJ(packageName, pos + 1);
			}
			appliLinkUrl_ = "market://details?id=<0>" + 
							"&referrer=utm_source%3Dappli%26utm_medium%3Dhouse_ad%26utm_content%3D" + packageName + "_title%26utm_campaign%3Dbanner";
			
			// 開発サーバーから取得する際にやり取りするもの。
			string k_update = "update.txt";
			string k_list = "list.bin";
			
			JarInflater inflater = null;
			try {
				byte[] data = Storage.Read(3, false, "lineup.dat");
				if (data != null) {
					inflater = new JarInflater(data);
					
					string updateTime = string.Empty;
					try {
						byte[] data2 = GetPreferences(k_update);
						if (data2 != null) {
							updateTime = JString.New(data2);
						}
					} catch (Exception e) {
						if (Config.PRINT) Log.Info(e);
					}
					// 保存していない場合は、Jarから取得する。
					if (updateTime.Length <= 0 && inflater.Exist(k_update)) {
						try {
							updateTime = JString.New(inflater.GetData(k_update));
						} catch (Exception e) {
							if (Config.PRINT) Log.Info(e);
						}
					}
					
					try {
						// リストを取得
						byte[][] datum = bririlin.ConnectLineupList(updateTime);
						// A non-null reply holds the new list at [0] and its update time at [1].
						// Saving both means the next call sends the newer time.
						if (datum != null) {
							// サーバーから取得したデータを保存
							PutPreferences(k_list, datum[0]);
							PutPreferences(k_update, datum[1]);

							// Editor only: mirrors the fetched data into a resource folder three
							// levels above the data path. list.bin is rewritten only when its
							// bytes differ.
							if (Config.UNITY_EDITOR) {
								IApplication.GetCurrentApp().RunOnUiThread(new System.Threading.ThreadStart(delegate {
									string path = System.IO.Path.GetDirectoryName(System.IO.Path.GetDirectoryName(System.IO.Path.GetDirectoryName(UnityEngine.Application.dataPath))) + "/Resource/903res/lineup";
									if (System.IO.Directory.Exists(path)) {
										string lpath = path + "/" + k_list;
										bool write = true;
										if (System.IO.File.Exists(lpath)) {
											byte[] data2 = System.IO.File.ReadAllBytes(lpath);
											// write stays true unless the lengths match and every
											// byte up to the last one is equal; two empty arrays
											// still count as different.
											if (datum[0].Length == data2.Length) {
												for (int i = 0; i < data2.Length; i++) {
													if (datum[0][i] == data2[i]) {
														if (i == data2.Length - 1) {
															write = false;
														}
													} else {
														break;
													}
												}
											}
										}
										if (write) {
											System.IO.File.WriteAllBytes(lpath, datum[0]);
											Log.Info("<color=#00FFFF>[COPY] " + lpath + "</color>");
										}
										System.IO.File.WriteAllBytes(path + "/" + k_update, datum[1]);
									}
								}), true);
							}
						}
					} catch (Exception e) {
						if (Config.PRINT) Log.Info(e);
					}
					byte[] listData = null;
					
					try {
						listData = GetPreferences(k_list);
					} catch (Exception e) {
						if (Config.PRINT) Log.Info(e);
					}
					// Preferences come before the archive copy. With neither, Start returns and
					// keeps the previous draw.
					if (listData == null) {
						try {
							listData = inflater.GetData("list.bin");
						} catch (Exception e) {
							if (Config.PRINT) Log.Info(e);
						}
					}
					if (listData == null) {
						return;
					}
					LoadLineupList(listData);
					
					// Editor only: gathers the image names of every entry, whatever its language
					// or weight, and downloads the ones missing from the folder. A failed download
					// only logs a message.
					if (Config.UNITY_EDITOR) {
						List<string> dnL = (List<string>)IApplication.GetCurrentApp().RunOnUiThread(delegate {
							List<string> l = new List<string>();
							List<string> lL = new List<string>();
							byte[] listData2 = Compressor.Expand(listData);
							string[] lines = StringUtil.Split(JString.New(listData2, "UTF-8"), "\n");
							for (int i = 0; i < lines.Length; i++) {
								string[] values = StringUtil.Split(lines[i], "\t");
								int gameId = JInteger.ParseInt(values[0]);
								for (int j = 1; j < values.Length; j++) {
									LineupData data2 = new LineupData();
									data2.Load(gameId, values[j]);
									lL.Add(data2.GetFileName());
								}
							}
							string path = System.IO.Path.GetDirectoryName(System.IO.Path.GetDirectoryName(System.IO.Path.GetDirectoryName(UnityEngine.Application.dataPath))) + "/Resource/903res/lineup";
							if (System.IO.Directory.Exists(path)) {
								for (int i = 0; i < lL.Count; i++) {
									string fullPath = path + "/" + lL[i];
									if (System.IO.File.Exists(fullPath)) {
										// 存在する場合には無視。
										continue;
									}
									if (!l.Contains(fullPath)) {
										l.Add(fullPath);
									}
								}
							}
							return l;
						}, true);
						
						if (dnL.Count > 0) {
							foreach (string dn in dnL) {
								try {
									byte[][] datum = bririlin.ConnectLineupImage(System.IO.Path.GetFileName(dn));
									if (datum != null) {
										System.IO.File.WriteAllBytes(dn, datum[0]);
									}
								} catch (Exception) {
									Log.Info("<color=#FF0000>ラインナップの画像【" + System.IO.Path.GetFileName(dn) + "】が開発サーバーに上がっていません。</color>");
								}
							}
						}
					}

					// newしないとバグるのでNewする。appliListの数よりも多くなるので自前でnewをするならちゃんと下に修正を加える必要がある。
					int gameId2 = 0;
					// Grows showCount_ so that showCount_[gameId_] is in range for every listed
					// game, copying the old counts. For example, IDs up to 40 with 12 stored
					// counts give 41 slots.
					for (int i = 0; i < lineupList_.Length; i++) {
						if (gameId2 < lineupList_[i].gameId_) {
							gameId2 = lineupList_[i].gameId_;
						}
					}
					int length = gameId2 + 1;
					if (length < showCount_.Length) {
						length = showCount_.Length;
					}
					int[] list = new int[length];
					if (showCount_.Length > 0) {
						JSystem.Arraycopy(showCount_, 0, list, 0, showCount_.Length);
					}
					showCount_ = list;

					int[] ratios = new int[lineupList_.Length];
					
					for (int i = 0; i < lineupList_.Length; i++) {
						LineupData data2 = lineupList_[i];
						ratios[i] = data2.GetRatio();
						// priorityが1以上なら1回は必ず表示、段階的に0になってくればいずれは表示

						if (showCount_[data2.gameId_] == 0 && data2.GetPriority() > 0) {
							// This bonus dwarfs normal weights, so a never-shown priority entry is
							// almost always drawn first.
							ratios[i] += 10000000;
						}
						if (data2.gameId_ == Config.PID && !Config.TRIAL_VERSION) {
							ratios[i] = 0;
						}
					}
					
					JRandom random = new JRandom();
					random.SetSeed(JSystem.CurrentTimeMillis());
					
					int sum;
					
					Vector v1 = new Vector();
					// Draw without repeats. The weights are summed, randnum is taken in [0, sum),
					// and the first index whose running total exceeds it wins. With weights {30,
					// 0, 70} and randnum 45, the totals are 30, 30 and 100, so index 2 is picked.
					// The weight is then zeroed.
					while (v1.Size() < num) {
						LineupData data2 = null;
						sum = 0;
						for (int i = 0; i < ratios.Length; i++) {
							sum += ratios[i];
						}
						if (sum <= 0) {
							break;
						}
						int randnum = random.NextInt(sum);
						
						pos = -1;
						sum = 0;
						for (int i = 0; i < ratios.Length; i++) {
							sum += ratios[i];
							if (randnum < sum) {
								pos = i;
								break;
							}
						}
						if (pos == -1) {
							break;
						}
						
						data2 = lineupList_[pos];
						try {
							#region ラインナップ画像をロードする
							string name = data2.GetFileName();
							// Image sources are tried in order: archive, saved preferences, then a
							// server download that is also saved.
							if (inflater.Exist(name)) {
								data2.image_ = Image.Load(inflater.GetData(name), Image.Format.Default);
							} else if (ExistPreferences(name)) {
								data2.image_ = Image.Load(GetPreferences(name), Image.Format.Default);
							} else {
								// 取得してみる
								byte[][] datum = bririlin.ConnectLineupImage(name);
								if (datum.Length > 0) {
									PutPreferences(name, datum[0]);
									data2.image_ = Image.Load(datum[0], Image.Format.Default);
								}
							}
							#endregion
						} catch (Exception e) {
							if (Config.PRINT) Log.Info(e);
						}

						#region 表示の良し悪しをチェックする
						// An entry without an image is dropped, but its weight is still zeroed so
						// it is not drawn again.
						if (data2.image_ != null) {
							v1.AddElement(data2);
						}
						#endregion
						
						ratios[pos] = 0;
					}

					// Failure disposes images across the whole list and leaves showLineups_ and
					// showCount_ untouched.
					if (v1.Size() < num) {
						// 指定数の広告が表示されないとゲームを進行されてしまうので消去してやり直しをする。
						UnloadImage();
						return;
					}
					
					// Each shown game's count rises by one, which removes its first-show bonus
					// next time.
					showLineups_ = new LineupData[num];
					for (int i = 0; i < showLineups_.Length; i++) {
						showLineups_[i] = (LineupData)v1.ElementAt(i);
						int gameId = showLineups_[i].gameId_;
						if (gameId < showCount_.Length) {
							showCount_[gameId]++;
						}
					}
				}
			} catch (Exception e) {
				if (Config.PRINT) Log.Info(e);
			} finally {
				if (inflater != null) {
					inflater.Close();
				}
				inflater = null;
			}
		}
		
		/// <summary>
		/// Entries in showLineups_ are the same objects, so their images are disposed too.
		/// </summary>
		public void UnloadImage() {
			if (lineupList_ == null) {
				return;
			}
			for (int i = 0; i < lineupList_.Length; i++) {
				if (lineupList_[i] != null && lineupList_[i].image_ != null) {
					lineupList_[i].image_.Dispose();
					lineupList_[i].image_ = null;
				}
			}
		}
		
		public bool CheckShowableLineup() {
			return showLineups_.Length > 0;
		}
		
		public LineupData[] GetShowableLineups() {
			return showLineups_;
		}
		
		/// <summary>
		/// Returns the cached list when it is non-empty. Otherwise it loads the list from
		/// preferences or the archive, with no server call and no images. It returns null when
		/// neither source has data.
		/// </summary>
		public LineupData[] GetLineups() {
			if (lineupList_ != null && lineupList_.Length > 0) {
				return lineupList_;
			}
			BririlinBase bririlin = BririlinBase.GetInstance();
			
			string packageName = IApplication.GetCurrentApp().GetPackageName();
			int pos = packageName.LastIndexOf('.');
			if (pos != -1) {
				packageName = StringEx.SubstringJ(packageName, pos + 1);
			}
			appliLinkUrl_ = "market://details?id=<0>" + 
							"&referrer=utm_source%3Dappli%26utm_medium%3Dhouse_ad%26utm_content%3D" + packageName + "_title%26utm_campaign%3Dbanner";
			
			string k_list = "list.bin";
			JarInflater inflater = null;
			try {
				byte[] data = Storage.Read(3, false, "lineup.dat");
				if (data != null) {
					inflater = new JarInflater(data);
					
					byte[] data2 = null;
					
					try {
						data2 = GetPreferences(k_list);
					} catch (Exception e) {
						if (Config.PRINT) Log.Info(e);
					}
					if (data2 == null) {
						try {
							data2 = inflater.GetData("list.bin");
						} catch (Exception e) {
							if (Config.PRINT) Log.Info(e);
						}
					}
					if (data2 == null) {
						return null;
					}
					LoadLineupList(data2);
				}
			} catch (Exception e) {
				if (Config.PRINT) Log.Info(e);
			} finally {
				if (inflater != null) {
					inflater.Close();
				}
				inflater = null;
			}
			return lineupList_;
		}
		
		/// <summary>
		/// Keys are stored under the lineup/ prefix in storage 1, which the three helpers share.
		/// </summary>
		internal static void PutPreferences(string key, byte[] data) {
            IApplication app = IApplication.GetCurrentApp();
			key = "lineup/" + key;
			// nullの場合には保存されたことになってしまう。
			if (data == null) {
				data = new byte[0];
			}
			// 標準設定に保存
			Storage.Write(1, true, key, data);
		}
		
		internal static byte[] GetPreferences(string key) {
			IApplication app = IApplication.GetCurrentApp();
			key = "lineup/" + key;
			// 標準設定から取得
			return Storage.Read(1, true, key);
		}

		internal static bool ExistPreferences(string key) {
			IApplication app = IApplication.GetCurrentApp();
			key = "lineup/" + key;
			Storage storage = Storage.Open(1, true);
			try {
				return storage.Exists(key);
			} finally {
				storage.Close();
			}
		}
	}
}
