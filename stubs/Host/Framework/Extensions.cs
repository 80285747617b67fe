// Stand-in for more of the back-office host's general extensions (Brarovo.Framework.Common): joining texts,
// comparing and joining sequences, formatting a text, asking a tab's control whether it may close, and running
// work in the background (StartBackgroundTask).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Brarovo.BackApi.Core.BackgroundTask;
using log4net;

namespace Brarovo.Framework.Common
{
    public static partial class EnumerableExtensions
    {
        /// <summary>The texts joined with the separator.</summary>
        public static string Join(this IEnumerable<string> source, string separator) => string.Join(separator, source);

        /// <summary>The last <paramref name="count"/> items.</summary>
        public static IEnumerable<T> TakeLast<T>(this IEnumerable<T> source, int count)
        {
            var list = source.ToList();
            return list.Skip(Math.Max(0, list.Count - count));
        }

        /// <summary>The index of the first item that matches; -1 when none does.</summary>
        public static int IndexOf<T>(this IList<T> list, Func<T, bool> predicate)
        {
            for (var i = 0; i < list.Count; i++)
                if (predicate(list[i]))
                    return i;
            return -1;
        }

        /// <summary>The index of the value in the array; -1 when it is not there.</summary>
        public static int IndexOf<T>(this T[] array, T value) => Array.IndexOf(array, value);

        /// <summary>A read-only view of the array.</summary>
        public static System.Collections.ObjectModel.ReadOnlyCollection<T> AsReadOnly<T>(this T[] array) => Array.AsReadOnly(array);

        /// <summary>The values, then the sequence.</summary>
        public static IEnumerable<T> StartWith<T>(this IEnumerable<T> source, params T[] values) => values.Concat(source);

        /// <summary>The items, each key's first one only.</summary>
        public static IEnumerable<T> Distinct<T, TKey>(this IEnumerable<T> source, Func<T, TKey> key)
        {
            var seen = new HashSet<TKey>();
            foreach (var item in source)
                if (seen.Add(key(item)))
                    yield return item;
        }

        /// <summary>Whether both sequences hold the same items, in whatever order and however often.</summary>
        public static bool SetEqual<T>(this IEnumerable<T> source, IEnumerable<T> other) =>
            new HashSet<T>(source).SetEquals(other ?? Enumerable.Empty<T>());

        /// <summary>
        /// Every left item with the first right item of the same key, and every right item without a left one:
        /// pairs of (left or nothing, right or nothing).
        /// </summary>
        public static IEnumerable<Pair<Maybe<TLeft>, Maybe<TRight>>> FullOuterJoin<TLeft, TRight, TKey>(this IEnumerable<TLeft> left,
            IEnumerable<TRight> right, Func<TLeft, TKey> leftKey, Func<TRight, TKey> rightKey)
        {
            var leftList = left.ToList();
            var rightList = right.ToList();
            var leftKeys = new HashSet<TKey>(leftList.Select(leftKey));
            var rightByKey = rightList.ToLookup(rightKey);
            var result = leftList
                .Select(l => new Pair<Maybe<TLeft>, Maybe<TRight>>(l,
                    rightByKey[leftKey(l)].Any() ? new Maybe<TRight>(rightByKey[leftKey(l)].First()) : Maybe<TRight>.Empty))
                .ToList();
            result.AddRange(rightList.Where(r => !leftKeys.Contains(rightKey(r)))
                .Select(r => new Pair<Maybe<TLeft>, Maybe<TRight>>(Maybe<TLeft>.Empty, r)));
            return result;
        }
    }

    public static class FormatExtensions
    {
        /// <summary>The format with its placeholders filled: string.Format.</summary>
        public static string With(this string format, params object[] args) => string.Format(format, args);
    }

    public static class ControlCloseExtensions
    {
        /// <summary>Whether the control's tab may close: asks a control that can answer (<see cref="ICheckForClose"/>), else yes.</summary>
        public static bool CheckForClose(this Control control) => !(control is ICheckForClose check) || check.CheckForClose();
    }

    public static class BackgroundTaskExtensions
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(BackgroundTaskExtensions));

        /// <summary>
        /// Runs the work on a background thread; a failure is logged and shown over the control (on its thread).
        /// </summary>
        public static Task StartBackgroundTask(this Control control, Action<IBackgroundTaskContext> work)
        {
            var context = new BackgroundTaskContext();
            return Task.Run(() =>
            {
                try
                {
                    work(context);
                }
                catch (Exception e)
                {
                    Log.Error("Background task failed", e);
                    if (control.IsHandleCreated && !control.IsDisposed)
                        control.BeginInvoke(new Action(() => Brarovo.UI.Common.GuiExceptionHandler.ShowExceptionForm(e, control)));
                }
            });
        }

        private sealed class BackgroundTaskContext : IBackgroundTaskContext
        {
            public bool UiCancellationEnabled { get; private set; } = true;

            public void DisableUiCancellation() => UiCancellationEnabled = false;
        }
    }
}
