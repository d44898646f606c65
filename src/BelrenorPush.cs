/*
 * Keeps the app's single named push channel in line with a PushServerEnum setting and reports its
 * URI. SubscribeToNotifications first looks the channel up by name, so a channel opened in an
 * earlier run is reused. It then either closes that channel, or opens one and binds tile and toast
 * as the setting asks. GetHttpChannelUri reads whatever channel that call left in the field.
 */
using System;
using Microsoft.Phone.Notification;

namespace syvinor
{
    /// <summary>
    /// 推送通道(HttpNotificationChannel)的管理
    /// </summary>
    public class BelrenorPush
    {
        private const string ChannelName = "BelrenorChannel";
        /// <summary>
        /// Must be set before the SubscribeToNotifications call that creates a channel, since its
        /// processRawReceived becomes the raw-notification handler.
        /// </summary>
        public App app;
        private HttpNotificationChannel channel;

        /// <summary>
        /// 按设置打开或关闭推送
        /// </summary>
        public void SubscribeToNotifications(PushServerEnum type)
        {
            channel = HttpNotificationChannel.Find(ChannelName);
            if (type == PushServerEnum.ECloseAllPush)
            {
                if (channel != null)
                {
                    channel.Close();
                    channel = null;
                }
                return;
            }
            if (channel == null)
            {
                channel = new HttpNotificationChannel(ChannelName);
                channel.HttpNotificationReceived += app.processRawReceived;
                channel.Open();
            }
            // The tile binding is made for every setting except ECloseAllPush; only the toast
            // binding differs between modes.
            if (!channel.IsShellTileBound)
            {
                channel.BindToShellTile();
            }
            if (type == PushServerEnum.EOpenAllPush && !channel.IsShellToastBound)
            {
                channel.BindToShellToast();
            }
            if (type == PushServerEnum.EOnlyTile && channel.IsShellToastBound)
            {
                channel.UnbindToShellToast();
            }
        }

        /// <summary>
        /// 推送通道的地址，没有时为空
        /// </summary>
        public string GetHttpChannelUri()
        {
            // ChannelUri stays null until the push service assigns one, and the field is null
            // before any SubscribeToNotifications call and after closing.
            if (channel == null || channel.ChannelUri == null)
            {
                return string.Empty;
            }
            return channel.ChannelUri.ToString();
        }
    }
}
