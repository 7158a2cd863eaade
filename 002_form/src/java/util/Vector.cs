/*
 * Vector keeps its elements in a List<object> and answers each Java-style call by reading or
 * changing that list directly. Vector<T> adds typed views by casting each element on the way out,
 * and JTool builds jagged arrays one level at a time by recursion.
 */
using System.Collections;
using System.Collections.Generic;

namespace java.util
{
	/// <summary>
	/// java.util.Vector: a growable list that keeps its elements in order.
	/// </summary>
	public class Vector : IVector, IEnumerable
	{
		private List<object> list_ = new List<object>();

		/// <summary>
		/// Returns the backing list itself, not a copy, so changes made through it show up in the
		/// Vector.
		/// </summary>
		public List<object> List { get { return list_; } }

		public Vector()
		{
		}

		public int Size()
		{
			return list_.Count;
		}

		public void AddElement(object obj)
		{
			list_.Add(obj);
		}

		public bool Add(object obj)
		{
			list_.Add(obj);
			return true;
		}

		public object ElementAt(int index)
		{
			return list_[index];
		}

		public object FirstElement()
		{
			// An empty vector throws InvalidOperationException here, while ElementAt on a bad
			// index lets the list's own exception through.
			if (list_.Count == 0) throw new System.InvalidOperationException("Vector is empty");
			return list_[0];
		}

		public object LastElement()
		{
			if (list_.Count == 0) throw new System.InvalidOperationException("Vector is empty");
			return list_[list_.Count - 1];
		}

		public void SetElementAt(object obj, int index)
		{
			list_[index] = obj;
		}

		/// <summary>
		/// Takes the value before the index, in the same order as SetElementAt.
		/// </summary>
		public void Set(object obj, int index)
		{
			list_[index] = obj;
		}

		public void InsertElementAt(object obj, int index)
		{
			list_.Insert(index, obj);
		}

		public void RemoveElementAt(int index)
		{
			list_.RemoveAt(index);
		}

		public bool RemoveElement(object obj)
		{
			return list_.Remove(obj);
		}

		public void RemoveAllElements()
		{
			list_.Clear();
		}

		public void Clear()
		{
			list_.Clear();
		}

		/// <summary>Cuts the list to size, or fills it up to size with nulls.</summary>
		public void SetSize(int size)
		{
			// For example, SetSize(2) on five elements removes the last three, and SetSize(4) on
			// two elements appends two nulls; a negative size makes RemoveRange throw.
			if (size < list_.Count)
			{
				list_.RemoveRange(size, list_.Count - size);
			}
			while (list_.Count < size)
			{
				list_.Add(null);
			}
		}

		public int IndexOf(object obj)
		{
			return list_.IndexOf(obj);
		}

		public bool Contains(object obj)
		{
			return list_.Contains(obj);
		}

		public object[] ToArray()
		{
			return list_.ToArray();
		}

		public IEnumerator GetEnumerator()
		{
			return list_.GetEnumerator();
		}
	}

	/// <summary>
	/// A Vector whose elements are all of type T.
	/// </summary>
	public class Vector<T> : Vector, IEnumerable<T>
	{
		public Vector()
		{
		}

		/// <summary>
		/// An element that is not a T makes the cast throw InvalidCastException.
		/// </summary>
		public new T ElementAt(int index)
		{
			return (T)base.ElementAt(index);
		}

		public new T FirstElement()
		{
			return (T)base.FirstElement();
		}

		public new T LastElement()
		{
			return (T)base.LastElement();
		}

		public void AddElement(T obj)
		{
			base.AddElement(obj);
		}

		public bool Add(T obj)
		{
			return base.Add(obj);
		}

		public new T[] ToArray()
		{
			object[] src = base.ToArray();
			T[] ret = new T[src.Length];
			for (int i = 0; i < src.Length; i++) ret[i] = (T)src[i];
			return ret;
		}

		public new IEnumerator<T> GetEnumerator()
		{
			// Iterates over a snapshot array, so the vector can be changed during a foreach
			// without the list enumerator throwing.
			object[] src = base.ToArray();
			for (int i = 0; i < src.Length; i++) yield return (T)src[i];
		}
	}

	public static class JTool
	{
		/// <summary>
		/// Makes a jagged array of type T (for example int[][]) with the given length at each level.
		/// Levels past the given lengths are left null.
		/// </summary>
		public static T MakeArray<T>(params int[] counts)
		{
			// For example, MakeArray<int[][]>(3, 4) gives three int arrays of length 4, while
			// MakeArray<int[][]>(3) leaves all three slots null.
			return (T)(object)Make(typeof(T), counts, 0);
		}

		private static System.Array Make(System.Type type, int[] counts, int depth)
		{
			System.Type element = type.GetElementType();
			System.Array ary = System.Array.CreateInstance(element, counts[depth]);
			// Recursion stops when the counts run out or the element type is no longer an array,
			// so counts beyond the array's rank are ignored.
			if (depth + 1 < counts.Length && element.IsArray) {
				for (int i = 0; i < ary.Length; i++) {
					ary.SetValue(Make(element, counts, depth + 1), i);
				}
			}
			return ary;
		}
	}
}
