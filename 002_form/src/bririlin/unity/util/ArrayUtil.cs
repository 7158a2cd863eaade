/*
 * Static helpers for lists and arrays: an in-place bubble sort and a stack-based quicksort driven
 * by a compare delegate, linear searches, element swaps, and array copy and resize helpers.
 * Without a compare delegate, GetCompareMethod builds one from IComparable. Both sorts accept a
 * change delegate that is called in place of the built-in swap. The quicksort keeps its pending
 * ranges in a static stack that every call shares.
 */
using System.Collections;
using System.Collections.Generic;
using System;

namespace bririlin
{
namespace unity
{
namespace util
{
public class ArrayUtil
{
    /// <summary>
    /// The sign decides the order: a positive value means x belongs after y.
    /// </summary>
    public delegate long CompareMethod<T>(T x,T y);
    public delegate bool EqualsMethod<TVal,TKey>(TVal x,TKey y);
    /// <summary>
    /// Receives the two indices to swap; when it is given, the sorts never swap the list items
    /// themselves.
    /// </summary>
    public delegate void ChangeMethod(int x,int y);
    /// <summary>True when x (at index0) belongs before y (at index1).</summary>
    public delegate bool OrderMethod<T>(int index0,T x,int index1,T y);
    private ArrayUtil(){}

    private static object lock_;
    public static void Sort<T>(IList<T> ary,CompareMethod<T> compare = null,ChangeMethod change = null)
    {
        if(ary == null)
        {
            return;
        }
        Sort<T>(ary,0,ary.Count,compare,change);
    }
    /// <summary>
    /// A length of -1 means up to the end of the list; for example, index 2 in a 10-item list sorts
    /// items 2 through 9.
    /// </summary>
    public static void Sort<T>(IList<T> ary,int index,int length = -1,CompareMethod<T> compare = null,ChangeMethod change = null)
    {
        if(ary != null && length == -1){
            length = ary.Count - index;
        }
        if(ary == null || length <= 0)
        {
            return;
        }
        if(compare == null){
            compare = GetCompareMethod<T>(ary);
        }

        // Each outer pass bubbles the smallest remaining item from the end down to start, so the
        // item at start is final after its pass. Only strictly greater neighbours swap, so equal
        // items keep their relative order.
        for(int end = index + length - 1, start = index;start < end;start++)
        {
            for(int inner = end;inner > start;inner--)
            {
                if(compare(ary[inner - 1],ary[inner]) > 0)
                {
                    // Later comparisons read ary, so the sort only moves forward if change also
                    // swaps these two items in ary.
                    if(change != null)
                    {
                        change(inner - 1,inner);
                    }
                    else
                    {
                        T T1 = ary[inner];
                        ary[inner] = ary[inner-1];
                        ary[inner-1] = T1;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Bubble sort by an order: two neighbours swap when the later one belongs before the earlier.
    /// </summary>
    public static void Sort<T>(IList<T> ary,OrderMethod<T> before)
    {
        if(ary == null)
        {
            return;
        }
        for(int end = ary.Count - 1, start = 0;start < end;start++)
        {
            for(int inner = end;inner > start;inner--)
            {
                // Uses the same passes as the compare sort, but asks whether the later item
                // belongs before the earlier one and passes both current indices.
                if(before(inner,ary[inner],inner - 1,ary[inner - 1]))
                {
                    T T1 = ary[inner];
                    ary[inner] = ary[inner-1];
                    ary[inner-1] = T1;
                }
            }
        }
    }

    public static void QuickSort<T>(IList<T> ary,CompareMethod<T> compare = null,ChangeMethod change = null)
    {
        if(ary == null)
        {
            return;
        }
        QuickSort<T>(ary,0,ary.Count,compare,change);
    }
    /// <summary>
    /// Sorts without recursion: ranges are pushed onto and popped from quickBuffer_.
    /// </summary>
    public static void QuickSort<T>(IList<T> ary,int index,int length = -1,CompareMethod<T> compare = null,ChangeMethod change = null)
    {
        if(ary != null && length == -1){
            length = ary.Count - index;
        }
        if(ary == null || length <= 0)
        {
            return;
        }
        if(compare == null){
            compare = GetCompareMethod<T>(ary);
        }
        int end = index + length - 1;
        // Resets the shared stack, so anything left from an earlier call is discarded.
        quickBufferSize_ = 0;
        PushQuickBuffer(index,end);
        while(quickBufferSize_ > 0)
        {
            quickBufferSize_--;
            int[] index_ = quickBuffer_[quickBufferSize_];
            int left = index_[0];
            int right = index_[1];
            if(left == right)
            {
                continue;
            }
            int next;
            // Skips items equal to ary[left]. If every item in the range compares equal, the range
            // is already sorted and is dropped.
            for(next = left + 1;next <= right && compare(ary[left],ary[next]) == 0;next++);
            if(next > right)
            {
                continue;
            }
            int pivot;
            // The pivot is the larger of the first two distinct values, so at least one item falls
            // below it. For 3,3,5,1 the pivot is 5, which gives the parts 3,3,1 and 5. Neither
            // part is ever empty, so each range shrinks.
            if(compare(ary[left],ary[next]) >= 0)
            {
                pivot = left;
            }else{
                pivot = next;
            }
            int index1 = left;
            int index2 = right;
            T pivotValue = ary[pivot];
            // index1 stops at the first item not below pivotValue and index2 at the last item
            // below it, and the two are swapped until they cross. Afterwards every item before
            // index1 is below pivotValue and every item from index1 on is at least pivotValue.
            for(;index1 <= index2;index1++,index2--)
            {
                for(;index1 <= right && compare(ary[index1],pivotValue) < 0;index1++);
                for(;index2 >= left && compare(ary[index2],pivotValue) >= 0;index2--);
                if(index1 > index2)
                {
                    break;
                }
                if(change != null)
                {
                    change(index1,index2);
                }
                else
                {
                    T T1 = ary[index1];
                    ary[index1] = ary[index2];
                    ary[index2] = T1;
                }
            }
            // The right part is pushed first, so the left part is popped and processed next.
            next = index1;
            PushQuickBuffer(next,right);
            PushQuickBuffer(left,next-1);
        }
    }

    /// <summary>
    /// Reuses the int pairs already in quickBuffer_ and only allocates when the stack grows past
    /// its deepest earlier size.
    /// </summary>
    private static void PushQuickBuffer(int v1,int v2)
    {
        while(quickBuffer_.Count < (quickBufferSize_+1))
        {
            quickBuffer_.Add(new int[2]);
        }
        quickBuffer_[quickBufferSize_][0] = v1;
        quickBuffer_[quickBufferSize_][1] = v2;
        quickBufferSize_++;
    }

    private static List<System.Int32[]> quickBuffer_ = new List<System.Int32[]>();
    private static int quickBufferSize_;

    /// <summary>
    /// For strings, null sorts before any string and two nulls compare equal. For other types, only
    /// the first element is checked for IComparable, so a null or non-comparable first element
    /// makes this throw.
    /// </summary>
    private static CompareMethod<T> GetCompareMethod<T>(IList<T> ary){
        if(typeof(T).FullName == typeof(System.String).FullName)
        {
            return delegate(T x,T y)
            {
                if(x == null && y == null)
                {
                    return 0;
                }
                if(x == null && y != null)
                {
                    return -1;
                }
                if(x != null && y == null)
                {
                    return 1;
                }
                return ((IComparable)x).CompareTo(y);
            };
        }
        if(ary.Count > 0 && ary[0] is System.IComparable)
        {
            return delegate(T x,T y)
            {
                return ((IComparable)x).CompareTo(y);
            };
        }

        throw new Exception("比較メソッドを指定してください。");
    }

    public static T MakeArray<T>(params int[] counts)
    {
        return java.util.JTool.MakeArray<T>(counts);
    }

    /// <summary>
    /// Linear scan that returns the first index whose item compares equal to key, or -1.
    /// </summary>
    public static int Search<T>(IList<T> ary,T key,CompareMethod<T> compare = null)
    {
        if(ary != null)
        {
            return Search(ary,key,0,ary.Count,compare);
        }
        return -1;
    }
    /// <summary>
    /// A length of -1 means up to the end of the list.
    /// </summary>
    public static int Search<T>(IList<T> ary,T key,int index,int length,CompareMethod<T> compare = null)
    {
        if(ary != null && length == -1){
            length = ary.Count - index;
        }
        if(ary == null || length <= 0)
        {
            return -1;
        }
        if(compare == null){
            compare = GetCompareMethod<T>(ary);
        }
        for(int end = index + length - 1,idx = index;idx <= end;idx++)
        {
            if(compare(ary[idx],key) == 0)
            {
                return idx;
            }
        }
        return -1;
    }

    /// <summary>
    /// The equals delegate lets key have a different type from the items, for example an id matched
    /// against objects.
    /// </summary>
    public static int Search<TAry,TKey>(IList<TAry> ary,TKey key,EqualsMethod<TAry,TKey> equals)
    {
        if(ary != null)
        {
            return Search(ary,key,0,ary.Count,equals);
        }
        return -1;
    }
    public static int Search<TAry,TKey>(IList<TAry> ary,TKey key,int index,int length,EqualsMethod<TAry,TKey> equals)
    {
        if(ary != null && length == -1){
            length = ary.Count - index;
        }
        if(ary == null || length <= 0)
        {
            return -1;
        }
        for(int end = index + length - 1,idx = index;idx <= end;idx++)
        {
            if(equals(ary[idx],key))
            {
                return idx;
            }
        }
        return -1;
    }

    public static void Change(java.util.Vector list,int index1,int index2)
    {
        object obj = list.ElementAt(index1);
        list.SetElementAt(list.ElementAt(index2),index1);
        list.SetElementAt(obj,index2);
    }

    /// <summary>
    /// Swaps directly in FastVector's backing array.
    /// </summary>
    public static void Change(FastVector list,int index1,int index2)
    {
        object obj = list.elementData[index1];
        list.elementData[index1] = list.elementData[index2];
        list.elementData[index2] = obj;
    }

    public static void Change(IList list,int index1,int index2)
    {
        object obj = list[index1];
        list[index1] = list[index2];
        list[index2] = obj;
    }

    /// <summary>
    /// Copies as many items as fit: growing pads the new slots with default values, and shrinking
    /// from 5 to 3 keeps the first 3.
    /// </summary>
    public static T[] Expand<T>(T[] ary,int newLength)
    {
        T[] expand_ = new T[newLength];
        int count = expand_.Length > ary.Length ? ary.Length : expand_.Length;
        Array.Copy(ary,expand_,count);
        return expand_;
    }

    /// <summary>
    /// Overwrites every slot; without a value it writes default(T), such as 0 or null.
    /// </summary>
    public static void Init<T>(IList<T> ary,T value = default(T))
    {
        for(int idx = 0;idx < ary.Count;idx++)
        {
            ary[idx] = value;
        }
    }

    /// <summary>
    /// Shallow copy of the elements; null in gives null out.
    /// </summary>
    public static T[] Copy<T>(T[] ary)
    {
        if(ary == null)
        {
            return null;
        }
        T[] expand_ = new T[ary.Length];
        Array.Copy(ary,expand_,ary.Length);
        return expand_;
    }
}
}
}
}
