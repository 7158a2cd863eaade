/*
 * Collects 2D geometry into one MeshBuilder per Material and draws it layer by layer, either
 * straight through immediate-mode GL or as Unity meshes when an Offscreen is present. Each frame
 * BeginMesh clears the builders and resets depth, callers fetch builders with GetMeshBuilder and
 * set depth with SetDepth and SetDepthFront, and EndMesh retires long-idle builders and rebuilds
 * the layer list with UpdateLayerMeshes. EndAlterRender rebuilds that list but converts only
 * groups marked as changed. RenderMesh then walks the first layerMeshesNum_ LayerMesh entries,
 * sorted by layer and then by render queue.
 */
using System;
using System.Collections.Generic;
using bririlin.unity.ui;
using bririlin.unity.util;
using UnityEngine;

namespace bririlin.unity.graphics
{
	public class MeshManager
	{
		/// <summary>
		/// Same value as the divisor RenderMeshGL uses to map vertex z into GL depth.
		/// </summary>
		internal const int DEPTH_MAX = 1500000;

		internal bririlin.unity.ui.Graphics graphics_;

		internal bool dynamic_;

		internal bririlin.unity.graphics.Offscreen offscreen_;

		/// <summary>
		/// Lookup from material to its builder; sortedMeshList_ holds the same pairs ordered by
		/// RenderQueue, and both must be changed together.
		/// </summary>
		internal Dictionary<Material, bririlin.unity.graphics.MeshBuilder> meshList_ = new Dictionary<Material, bririlin.unity.graphics.MeshBuilder>();

		internal List<KeyValuePair<Material, bririlin.unity.graphics.MeshBuilder>> sortedMeshList_ = new List<KeyValuePair<Material, bririlin.unity.graphics.MeshBuilder>>();

		/// <summary>
		/// Reused pool of LayerMesh objects that only grows; only the first layerMeshesNum_ entries
		/// are valid for the current frame.
		/// </summary>
		internal List<bririlin.unity.graphics.MeshManager.LayerMesh> layerMeshes_ = new List<bririlin.unity.graphics.MeshManager.LayerMesh>();

		/// <summary>
		/// Records passed to changed groups in EndAlterRender; BeginMesh disposes and clears them.
		/// </summary>
		internal List<bririlin.unity.graphics.MeshRecord> meshRecordList_ = new List<bririlin.unity.graphics.MeshRecord>();

		/// <summary>
		/// Set when the depth buffer has 16 bits or fewer; SetDepth and GetDepthBack then scale
		/// depths by Offscreen.lowDepthScaling_.
		/// </summary>
		internal bool isLowDepth_;

		/// <summary>
		/// Smallest CurrentDepth that SetDepth has replaced since BeginMesh; SetDepthFront jumps
		/// back to it.
		/// </summary>
		internal float frontDepth_;

		/// <summary>
		/// Takes graphics, mode, offscreen and depth precision from another manager, but starts
		/// with empty builder, layer and record lists.
		/// </summary>
		public MeshManager(bririlin.unity.graphics.MeshManager meshMan)
		{
			this.graphics_ = meshMan.graphics_;
			this.dynamic_ = meshMan.dynamic_;
			this.offscreen_ = meshMan.offscreen_;
			this.isLowDepth_ = meshMan.isLowDepth_;
		}

		public MeshManager(bririlin.unity.ui.Graphics g, bririlin.unity.graphics.Offscreen offscreen = null, bool dynamic = true)
		{
			this.graphics_ = g;
			this.dynamic_ = dynamic;
			this.offscreen_ = offscreen;
			this.isLowDepth_ = g.GetDepthBits() <= 16;
		}

		internal float CurrentDepth;

		internal int CurrentDepthLayer;

		internal bool AlterStaticMesh;

		internal int layerMeshesNum_ = 0;

		internal bririlin.unity.graphics.MeshRecord meshRecord_ = null;

		public bririlin.unity.graphics.MeshBuilder GetMeshBuilder(Material material)
		{
			bririlin.unity.graphics.MeshBuilder meshBuilder;
			// New builders are added to both collections at once, so lookups and draw order stay
			// in step.
			if (!this.meshList_.TryGetValue(material, out meshBuilder))
			{
				this.meshList_[material] = meshBuilder = new bririlin.unity.graphics.MeshBuilder(this, !material.UntiColor, material);
				int renderQueue = material.RenderQueue;
				// Inserts before the first entry whose queue is equal or higher, so a newcomer
				// goes ahead of existing equals; e.g. queues [2000, 3000] plus a new 3000 gives
				// index 1, and a queue above all goes at the end.
				for (int i = 0; i < this.sortedMeshList_.Count + 1; i++)
				{
					if (i == this.sortedMeshList_.Count || renderQueue <= this.sortedMeshList_[i].Key.RenderQueue)
					{
						this.sortedMeshList_.Insert(i, new KeyValuePair<Material, bririlin.unity.graphics.MeshBuilder>(material, meshBuilder));
						break;
					}
				}
			}
			return meshBuilder;
		}

		public void BeginMesh()
		{
			// Runs first so that builders for disposed materials or images are never reset or
			// drawn.
			this.RemoveInvalidMeshes();
			foreach (KeyValuePair<Material, bririlin.unity.graphics.MeshBuilder> current in this.meshList_)
			{
				current.Value.Reset();
			}
			for (int i = 0; i < this.meshRecordList_.Count; i++)
			{
				this.meshRecordList_[i].Dispose();
			}
			this.meshRecordList_.Clear();
			// CurrentDepth and frontDepth_ start at the same value, so the first SetDepth cannot
			// pull frontDepth_ below it.
			int num = 1498976;
			this.CurrentDepth = (float)num;
			this.CurrentDepthLayer = 0;
			this.frontDepth_ = (float)num;
		}

		public void EndMesh()
		{
			this.AlterStaticMesh = false;
			bririlin.unity.form.FormManagerBase formManager = IApplication.GetCurrentApp().GetFormManager();
			// Idle builders are only counted and retired while the top form reports
			// CheckMainWindow.
			if (formManager != null && formManager.GetTopForm() != null && formManager.GetTopForm().CheckMainWindow())
			{
				List<KeyValuePair<Material, bririlin.unity.graphics.MeshBuilder>> list = null;
				foreach (KeyValuePair<Material, bririlin.unity.graphics.MeshBuilder> current in this.meshList_)
				{
					if (current.Value.GetTriangleCount() == 0)
					{
						current.Value.emptyFrames++;
						// A builder is retired on exactly its 100th empty frame in a row; any
						// frame with triangles resets the count.
						if (current.Value.emptyFrames == 100)
						{
							// Retirees are gathered first because removing from meshList_ while
							// enumerating it would throw.
							if (list == null)
							{
								list = new List<KeyValuePair<Material, bririlin.unity.graphics.MeshBuilder>>();
							}
							list.Add(current);
						}
					}
					else
					{
						current.Value.emptyFrames = 0;
					}
				}
				if (list != null)
				{
					foreach (KeyValuePair<Material, bririlin.unity.graphics.MeshBuilder> current2 in list)
					{
						current2.Value.Dispose();
						this.meshList_.Remove(current2.Key);
						for (int i = this.sortedMeshList_.Count - 1; i >= 0; i--)
						{
							if (this.sortedMeshList_[i].Key == current2.Key)
							{
								this.sortedMeshList_.RemoveAt(i);
							}
						}
					}
				}
			}
			// Runs whether or not builders were retired, so RenderMesh always sees this frame's
			// layer list.
			this.UpdateLayerMeshes();
		}

		public void RenderMesh(Matrix4x4 matrix)
		{
			if (this.offscreen_ == null)
			{
				this.RenderMeshGL(matrix);
				return;
			}
			// Entries are sorted by Queue, so equal layers sit together and GLClear runs only
			// where the layer number changes.
			for (int i = 0; i < this.layerMeshesNum_; i++)
			{
				if (i != 0 && this.layerMeshes_[i - 1].Layer.layer != this.layerMeshes_[i].Layer.layer)
				{
					this.graphics_.GLClear(true, false, false, -1);
				}
				bririlin.unity.graphics.MeshBuilder.Layer layer = this.layerMeshes_[i].Layer;
				Material material = this.layerMeshes_[i].Material;
				// SetPass is issued once per entry, and only if at least one of its groups has
				// indices.
				bool flag = false;
				foreach (bririlin.unity.graphics.MeshBuilder.Group current in layer.groups)
				{
					if (current.indexCount > 0)
					{
						if (!flag)
						{
							material.NotAccessFrame = 0;
							material.SetPass(0);
							flag = true;
						}
						UnityEngine.Graphics.DrawMeshNow(current.mesh, matrix);
						if (Log.IsLoggingDrawCall)
						{
							Log.AddLogDrawCall(material, 1);
						}
					}
				}
			}
		}

		private void RenderMeshGL(Matrix4x4 matrix)
		{
			// The pixel matrix makes vertex x and y screen pixels across the full-screen viewport.
			GL.PushMatrix();
			GL.LoadPixelMatrix();
			GL.Viewport(new Rect(0f, 0f, (float)Screen.width, (float)Screen.height));
			for (int i = 0; i < this.layerMeshesNum_; i++)
			{
				if (i != 0 && this.layerMeshes_[i - 1].Layer.layer != this.layerMeshes_[i].Layer.layer)
				{
					this.graphics_.GLClear(true, false, false, -1);
				}
				bririlin.unity.graphics.MeshBuilder.Layer layer = this.layerMeshes_[i].Layer;
				Material material = this.layerMeshes_[i].Material;
				bool flag = false;
				foreach (bririlin.unity.graphics.MeshBuilder.Group current in layer.groups)
				{
					if (current.indexCount > 0)
					{
						if (!flag)
						{
							material.NotAccessFrame = 0;
							material.SetPass(0);
							flag = true;
						}
						GL.Begin(GL.TRIANGLES);
						for (int j = 0; j < current.indexCount; j++)
						{
							int num = current.indicies[j];
							if (current.vertexColor)
							{
								GL.Color(current.colors[num]);
							}
							GL.TexCoord2(current.texcoords[num].x, current.texcoords[num].y);
							// Maps z onto a small negative range: z 1500000 gives -99.9 and z 0
							// gives 0.
							GL.Vertex3(current.verticies[num].x, current.verticies[num].y, current.verticies[num].z * -99.9f / 1500000f);
						}
						GL.End();
						if (Log.IsLoggingDrawCall)
						{
							Log.AddLogDrawCall(material, 1);
						}
					}
				}
			}
			GL.PopMatrix();
		}

		public void RemoveInvalidMeshes()
		{
			List<Material> list = null;
			// Walks backward so RemoveAt(i) does not shift entries still to be visited.
			for (int i = this.sortedMeshList_.Count - 1; i >= 0; i--)
			{
				KeyValuePair<Material, bririlin.unity.graphics.MeshBuilder> keyValuePair = this.sortedMeshList_[i];
				bririlin.unity.ui.Image image = keyValuePair.Key.GetImage();
				if (keyValuePair.Key.IsDisposed || (image != null && image.IsDisposed))
				{
					keyValuePair.Value.Dispose();
					if (list == null)
					{
						list = new List<Material>();
					}
					list.Add(keyValuePair.Key);
					// Drops this material's entries from the live part of layerMeshes_ too, so
					// RenderMesh cannot reach a disposed material before the next rebuild.
					for (int j = this.layerMeshesNum_ - 1; j >= 0; j--)
					{
						if (this.layerMeshes_[j].Material == keyValuePair.Key)
						{
							this.layerMeshes_.RemoveAt(j);
							this.layerMeshesNum_--;
						}
					}
					this.sortedMeshList_.RemoveAt(i);
				}
			}
			if (list != null)
			{
				foreach (Material current in list)
				{
					this.meshList_.Remove(current);
				}
			}
		}

		/// <summary>
		/// Reports whether any material, or its image, is disposed, without removing anything.
		/// </summary>
		public bool CheckBrokenMesh()
		{
			foreach (KeyValuePair<Material, bririlin.unity.graphics.MeshBuilder> current in this.meshList_)
			{
				Material key = current.Key;
				if (key.IsDisposed || (key.GetImage() != null && key.GetImage().IsDisposed))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Larger depth gives smaller CurrentDepth; e.g. depth 100 gives 749900, and with back it
		/// becomes 100 - 750000 = -749900, giving 1499900. In low-depth mode GetDepthBack divides
		/// by the scaling that is then multiplied back, so the back offset stays near -750000 after
		/// scaling.
		/// </summary>
		public void SetDepth(int depth, bool back = false)
		{
			int num = depth;
			if (back)
			{
				num += this.GetDepthBack();
			}
			if (this.isLowDepth_)
			{
				num = (int)((float)num * Offscreen.lowDepthScaling_);
			}
			depth = 750000 - num;
			// Remembers the smallest depth replaced so far; SetDepthFront can return to it.
			if (this.CurrentDepth < this.frontDepth_)
			{
				this.frontDepth_ = this.CurrentDepth;
			}
			this.CurrentDepth = (float)depth;
		}

		public void SetDepthLayer(int layer)
		{
			this.CurrentDepthLayer = layer;
		}

		public int GetDepthLayer()
		{
			return this.CurrentDepthLayer;
		}

		public int GetDepthBack()
		{
			int num = -750000;
			if (this.isLowDepth_)
			{
				num = (int)((float)num / Offscreen.lowDepthScaling_);
			}
			return num;
		}

		public int GetDepthMin()
		{
			int num = -749999;
			return num;
		}

		public int GetDepthMax()
		{
			int num = 750000;
			return num;
		}

		/// <summary>
		/// Moves CurrentDepth back to frontDepth_ only when that is smaller.
		/// </summary>
		public void SetDepthFront()
		{
			if (this.frontDepth_ < this.CurrentDepth)
			{
				this.CurrentDepth = this.frontDepth_;
			}
		}

		public void Clear()
		{
			foreach (KeyValuePair<Material, bririlin.unity.graphics.MeshBuilder> current in this.meshList_)
			{
				if (current.Value.GetTriangleCount() > 0)
				{
					current.Value.Dispose();
				}
			}
			this.meshList_.Clear();
			this.sortedMeshList_.Clear();
			this.layerMeshesNum_ = 0;
		}

		public bool IsDynamic()
		{
			return this.dynamic_;
		}

		public bririlin.unity.ui.Graphics GetGraphics()
		{
			return this.graphics_;
		}

		public void UpdateLayerMeshes()
		{
			// The layer range tells whether any sort is needed.
			int minLayer = int.MaxValue;
			int maxLayer = int.MinValue;
			this.layerMeshesNum_ = 0;
			foreach (KeyValuePair<Material, bririlin.unity.graphics.MeshBuilder> entry in this.sortedMeshList_)
			{
				bririlin.unity.graphics.MeshBuilder builder = entry.Value;
				foreach (bririlin.unity.graphics.MeshBuilder.Layer layer in builder.layers.Values)
				{
					int indexCount = 0;
					foreach (bririlin.unity.graphics.MeshBuilder.Group group in layer.groups)
					{
						indexCount += group.indexCount;
					}
					if (indexCount > 0)
					{
						if (layer.layer < minLayer)
						{
							minLayer = layer.layer;
						}
						if (layer.layer > maxLayer)
						{
							maxLayer = layer.layer;
						}
						// Grows the pool only when every existing LayerMesh is already in use.
						if (this.layerMeshesNum_ >= this.layerMeshes_.Count)
						{
							this.layerMeshes_.Add(new bririlin.unity.graphics.MeshManager.LayerMesh());
						}
						// Without an offscreen, RenderMeshGL reads the group arrays directly and
						// needs no Unity mesh.
						if (this.offscreen_ != null)
						{
							foreach (bririlin.unity.graphics.MeshBuilder.Group group in layer.groups)
							{
								if (group.indexCount > 0)
								{
									group.mesh = builder.ConvertMesh(group);
									// Optimize is called through reflection, and only when this
									// version check fails.
									if (!UnityUtil.CheckUnityVersion("5.6.4"))
									{
										ReflectionUtil.Invoke(group.mesh, "Optimize", null);
									}
									group.mesh.RecalculateBounds();
								}
							}
						}
						this.layerMeshes_[this.layerMeshesNum_].Init(entry.Key, layer);
						this.layerMeshesNum_++;
					}
				}
			}
			// When every entry shares one layer, sortedMeshList_ already gives RenderQueue order,
			// which is also Queue order, so sorting is skipped.
			if (this.layerMeshesNum_ > 0 && minLayer != maxLayer)
			{
				this.QuickSort(this.layerMeshes_, 0, this.layerMeshesNum_ - 1);
			}
		}

		/// <summary>
		/// Like UpdateLayerMeshes, but each changed group first applies UpdateRemoveMesh with the
		/// current records, and only changed groups are converted into new Unity meshes; unchanged
		/// groups keep their meshes.
		/// </summary>
		internal void EndAlterRender()
		{
			int minLayer = int.MaxValue;
			int maxLayer = int.MinValue;
			this.AlterStaticMesh = false;
			this.layerMeshesNum_ = 0;
			foreach (KeyValuePair<Material, bririlin.unity.graphics.MeshBuilder> entry in this.sortedMeshList_)
			{
				bririlin.unity.graphics.MeshBuilder builder = entry.Value;
				foreach (bririlin.unity.graphics.MeshBuilder.Layer layer in builder.layers.Values)
				{
					int indexCount = 0;
					foreach (bririlin.unity.graphics.MeshBuilder.Group group in layer.groups)
					{
						if (group.change)
						{
							group.UpdateRemoveMesh(this.meshRecordList_);
						}
						indexCount += group.indexCount;
					}
					if (indexCount > 0)
					{
						if (layer.layer < minLayer)
						{
							minLayer = layer.layer;
						}
						if (layer.layer > maxLayer)
						{
							maxLayer = layer.layer;
						}
						if (this.layerMeshesNum_ >= this.layerMeshes_.Count)
						{
							this.layerMeshes_.Add(new bririlin.unity.graphics.MeshManager.LayerMesh());
						}
						if (this.offscreen_ != null)
						{
							foreach (bririlin.unity.graphics.MeshBuilder.Group group in layer.groups)
							{
								if (group.indexCount > 0 && group.change)
								{
									group.mesh = builder.ConvertMesh(group);
									if (!UnityUtil.CheckUnityVersion("5.6.4"))
									{
										ReflectionUtil.Invoke(group.mesh, "Optimize", null);
									}
									group.mesh.RecalculateBounds();
								}
							}
						}
						this.layerMeshes_[this.layerMeshesNum_].Init(entry.Key, layer);
						this.layerMeshesNum_++;
					}
				}
			}
			if (this.layerMeshesNum_ > 0 && minLayer != maxLayer)
			{
				this.QuickSort(this.layerMeshes_, 0, this.layerMeshesNum_ - 1);
			}
		}

		/// <summary>
		/// Sorts the range by Queue. Ranges whose keys are all equal stop at Pivot's -1, so
		/// recursion ends on runs of equal keys as well as on single items.
		/// </summary>
		private void QuickSort(List<bririlin.unity.graphics.MeshManager.LayerMesh> a, int i, int j)
		{
			if (i == j)
			{
				return;
			}
			int pivot = this.Pivot(a, i, j);
			if (pivot != -1)
			{
				int split = this.Partition(a, i, j, a[pivot].Queue);
				this.QuickSort(a, i, split - 1);
				this.QuickSort(a, split, j);
			}
		}

		/// <summary>
		/// Finds the first entry whose Queue differs from a[i] and picks the larger of the two as
		/// pivot; e.g. queues [3, 1, 3] give index 0 and key 3.
		/// </summary>
		private int Pivot(List<bririlin.unity.graphics.MeshManager.LayerMesh> a, int i, int j)
		{
			int num = i + 1;
			while (num <= j && a[i].Queue == a[num].Queue)
			{
				num++;
			}
			if (num > j)
			{
				return -1;
			}
			if (a[i].Queue >= a[num].Queue)
			{
				return i;
			}
			return num;
		}

		/// <summary>
		/// Moves keys below x to the front and returns where keys of x or more begin; e.g. [3, 1,
		/// 3] with x 3 swaps items 0 and 1 into [1, 3, 3] and returns 1.
		/// </summary>
		private int Partition(List<bririlin.unity.graphics.MeshManager.LayerMesh> a, int i, int j, int x)
		{
			int num = i;
			for (int k = j; num <= k; num++, k--)
			{
				while (num <= j && a[num].Queue < x)
				{
					num++;
				}
				while (k >= i && a[k].Queue >= x)
				{
					k--;
				}
				if (num > k)
				{
					break;
				}
				bririlin.unity.graphics.MeshManager.LayerMesh value = a[num];
				a[num] = a[k];
				a[k] = value;
			}
			return num;
		}

		internal class LayerMesh
		{
			public Material Material;

			public bririlin.unity.graphics.MeshBuilder.Layer Layer;

			public int Queue;

			public void Init(Material material, bririlin.unity.graphics.MeshBuilder.Layer layer)
			{
				this.Material = material;
				this.Layer = layer;
				// Layer outranks render queue while RenderQueue stays under 100000; e.g. layer 2
				// with queue 3000 gives 203000.
				this.Queue = layer.layer * 100000 + this.Material.RenderQueue;
			}
		}
	}
}
