/*
 * Adds an in-place Fisher–Yates shuffle to any IList; each position from the end swaps with a
 * random index at or below it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class UtilHelper
{
    public static void Shuffle<T>(this IList<T> list)
    {
        if (list.Count > 0)
        {
            // Reseeds Unity's shared generator from the current millisecond, which also changes
            // the values other UnityEngine.Random callers get.
            UnityEngine.Random.InitState(DateTime.Now.Millisecond);

            int n = list.Count;
            while (n > 1)
            {
                n--;
                int k = UnityEngine.Random.Range(0, n + 1);
                T value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }
    }
}
