// Stand-in for the back-office host's framework helpers (Brarovo.Framework.Common): logging factory,
// the host's exception base, pairs and the collection/string extensions the plug-in calls.
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;

namespace Brarovo.Framework.Common
{
    public class LogFactory
    {
        public static LogFactory Instance { get; } = new LogFactory();

        public ILog GetLogger<T>() => LogManager.GetLogger(typeof(T));
    }

    public class BrarovoException : Exception
    {
        public BrarovoException(string message) : base(message) { }

        public BrarovoException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class Pair<TFirst, TSecond>
    {
        public Pair(TFirst first, TSecond second)
        {
            First = first;
            Second = second;
        }

        public TFirst First { get; set; }

        public TSecond Second { get; set; }

        public override bool Equals(object obj) =>
            obj is Pair<TFirst, TSecond> other && Equals(First, other.First) && Equals(Second, other.Second);

        public override int GetHashCode() => (First?.GetHashCode() ?? 0) * 397 ^ (Second?.GetHashCode() ?? 0);
    }

    public static class StringExtensions
    {
        public static bool IsNullOrEmpty(this string value) => string.IsNullOrEmpty(value);
    }
}

namespace Brarovo
{
    /// <summary>The host's general collection extensions.</summary>
    public static class CollectionExtensions
    {
        public static bool IsEmpty<T>(this IEnumerable<T> source) => !source.Any();
    }
}
