/*
 * Keeps the list of live touch effects and a pool of every TouchEffect ever created. AddEffect
 * takes a pooled object that is not currently live, or makes a new one, then initialises it and
 * appends it. Frame removes effects whose lifetime has ended, and the Remove methods drop them by
 * surface, id or component. Removed effects stay in the pool for reuse, so a reference returned by
 * AddEffect can later be reinitialised for another effect.
 */
using System;
using bririlin.unity.surface;
using bririlin.unity.ui;
using bririlin.unity.util;
using bririlin.common.cfg;

namespace surface
{
	public class TouchEffectManager
	{
		internal static TouchEffectManager instance_;
		
		public FastVector<TouchEffect> effects = new FastVector<TouchEffect>();
		/// <summary>
		/// Holds every effect ever created; an entry is free when effects does not contain it.
		/// </summary>
		private FastVector<TouchEffect> effectsBuffer_ = new FastVector<TouchEffect>(); 

		//**************************************************
		//******** method ********
		private TouchEffectManager(){}
		
		public static TouchEffectManager GetInstance()
		{
			if(instance_ != null)
			{
				return instance_;
			}
			
			instance_ = new TouchEffectManager();
			return instance_;
		}
		
		public void Add(TouchEffect effect)
		{
			effects.Add(effect);
		}
		
		public void Frame()
		{
			// Iterating backward keeps indexes valid while elements are removed.
			for(int i = effects.Size() - 1;i >= 0;i--)
			{
				bool terminate = effects.ElementAt(i).Frame();
				if(terminate)
				{
					effects.RemoveElementAt(i);
				}
			}
		}
		
		public void Draw(Graphics g)
		{
			for(int i = 0;i < effects.Size();i++)
			{
				// A failure in one effect is logged when printing is enabled and does not stop the
				// rest from drawing.
				try
				{
					effects.ElementAt(i).Draw(g);
				}catch(Exception e)
				{
					// エフェクトの描画で失敗するケースがあるので、
					// ゲーム停止を回避するため例外を吐き出して続行する
					if(Config.PRINT)
					{
						Log.Info(e);
					}
				}
			}
		}

		public void Clear()
		{
			for(int i = effects.Size() - 1;i >= 0;i--)
			{
				RemoveEffect(i);
			}
			effects.RemoveAllElementsKeep();
		}
		
		public void RemoveEffect(TouchEffect effect)
		{
			effects.RemoveElement(effect);
		}
		
		public void RemoveEffect(int index)
		{
			effects.RemoveElementAt(index);
		}
		
		public void RemoveSurface(SurfaceBase surface)
		{
			for(int i = effects.Size() - 1;i >= 0;i--)
			{
				if(effects.ElementAt(i).surface_ == surface)
				{
					RemoveEffect(i);
				}
			}
		}
		
		public void RemoveId(int id)
		{
			for(int i = effects.Size() - 1;i >= 0;i--)
			{
				if(effects.ElementAt(i).id_ == id)
				{
					RemoveEffect(i);
				}
			}
		}
		
		public void RemoveComponentId(SurfaceBase surface, int componentId)
		{
			for(int i = effects.Size() - 1;i >= 0;i--)
			{
				TouchEffect e = effects.ElementAt(i);
				if(e.surface_ == surface)
				{
					// Matches by the id that TouchComponent.GetId extracts from the stored key,
					// while RemoveComponentKey needs the whole key to match.
					if(TouchComponent.GetId(e.key_) == componentId)
					{
						RemoveEffect(i);
					}
				}
			}
		}
		
		public void RemoveComponentKey(SurfaceBase surface, long componentKey)
		{
			for(int i = effects.Size() - 1;i >= 0;i--)
			{
				TouchEffect e = effects.ElementAt(i);
				if(e.surface_ == surface)
				{
					if(e.key_ == componentKey)
					{
						RemoveEffect(i);
					}
				}
			}
		}
		
		public TouchEffect AddEffect(SurfaceBase surface, int id, float x, float y, TouchComponent component)
		{
			return AddEffect(surface, id, x, y, component, null);
		}
		
		public TouchEffect AddEffect(SurfaceBase surface, int id, float x, float y, TouchComponent component, object arg)
		{
			TouchEffect e = null;
			
			// 未使用セルを探す
			for(int i = 0;i < effectsBuffer_.Size();i++)
			{
				TouchEffect b = effectsBuffer_.ElementAt(i);
				if(effects.Contains(b) == false)
				{
					e = b;
					break;
				}
			}

			// 未使用セルがなかった場合
			if(e == null)
			{
				e = new TouchEffect();
				effectsBuffer_.Add(e);
			}

			e.Init(surface, id, x, y, component, arg);
			Add(e);

			return e;
		}
	}
}
