/*
 * Marks whether a channel was opened by connecting or by accepting.
 */
namespace JALNEDOR.Unity
{
    public enum ChannelType
    {
        Connect,
        Accept,
    }
}
