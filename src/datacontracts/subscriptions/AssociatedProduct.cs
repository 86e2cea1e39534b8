/*
 * A product tied to a subscription or trial, carrying its versions, replication action and end
 * date, with equality and hashing based on Name alone.
 */
using System;
using StrategyNetworkProxy.proxies.subscriptionservice;
using StrategyNetworkProxy.proxies.commons;

namespace BribeRo.datacontracts.subscriptions
{
    [Serializable]
    public class AssociatedProduct : ITrial, ISubscription, IAssociatedProduct
    {
        #region IAssociatedProduct Members
        public SubscriptionReplicationAction m_ReplicationAction { get; set; }
        public string Name { get; set; }
        public VersionInfo[] Versions { get; set; }
        public AssociationType Association { get; set; }

        public DateTime EndDate { get; set; }
        #endregion

        #region System.Object overrides
        /// <summary>
        /// Two products with the same Name are equal whatever their versions or association; Name
        /// must be non-null on this instance or the call throws.
        /// </summary>
        public override bool Equals(object obj)
        {
            AssociatedProduct ap = obj as AssociatedProduct;
            if (ap == null) return false;
            return Name.Equals(ap.Name);
        }

        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }
        #endregion
    }
}
