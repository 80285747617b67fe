// Stand-in for the back-office host's framework helpers (Brarovo.Framework.Common): logging factory,
// the host's exception base, the unsupported-enum exception, pairs and their factory (Tuples), the
// string extensions the plug-in calls; and the host's general collection extensions (namespace Brarovo).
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

        public ILog GetLogger(Type type) => LogManager.GetLogger(type);
    }

    public class BrarovoException : Exception
    {
        public BrarovoException() { }

        public BrarovoException(string message) : base(message) { }

        public BrarovoException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>Thrown for an enum value the code has no case for.</summary>
    public class UnsupportedEnumValueException<T> : Exception
    {
        public UnsupportedEnumValueException(T value) : base($"{typeof(T).Name} value {value} is not supported") { }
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

    /// <summary>Short factories for the host's tuples (used as <c>using static</c>).</summary>
    public static class Tuples
    {
        public static Pair<TFirst, TSecond> Pair<TFirst, TSecond>(TFirst first, TSecond second) => new Pair<TFirst, TSecond>(first, second);
    }

    public static class StringExtensions
    {
        public static bool IsNullOrEmpty(this string value) => string.IsNullOrEmpty(value);

        public static bool IsNullOrWhiteSpace(this string value) => string.IsNullOrWhiteSpace(value);

        /// <summary>True for a non-empty text of blanks only (null and "" are not).</summary>
        public static bool IsWhiteSpace(this string value) => !string.IsNullOrEmpty(value) && value.Trim().Length == 0;

        /// <summary>The trimmed text; null stays null.</summary>
        public static string TrimSafe(this string value) => value?.Trim();

        /// <summary>The text cut to maxLength characters, the last one then being an ellipsis.</summary>
        public static string TrimWithEllipsis(this string value, int maxLength) =>
            value == null || value.Length <= maxLength ? value : value.Substring(0, maxLength - 1) + "\u2026";
    }
}

namespace Brarovo
{
    /// <summary>The host's general collection extensions.</summary>
    public static class CollectionExtensions
    {
        public static bool IsEmpty<T>(this IEnumerable<T> source) => !source.Any();

        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
                action(item);
        }
    }
}
