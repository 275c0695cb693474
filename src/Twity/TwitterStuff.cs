/*
 * Declares callback delegates that report success, one also carrying a response string.
 */
namespace Twity
{
    public delegate void TwitterCallback(bool success, string response);
    public delegate void TwitterAuthenticationCallback(bool success);
}
