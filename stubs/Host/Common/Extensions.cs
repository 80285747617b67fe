// Stand-in for the back-office host's common extensions (Brarovo.Common.Extensions; GetValueOrFakeDefault in
// namespace Brarovo, where every caller sees it).
using System.Collections.Generic;
using System.Linq;

namespace Brarovo.Common.Extensions
{
    public static class CommonExtensions
    {
        /// <summary>The text's length; 0 for null.</summary>
        public static int NullSafeLength(this string value) => value?.Length ?? 0;

        /// <summary>Whether the sequence holds at least count items.</summary>
        public static bool AtLeast<T>(this IEnumerable<T> source, int count) => source.Take(count).Count() == count;
    }
}

namespace Brarovo
{
    public static class NullableExtensions
    {
        /// <summary>The value, or the type's default (DateTime.MinValue, Guid.Empty…) when there is none.</summary>
        public static T GetValueOrFakeDefault<T>(this T? value) where T : struct => value ?? default(T);
    }
}
