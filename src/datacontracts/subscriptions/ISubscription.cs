/*
 * Associated-product contract that adds a subscription replication action; AssociatedProduct
 * implements it.
 */
using StrategyNetworkProxy.proxies.subscriptionservice;
using StrategyNetworkProxy.proxies.commons;

namespace BribeRo.datacontracts.subscriptions
{
    public interface ISubscription : IAssociatedProduct
    {
        #region Properties
        SubscriptionReplicationAction m_ReplicationAction { get; set; }
        #endregion
    }
}
