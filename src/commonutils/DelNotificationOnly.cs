/*
 * Declares a parameterless, void-returning delegate for bare notifications.
 */
namespace BribeRo.commonutils
{
    public delegate void delNotificationOnly();
}
