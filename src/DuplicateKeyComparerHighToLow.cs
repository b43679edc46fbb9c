/*
 * Descending comparer that returns 1 instead of 0, so sorted collections accept equal keys.
 */
using System;
using System.Collections.Generic;

public class DuplicateKeyComparerHighToLow<T> : IComparer<T> where T : IComparable
{
    public int Compare(T x, T y)
    {
        int result = y.CompareTo(x);
        return result == 0 ? 1 : result;
    }
}
