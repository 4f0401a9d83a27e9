/*
 * Declares a three-value enum with explicit integer values 0 to 2.
 */
using System.Collections.Concurrent;
using UnityEngine.Profiling;

namespace UnityEngine.AI
{
    public enum CollectObjects
    {
        All = 0,
        Volume = 1,
        // Game Objects
        Children = 2
    }
}
