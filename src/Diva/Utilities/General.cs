/*
 * Walks a Transform hierarchy depth first, appending every descendant, but not the root, to a
 * caller's list.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Diva.Utilities
{
    public static class General
    {
        /// <summary>
        /// Pre-order: each child precedes its own descendants; the list is never cleared first.
        /// </summary>
        public static void GetAllChildren(Transform parent, ref List<Transform> transforms)
        {
            foreach (Transform child in parent)
            {
                // recursively call the function to check children
                transforms.Add(child);
                GetAllChildren(child, ref transforms);
            }
        }
    }
}
