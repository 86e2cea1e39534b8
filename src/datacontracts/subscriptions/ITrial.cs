/*
 * Associated-product contract that adds a trial end date.
 */
using System;
using StrategyNetworkProxy.proxies.subscriptionservice;

namespace BribeRo.datacontracts.subscriptions
{

    public interface ITrial : IAssociatedProduct
    {
        #region ITrial Members

        DateTime EndDate { get; set; }

        #endregion
    }
}
