/*
 * Lifecycle states of a product version, plus extended-status values numbered from 1 (Normal) to 3
 * (Expired).
 */
using StrategyNetworkProxy.proxies.subscriptionservice;

namespace BribeRo.datacontracts.subscriptions
{
	/// <summary>
	/// Lifecycle of product version.
	/// </summary>
	public enum VersionStatus
	{
		Unknown,
		Pending,
		Ready,
		Downloading,
		Importing,
		Error,
        Extended,
        PendingUserUpdate,
        Ignore
	}

    public enum VersionStatusExtendedDefaults
    {
        Normal = 1,
        AboutToExpire = 2,
        Expired = 3
    }
}
