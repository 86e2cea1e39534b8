/*
 * Holds the last session id and when it was last updated.
 */
namespace BribeRo.datacontracts.subscriptions
{
    using System;
    
    public class GlobalSetting
    {
        public int LastSessionId { get; set; }
        public DateTime LastUpdated { get; set; }
    }
}
