// Stands in for StrategyNetworkProxy, the subscription service's proxy types; BribeRo uses them
// only as property types.
namespace StrategyNetworkProxy.proxies.subscriptionservice
{
    public enum SubscriptionReplicationAction
    {
    }
}

namespace StrategyNetworkProxy.proxies.commons
{
    public class VersionInfo
    {
    }
}
