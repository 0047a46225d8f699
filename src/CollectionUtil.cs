using System.Collections.Generic;

/// <summary>
/// List helpers.
/// </summary>
public static class CollectionUtil
{
    /// <summary>
    /// Adds item unless the list holds it already. Null is never added: callers pass the result of
    /// getTileSlot for off-board cells and then call Equals on every item.
    /// </summary>
    public static void AddUnique<T>(this List<T> list, T item)
    {
        if (item == null || list.Contains(item))
            return;
        list.Add(item);
    }

    /// <summary>
    /// Shuffles the list in place (Fisher-Yates, UnityEngine.Random).
    /// </summary>
    public static void Shuffle<T>(this List<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T temp = list[i];
            list[i] = list[j];
            list[j] = temp;
        }
    }
}
