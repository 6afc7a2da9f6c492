/*
 * Progress snapshot: a float progress value paired with an isDone completion flag.
 */
using System;

namespace DradaVia.Utils
{
    public struct ProgressResponse
    {
        public float progress;                                                          // Progress
        public bool isDone;                                                             // Is Done
    }
}
