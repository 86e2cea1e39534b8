/*
 * Per-session preferences and retry counters. VersionUtils.StoreSetting writes them, and
 * ReadSetting reads them back or falls back to defaults when no file exists.
 */
using System;

namespace BribeRo.datacontracts.subscriptions
{
    public class LocalSetting
    {
        #region properties

        public int SessionId { get; set; }
        public DateTime LastDatePendingItemShown { get; set; }
        public bool DisableDailyDisplay { get; set; }
        public int LastElversionNumber { get; set; }
        public int NumRetries { get; set; }
        public DateTime NumRetriesInitDate { get; set; }
        #endregion
    }
}
