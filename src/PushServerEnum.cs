/*
 * Push settings: all push closed, tile only, or all open.
 */
namespace syvinor
{
    public enum PushServerEnum
    {
        ECloseAllPush = 0,
        EOnlyTile = 1,
        EOpenAllPush = 2
    }
}
