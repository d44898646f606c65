/*
 * Shows the logged-in user's badges. The constructor immediately requests the badge list for
 * app.login.data.USER_ID, ProgressCallBack parses the reply on the UI thread into badgeListJosn,
 * and InitializeBadgeList builds one BadgeListItem per badge. Thumbnails are fetched through
 * app.netImg and matched back to rows by BadgeImgId in ProgressImgCallback.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

using System.IO;
using System.Runtime.Serialization.Json;
using System.Collections.ObjectModel;
using syvinor.Misc;
using syvinor.Misc.ClassDataModel;
using System.Windows.Media.Imaging;
using hello.Misc;

namespace syvinor.Person
{
    public partial class MybadgesPage : PhoneApplicationPage, Network.INetCallBack, Misc.INetImgCallback
    {
        private App app = Application.Current as App;
        private ObservableCollection<hello.Misc.BadgeListItem> badgeListItems = new ObservableCollection<hello.Misc.BadgeListItem>();
        /// <summary>
        /// Request id of the badge-list call, compared against the id passed to ProgressCallBack.
        /// </summary>
        private int badgeId;
        private BadgeListJosn badgeListJosn;
        private ProgressBar bar;
        // 构造函数
        public MybadgesPage()
        {
            InitializeComponent();
            Loaded += this.PhoneApplicationPage_Loaded;    
            Style progressBarStyle = (Style)Application.Current.Resources["PerformanceProgressBar"];
            if (progressBarStyle == null)
            {
                throw new InvalidOperationException("The style was not found.");
            }
            bar = new ProgressBar { IsIndeterminate = true, Style = progressBarStyle };
            LayoutRoot.Children.Add(bar);
            bar.Visibility = Visibility.Visible;
            // The request is sent during construction, before Loaded, so app.login must already be
            // filled in when the page is created.
            badgeId = app.netWork.GetBadgeList(app.login.data.USER_ID, this);
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
        }

        #region INetCallBack 成员

        public void ProgressCallBack(Stream stream, int id)
        {
            // Marshals parsing and UI changes onto the dispatcher, as the callback may arrive off
            // the UI thread.
            this.Dispatcher.BeginInvoke(() =>
            {
                if (badgeId == id)
                {
                    DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(BadgeListJosn));
                    this.badgeListJosn = (BadgeListJosn)ser.ReadObject(stream);
                    this.InitializeBadgeList();
                }
                // The spinner is hidden for any reply, whether or not its id matches badgeId.
                this.bar.Visibility = Visibility.Collapsed;
            });
        } 

        public bool ProgressCallBackFail(syvinor.Network.JosnCallBackData data, int id)
        {
            return false;
        }

        #endregion


        public void ProgressImgCallback(BitmapImage bmp, string id)
        {
            int imageId = int.Parse(id);
            for (int i = 0; i < badgeListItems.Count; i++)
            {
                // Only the first row whose BadgeImgId equals the parsed id receives the bitmap.
                if (imageId == badgeListItems[i].BadgeImgId)
                {
                    badgeListItems[i].BadgeImg = bmp;
                    return;
                }
            }
        }

        private void InitializeBadgeList()
        {
            // Clearing first means each reply replaces the list instead of appending to it.
            badgeListItems.Clear();
            int count = badgeListJosn.data.data.Count();
            for (int i = 0; i < count; i++)
            {
                BadgeListJosnDataData badge = badgeListJosn.data.data[i];
                hello.Misc.BadgeListItem badgeItem = new BadgeListItem();
                // Badges with an empty thumbnail_url get no image request, and their BadgeImgId
                // keeps its default value.
                if (badge.thumbnail_url.Length > 0)
                {
                    badgeItem.BadgeImgId = app.netImg.AddRequest(badge.thumbnail_url,this);
                }
                badgeItem.BageText = badge.badge_level_name;
                badgeItem.Bagetime = badge.create_date;
                badgeItem.UpgradeDesc = badge.upgrade_desc;
                badgeListItems.Add(badgeItem); 
            }
            this.Badgelist.ItemsSource = badgeListItems;
        }

        private void BadgeList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.Badgelist.SelectedItem == null)
            {
                return;
            }
            if (badgeListItems.Count() == 0 || Badgelist.SelectedIndex < 0)
            {
                return;
            }
            int selectIndex = Badgelist.SelectedIndex;
            // Resetting the selection re-raises this event, which then returns early because
            // SelectedItem is null; this lets the same badge be tapped again.
            Badgelist.SelectedIndex = -1;
        }
    }
}
