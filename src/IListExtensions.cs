/*
 * Adds two extension methods: an in-place random shuffle for any IList and a newline-separated
 * text dump of any sequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public static class IListExtensions
{
    /// <summary>
    /// Shuffles the element order of the specified list.
    /// </summary>
    public static void Shuffle<T>(this IList<T> ts)
    {
        var count = ts.Count;
        var last = count - 1;
        for (var i = 0; i < last; ++i)
        {
            // Random.Range with ints excludes its maximum, so r falls in i..count-1; for example
            // count 4 and i 1 picks 1, 2 or 3, which gives a Fisher–Yates shuffle.
            var r = UnityEngine.Random.Range(i, count);
            var tmp = ts[i];
            ts[i] = ts[r];
            ts[r] = tmp;
        }
    }

    public static string ToString<T>(this IEnumerable<T> items)
    {
        var output = string.Empty;
        foreach (var item in items)
        {
            output += item.ToString() + Environment.NewLine;
        }
        return output;
    }
}
