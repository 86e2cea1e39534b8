/*
 * Defines whether a product comes by subscription or trial, plus the shared contract for a named
 * product with version info.
 */
using StrategyNetworkProxy.proxies.subscriptionservice;
using StrategyNetworkProxy.proxies.commons;

namespace BribeRo.datacontracts.subscriptions
{
    public enum AssociationType
    {
        Subscription,
        Trial
    }

    public interface IAssociatedProduct
    {
        #region Properties
        string Name { get; set; }
        VersionInfo[] Versions { get; set; }
        AssociationType Association { get; set; }

    #endregion
    }
}
