/*
 * Lets an object expose a rectangle through a bool-returning out call and store a BSP key.
 */
namespace dalviren.bsp
{
	public interface IBspObject
	{
		bool GetBspRect(out UnityEngine.Rect rect);
		BspKey GetBspKey();
		void SetBspKey(BspKey key);
	}
}
