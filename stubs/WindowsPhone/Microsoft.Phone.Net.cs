// Stand-in for the phone's network information (Microsoft.Phone.Net.NetworkInformation): the phone is on Wi-Fi.
namespace Microsoft.Phone.Net.NetworkInformation
{
    public enum NetworkInterfaceType { None, Ethernet, Wireless80211, MobileBroadbandGsm, MobileBroadbandCdma }

    public static class NetworkInterface
    {
        public static NetworkInterfaceType NetworkInterfaceType { get { return NetworkInterfaceType.Wireless80211; } }
    }
}
