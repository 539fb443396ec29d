using System;
using System.Collections.Generic;

public static class EnumerableExtensions
{
    /// <summary>
    /// Runs the action on each item in order, as List.ForEach does, for arrays and other sequences.
    /// </summary>
    public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
    {
        foreach (var item in items)
        {
            action(item);
        }
    }
}
