/*
 * Declares a public class that has no members.
 */
namespace BribeRo.datacontracts.subscriptions
{
    using System.Xml.Serialization;

    public class SubscriptionsUtils
    {
    }
}
