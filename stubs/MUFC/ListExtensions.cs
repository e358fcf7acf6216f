// Stands in for the MUFC utility library's List<T>.shuffle() extension.
using System.Collections.Generic;

namespace MUFC
{
    public static class ListExtensions
    {
        /// <summary>Shuffles the list in place (Fisher-Yates) with UnityEngine.Random.</summary>
        public static void shuffle<T>(this List<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                T t = list[i];
                list[i] = list[j];
                list[j] = t;
            }
        }
    }
}
