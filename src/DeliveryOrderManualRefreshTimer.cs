/*
 * Limits how often the manual refresh can run by using a one-second countdown. StartIfNeeded
 * clears CanRefresh and resets the count to the value given to Init. Each tick lowers the count
 * and reports it through ProgressChanged. At zero the timer stops and refreshing is allowed again.
 * For example, after Init(5) a start reports 5, then 4, 3, 2, 1 and 0 once a second, and
 * CanRefresh is true by the time 0 is reported.
 */
using Brarovo.UI.Common;
using System;
using System.Windows.Forms;

namespace Brarovo.Plugin.Delivery
{
    /// <summary>
    /// Таймер для обновления заказов доставки по кнопке "Обновить", чтобы избежать частых обновлений
    /// </summary>
    internal static class DeliveryOrderManualRefreshTimer
    {
        /// <summary>
        /// Значения таймера в секундах
        /// </summary>
        private static readonly Timer RefreshManualTimer = new Timer
        {
            Enabled = false,
            Interval = 1000
        };

        private static int maxTickCount;
        private static int remained;

        static DeliveryOrderManualRefreshTimer()
        {
            CanRefresh = true;
            RefreshManualTimer.Tick += (sender, args) =>
            {
                remained--;
                if (remained <= 0)
                {
                    RefreshManualTimer.Stop();
                    CanRefresh = true;
                }

                var progressChangedHandler = ProgressChanged;
                if (progressChangedHandler != null)
                {
                    progressChangedHandler(remained);
                }
            };
        }

        public static event Action<int> ProgressChanged;

        public static bool CanRefresh { get; private set; }

        public static bool Initialized { get; private set; }

        public static void StartIfNeeded()
        {
            CanRefresh = false;
            remained = maxTickCount;
            var progressChangedHandler = ProgressChanged;
            if (progressChangedHandler != null)
            {
                progressChangedHandler(remained);
            }

            // Calling this again in the middle of a countdown only resets the count and leaves the
            // running timer as it is.
            if (!RefreshManualTimer.Enabled)
            {
                RefreshManualTimer.Start();
            }
        }

        public static void Init(int maxTick)
        {
            Initialized = true;
            maxTickCount = maxTick;
        }
    }
}
