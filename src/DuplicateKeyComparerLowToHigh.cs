/*
 * Ascending comparer treating equal keys as greater, so duplicate keys can coexist.
 */
using System;
using System.Collections.Generic;

public class DuplicateKeyComparerLowToHigh<T> : IComparer<T> where T : IComparable {

	public int Compare(T x, T y) {
		int result = x.CompareTo(y);
		return result == 0 ? 1 : result;
	}
}
