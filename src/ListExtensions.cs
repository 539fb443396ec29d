using System.Collections.Generic;

public static class ListExtensions
{
    /// <summary>
    /// The last item, read by index; throws on an empty list.
    /// </summary>
    public static T Last<T>(this IList<T> list)
    {
        return list[list.Count - 1];
    }
}
