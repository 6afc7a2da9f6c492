/*
 * Holds the embedded core version as one four-part dotted string constant.
 */
using System;

namespace DradaVia.Utils
{
    public static class EmbededVersion
    {
        public const string Version = "1.1.0.1364";
    }
}
