using System;

namespace bririlin.unity.util
{
	/// <summary>
	/// A growable list whose backing array and count are open to callers, for loops that index
	/// elementData directly. Only the first elementCount slots hold elements.
	/// </summary>
	public class FastVector
	{
		public object[] elementData;
		public int elementCount;

		public FastVector()
			: this(10)
		{
		}

		public FastVector(int capacity)
		{
			elementData = new object[capacity];
		}

		public void AddElement(object obj)
		{
			if (elementCount == elementData.Length)
			{
				Array.Resize(ref elementData, Math.Max(10, elementData.Length * 2));
			}
			elementData[elementCount++] = obj;
		}

		public int Size()
		{
			return elementCount;
		}

		public int IndexOf(object obj)
		{
			for (int i = 0; i < elementCount; i++)
			{
				if (Equals(elementData[i], obj)) return i;
			}
			return -1;
		}

		public bool Contains(object obj)
		{
			return IndexOf(obj) >= 0;
		}

		public void RemoveElementAt(int index)
		{
			if (index < 0 || index >= elementCount) throw new ArgumentOutOfRangeException("index");
			elementCount--;
			Array.Copy(elementData, index + 1, elementData, index, elementCount - index);
			elementData[elementCount] = null;
		}

		public bool RemoveElement(object obj)
		{
			int index = IndexOf(obj);
			if (index < 0) return false;
			RemoveElementAt(index);
			return true;
		}

		/// <summary>Empties the list but keeps the backing array's size.</summary>
		public void RemoveAllElementsKeep()
		{
			Array.Clear(elementData, 0, elementCount);
			elementCount = 0;
		}
	}

	/// <summary>
	/// A FastVector whose elements are all of type T.
	/// </summary>
	public class FastVector<T> : FastVector
	{
		public FastVector()
		{
		}

		public void Add(T obj)
		{
			AddElement(obj);
		}

		public T ElementAt(int index)
		{
			if (index < 0 || index >= elementCount) throw new ArgumentOutOfRangeException("index");
			return (T)elementData[index];
		}
	}
}
