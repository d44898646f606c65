/*
 * Drives a settings page with pivot sections for profile fields, password change and local
 * preferences such as location sharing, image saving, push mode and language. The constructor
 * sends a GetSettings request and fills the push list. ProgressCallBack then handles each server
 * response on the UI thread and tells responses apart by the request id that each call returned.
 * Profile and password saves check the controls' text, show the progress bar and send a request,
 * and the matching callback branch hides the bar and shows a success message. Local toggles apply
 * at once through App methods, AppSettingHelper or IsolatedStorageHelper, and the sex and
 * relationship popups block the body panel until they are closed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using syvinor.Controls;
using hello;
using hello.Misc;
using System.Runtime.Serialization.Json;
using syvinor.Misc;
using System.ComponentModel;
using System.Collections.ObjectModel;
using Microsoft.Phone.Shell;
using System.Text.RegularExpressions;
using System.Windows.Media.Imaging;
using syvinor.Network;

namespace syvinor.Settings
{
    public partial class SettingPage : PhoneApplicationPage, INetCallBack
    {
        /// <summary>
        /// Ids returned by app.netWork for each request; ProgressCallBack compares the incoming id
        /// against these to decide which response it is handling.
        /// </summary>
        int GetSettingRequestId;
        int SetInfoRequestId;
        int SetPwdRequestId;

        int SetOtherRequestId;
        /// <summary>
        /// Parsed GetSettings response, null until the first response arrives;
        /// appbar_btnEnter_Click reads its country, province and city, so a profile save depends on
        /// it being set.
        /// </summary>
        private GetSettingJson setting;
        App app = App.Current as App;

        /// <summary>
        /// Indeterminate progress bar created in code, shown while a save request is pending and
        /// hidden by the matching callback branch or by a validation failure.
        /// </summary>
        ProgressBar bar;
        /// <summary>
        /// Push picker items; their order (close, tile only, all) must match the indices used in
        /// OnNavigatedTo and ListPicker_SelectionChanged.
        /// </summary>
        private ObservableCollection<MeListItem> pushItems = new ObservableCollection<MeListItem>();
        private ObservableCollection<MeListItem> languageItems = new ObservableCollection<MeListItem>();
        private string indexTo = "";

        public SettingPage()
        {
            InitializeComponent();
            // Appends the page name to the app's Action_Chain string each time a SettingPage
            // instance is constructed.
            app.Action_Chain += "SettingPage;";

            //代码中心调用拿出显示进度的ProgressBar的Style
            Style barstyle = (Style)Application.Current.Resources["PerformanceProgressBar"];
            // The bar style comes from application resources; without it the constructor throws
            // and the page cannot be built.
            if (barstyle == null)
            {
                throw new InvalidOperationException("The style was not found.");
            }

            bar = new ProgressBar() { IsIndeterminate = true, Style = barstyle };
            this.LayoutRoot.Children.Add(bar);
            // The bar is added to the layout hidden, so it appears only when a save handler makes
            // it visible.
            bar.Visibility = Visibility.Collapsed;

            // Back key is intercepted so that an open sex or relationship popup closes instead of
            // the page navigating away.
            this.BackKeyPress += new EventHandler<CancelEventArgs>(SettingPage_BackKeyPress);

            // The settings request is sent once per page instance, from the constructor and not on
            // every navigation; the returned id is what ProgressCallBack matches.
            GetSettingRequestId = app.netWork.GetSettings(this);

            InitializationPushList();

        }


        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            // Hides the bar and stops its indeterminate animation when leaving; OnNavigatedTo
            // turns IsIndeterminate back on.
            bar.Visibility = Visibility.Collapsed;
            bar.IsIndeterminate = false;
            this.bar.UpdateLayout();
            base.OnNavigatedFrom(e);
        }

        //初始化关于Push各项功能及时间 需求变更 push设置只有系统推送权限
        public void InitializationPushList()
        {
            //Push enable option include close, only tile, all push "PushOption"
            pushItems.Clear();
            MeListItem closePushItem = new MeListItem();
            closePushItem.TextName = AppResource.PushOptionsclosePush;
            pushItems.Add(closePushItem);

            MeListItem onlyTilePushItem = new MeListItem();
            onlyTilePushItem.TextName = AppResource.PushOptionsOnlyTile;
            pushItems.Add(onlyTilePushItem);

            MeListItem allPushItem = new MeListItem();
            allPushItem.TextName = AppResource.PushOptionsOpenAllPush;
            pushItems.Add(allPushItem);

            // This runs from the constructor, before OnNavigatedTo sets isListSelect, so
            // ListPicker_SelectionChanged returns early for any selection change raised here.
            PushServer.ItemsSource = pushItems;

            // Language items use the same index order as languageChoose_SelectionChanged: default,
            // simplified Chinese, US English.
            languageItems.Clear();
            MeListItem defaultLanguageItem = new MeListItem();
            defaultLanguageItem.TextName = AppResource.DefaultChoose;
            languageItems.Add(defaultLanguageItem);

            MeListItem chineseItem = new MeListItem();
            chineseItem.TextName = AppResource.SimplChinese;
            languageItems.Add(chineseItem);

            MeListItem englishItem = new MeListItem();
            englishItem.TextName = AppResource.UnitedStates;
            languageItems.Add(englishItem);
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            bar.IsIndeterminate = true;
            // Enables the picker handlers from here on, so the SelectedIndex assignment below is
            // treated as a real selection by ListPicker_SelectionChanged.
            isListSelect = true;
            try
            {
                // Reflects locally stored preferences from app.login.data; each toggle's content
                // switches between the open and close labels to match.
                if (app.login.data.isOpenLocation)
                {
                    Location.IsChecked = true;
                    Location.Content = AppResource.OpenShare;
                }
                else
                {
                    Location.IsChecked = false;
                    Location.Content = AppResource.CloseShare;
                }

                if (app.login.data.isSaveImage)
                {
                    SaveImage.IsChecked = true;
                    SaveImage.Content = AppResource.OpenShare;
                }
                else
                {
                    SaveImage.IsChecked = false;
                    SaveImage.Content = AppResource.CloseShare;
                }

                // Maps the stored push mode to picker index 0, 1 or 2; any other value falls back
                // to index 1, tile only.
                switch (app.login.data.isToastOpen)
                {
                    case PushServerEnum.ECloseAllPush:
                        PushServer.SelectedIndex = 0;
                        break;
                    case PushServerEnum.EOnlyTile:
                        PushServer.SelectedIndex = 1;
                        break;
                    case PushServerEnum.EOpenAllPush:
                        PushServer.SelectedIndex = 2;
                        break;
                    default:
                        PushServer.SelectedIndex = 1;
                        break;
                }

                // An index query value selects the starting pivot, e.g. index=2 opens the third
                // section; a missing key or a non-numeric value throws inside the inner try and is
                // swallowed, leaving the pivot unchanged.
                if (this.NavigationContext.QueryString.Count >0  )
                {
                    try
                    {
                        string index = this.NavigationContext.QueryString["index"].ToString();
                        if (!string.IsNullOrEmpty(index))
                        {
                            indexTo = index;
                            this.HomePivot.SelectedIndex = int.Parse(index);
                        }
                    }
                    catch (Exception)
                    {
 
                    }

                   
                }
            }
            catch (Exception)
            {
            }

            base.OnNavigatedTo(e);
        }

        /// <summary>
        /// 滑动切换视图
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HomePivot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Each pivot index swaps in its own application bar from page resources and sets the
            // first button's text and enablement; index 0 hides the bar entirely.
            switch (this.HomePivot.SelectedIndex)
            {
                case 0:
                    this.ApplicationBar = (ApplicationBar)Resources["AppBar3"];
                    this.ApplicationBar.IsVisible = false;
                    ((ApplicationBarIconButton)this.ApplicationBar.Buttons[0]).Text = AppResource.Sure;
                    ((ApplicationBarIconButton)this.ApplicationBar.Buttons[0]).IsEnabled = false;
                    break;
                case 1:
                    this.ApplicationBar = (ApplicationBar)Resources["AppBar1"];
                    this.ApplicationBar.IsVisible = true;
                    ((ApplicationBarIconButton)this.ApplicationBar.Buttons[0]).Text = AppResource.Sure;
                    ((ApplicationBarIconButton)this.ApplicationBar.Buttons[0]).IsEnabled = true;
                    break;
                case 2:
                    this.ApplicationBar = (ApplicationBar)Resources["AppBar2"];
                    this.ApplicationBar.IsVisible = true;
                    ((ApplicationBarIconButton)this.ApplicationBar.Buttons[0]).Text = AppResource.Sure;
                    // An empty ntype shows the password fields and enables the confirm button; a
                    // non-empty ntype hides both and shows the third-party login tips instead.
                    if (string.IsNullOrEmpty(app.login.data.ntype))
                    {
                        ((ApplicationBarIconButton)this.ApplicationBar.Buttons[0]).IsEnabled = true;
                        this.ApplicationBar.IsVisible = true;
                        this.PasswordGroup.Visibility = Visibility.Visible;
                        this.ThirdSNSLoginTips.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        ((ApplicationBarIconButton)this.ApplicationBar.Buttons[0]).IsEnabled = false;
                        this.ApplicationBar.IsVisible = false;
                        this.PasswordGroup.Visibility = Visibility.Collapsed;
                        this.ThirdSNSLoginTips.Visibility = Visibility.Visible;
                    }
                    break;
            }
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
        }

        public void ProgressCallBack(System.IO.Stream stream, int id)
        {
            // Control updates run through Dispatcher.BeginInvoke so they execute on the UI thread
            // whatever thread delivers the callback; the id checks are independent ifs, not an
            // else chain.
            Dispatcher.BeginInvoke(() =>
            {
                if (GetSettingRequestId == id)
                {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(GetSettingJson));
                    // Deserializes the JSON stream into GetSettingJson and keeps it in setting for
                    // later saves.
                    setting = (GetSettingJson)serializer.ReadObject(stream);
                    if (this.NavigationContext.QueryString.ContainsKey("country"))   //SelectAddress选择的地址
                    {
                        // Query string values replace the server's country, province and city, so
                        // an address chosen on the address page is shown and later saved.
                        setting.data.country = this.NavigationContext.QueryString["country"];
                        setting.data.province = this.NavigationContext.QueryString["province"];
                        setting.data.city = this.NavigationContext.QueryString["city"];
                    }

                    // The avatar comes from the login data's thumbnail URL, not from the settings
                    // response.
                    photo.Source = new BitmapImage(new Uri(app.login.data.THUMBNAIL_URL, UriKind.RelativeOrAbsolute));
                    
                    txbUserName.Text = app.login.data.username;
                    txtNiCheng.Text = setting.data.name;
                    // Only the exact values MALE and FEMALE set the sex text; any other value
                    // leaves the box unchanged.
                    if (setting.data.gender == "MALE")
                    {
                        txtSex.Text = AppResource.Male;
                    }
                    if (setting.data.gender == "FEMALE")
                    {
                        txtSex.Text = AppResource.Female;
                    }
                    // An empty birthday shows today's date; otherwise the string is parsed with
                    // Convert.ToDateTime.
                    if (string.IsNullOrEmpty(setting.data.birthday))
                    {
                        txtBirthday.Value = DateTime.Now.Date;
                    }
                    else
                    {
                        txtBirthday.Value = Convert.ToDateTime(setting.data.birthday);
                    }
                    
                    
                    

                    // Relationship codes TAKEN, SINGLE and OPEN each map to a resource label; an
                    // unknown code leaves the text unchanged.
                    if (setting.data.relationship == "TAKEN")
                    {
                        txtMarry.Text = AppResource.TAKEN;
                    }
                    if (setting.data.relationship == "SINGLE")
                    {
                       txtMarry.Text = AppResource.SINGLE;
                    }
                    if (setting.data.relationship == "OPEN")
                    {
                        txtMarry.Text = AppResource.OPEN;
                    }

                    txtPhone.Text = setting.data.phone_number;
                    // Joins the three parts with spaces and trims the result, e.g. an empty
                    // country, province A and city B gives "A B".
                    txtaddress.Text = (setting.data.country + " " + setting.data.province + " " + setting.data.city).Trim();
                    // An empty about_me shows the placeholder tip; the save handler and the focus
                    // handlers recognize it by comparing against the same resource.
                    if (string.IsNullOrEmpty(setting.data.about_me))
                    {
                        this.txtIntroduce.Text = AppResource.PersonSignedTips;
                    }
                    else
                    {
                        this.txtIntroduce.Text = setting.data.about_me.Trim();
                    }

                    // Server-side location visibility: only PUBLIC counts as checked.
                    if (setting.data.locpermissions == "PUBLIC")
                    {
                        selfLocation.IsChecked = true;
                        selfLocation.Content = AppResource.OpenShare;
                    }
                    else
                    {
                        selfLocation.IsChecked = false;
                        selfLocation.Content = AppResource.CloseShare;
                    }

                }
                // Save confirmations: each branch hides the bar and shows its own success message.
                if (SetInfoRequestId == id)
                {
                    bar.Visibility = Visibility.Collapsed;
                    MessageBox.Show(AppResource.SetInfoSuccess);
                }
                if (SetPwdRequestId == id)
                {
                    bar.Visibility = Visibility.Collapsed;
                    MessageBox.Show(AppResource.SetPasswordSuccess);
                    // Stores the EncryptHelper.EncryptTripleDES result for the new password box's
                    // text as it reads when the response arrives, not when the request was sent.
                    app.login.data.userpassword2 = EncryptHelper.EncryptTripleDES(this.txtNewPwd1.Text.Trim());

                }
                if (SetOtherRequestId == id)
                {
                    bar.Visibility = Visibility.Collapsed;
                    MessageBox.Show(AppResource.SetSuccess);
                }
            });
        }

        /// <summary>
        /// Returns false for every failed request and leaves the page unchanged.
        /// </summary>
        public bool ProgressCallBackFail(JosnCallBackData data, int id)
        {
            return false;
        }

        private void btnChange_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri(ConstData.UploadHeadImagePage, UriKind.Relative));
        }
        private void appbar_btnEnter_Click(object sender, EventArgs e)
        {
            string img = this.photo.Source.ToString();
            string nickName = txtNiCheng.Text;
            // Case-insensitive match of 1 to 20 characters, each a CJK ideograph from the given
            // range, a digit, an ASCII letter, an underscore or a hyphen; the check runs on the
            // untrimmed text, so e.g. "ab c" is rejected.
            Regex regex = new Regex("(?i)^(?=.{1,20}$)[一-龥0-9a-z_-]+$");
            if (!regex.IsMatch(nickName))
            {
                MessageBox.Show(AppResource.NiChengRegex);
                return;
            }
            if (!string.IsNullOrEmpty(nickName))
            {
                nickName = txtNiCheng.Text.Trim();
            }

            string sex = string.Empty;
            // Maps the displayed label back to a server code by comparing it with fixed English
            // and Chinese labels; any other text sends an empty sex.
            if (this.txtSex.Text == "Male" || this.txtSex.Text == "男")
            {
                sex = "MALE";
            }
            else if (this.txtSex.Text == "Female" || this.txtSex.Text == "女")
            {
                sex = "FEMALE";
            }

            string birth = this.txtBirthday.ValueString;
            string marry = string.Empty;

            // Same reverse mapping for relationship: Married, Single and Privacy, or their Chinese
            // labels, become TAKEN, SINGLE and OPEN; other text sends an empty value.
            if (this.txtMarry.Text == "Married" || this.txtMarry.Text == "已婚")
            {
                marry = "TAKEN";
            }
            else if (this.txtMarry.Text == "Single" || this.txtMarry.Text == "单身")
            {
                marry = "SINGLE";
            }
            else if (this.txtMarry.Text == "Privacy" || this.txtMarry.Text == "保密")
            {
                marry = "OPEN";
            }

            string phoneNumer = this.txtPhone.Text;
            // Together the two checks accept an empty number or exactly 11 digits: 12 characters
            // fail the length test, and a shorter string cannot hold the 11-digit run the regex
            // needs, e.g. 10 digits fails.
            Regex regPhone = new Regex("[0-9]{11,13}");
            if (!string.IsNullOrEmpty(phoneNumer)&& phoneNumer.Length > 11)
            {
                MessageBox.Show(AppResource.PhoneNumberIsWrong);
                return;
            }
            else if (!string.IsNullOrEmpty(phoneNumer) && !regPhone.IsMatch(phoneNumer))
            {
                MessageBox.Show(AppResource.PhoneNumberIsWrong);
                return;
            }

            string sig;
            // The placeholder tip counts as an empty signature.
            if (this.txtIntroduce.Text == AppResource.PersonSignedTips)
            {
                sig = "";
            }
            else
            {
                sig = this.txtIntroduce.Text.Trim();
            }
            // Signatures over 100 characters are cut to their first 100, e.g. 130 characters send
            // 100; either way the text then passes through ConstData.GetEncodeString.
            if (!string.IsNullOrEmpty(sig) && sig.Length > 100)
            {
                sig = ConstData.GetEncodeString(sig.Remove(100));
            }
            else
            {
                sig = ConstData.GetEncodeString(sig);
            }
            // Shows the bar before sending; the SetInfoRequestId branch in ProgressCallBack hides
            // it.
            this.bar.Visibility = Visibility.Visible;
            this.Focus();
            // Country, province and city come from setting, so this needs the GetSettings response
            // to have been parsed.
            SetInfoRequestId = app.netWork.SaveUserSettings(setting.data.country, setting.data.province, setting.data.city, nickName, sex, birth, marry, phoneNumer, sig, this);
        }

        private void appbar_btnEnterPwd_Click(object sender, EventArgs e)
        {
            // The bar is shown first and hidden again on each validation failure, so it stays
            // visible only while a request is pending.
            this.bar.Visibility = Visibility.Visible;
            // Empty text, or text equal to either placeholder resource, counts as no input.
            if (string.IsNullOrEmpty(this.txtNewPwd1.Text.Trim()) || string.IsNullOrEmpty(this.txtNewPwd2.Text.Trim())
                || this.txtNewPwd1.Text == AppResource.InputYourNewPwd || this.txtNewPwd2.Text == AppResource.MakeSureYourNewPwd)
            {
                this.bar.Visibility = Visibility.Collapsed;
                MessageBox.Show(AppResource.PwdCantBeNull);
                return;
            }
            string newPwd = this.txtNewPwd1.Text.Trim();
            string newPwd2 = this.txtNewPwd2.Text.Trim();
            // The pattern has no anchors, so a value passes if it contains a run of at least 6
            // ASCII letters or digits; both values must pass and then be equal before the request
            // is sent.
            Regex reg = new Regex("[a-z0-9A-Z]{6,16}");
            if (reg.IsMatch(newPwd) && reg.IsMatch(newPwd2))
            {
                if (newPwd == newPwd2)
                {
                    // The bar stays visible until the SetPwdRequestId branch of ProgressCallBack
                    // hides it.
                    SetPwdRequestId = app.netWork.SavePwdSettings(newPwd, this);
                }
                else
                {
                    this.bar.Visibility = Visibility.Collapsed;
                    MessageBox.Show(AppResource.DifferentPassword);
                }
            }
            else
            {
                this.bar.Visibility = Visibility.Collapsed;
                MessageBox.Show(AppResource.PasswordExpression);
            }
            
        }

        private void txtNewPwd1_GotFocus(object sender, RoutedEventArgs e)
        {
            // The Tag holds the placeholder text: gaining focus clears it, and losing focus with
            // nothing typed puts it back.
            if (this.txtNewPwd1.Text == this.txtNewPwd1.Tag.ToString())
            {
                this.txtNewPwd1.Text = string.Empty;
            }

        }

        private void txtNewPwd1_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(this.txtNewPwd1.Text))
            {
                this.txtNewPwd1.Text = this.txtNewPwd1.Tag.ToString();
            }
        }

        /// <summary>
        /// Same placeholder handling as the first password box, using this box's own Tag.
        /// </summary>
        private void txtNewPwd2_GotFocus(object sender, RoutedEventArgs e)
        {
            if (this.txtNewPwd2.Text == this.txtNewPwd2.Tag.ToString())
            {
                this.txtNewPwd2.Text = string.Empty;
            }
        }

        private void txtNewPwd2_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(this.txtNewPwd2.Text))
            {
                this.txtNewPwd2.Text = this.txtNewPwd2.Tag.ToString();
            }
        }

        private void appbar_btnEnterOther_Click(object sender, EventArgs e)
        {
            this.bar.Visibility = Visibility.Visible;
            // Sends constant values rather than reading any controls: searchable TRUE, location
            // PUBLIC, and "1" for both message permission arguments.
            string locationPermission = "PUBLIC";

            string messagePermission = "1";
            string searchable = "TRUE";
            SetOtherRequestId = app.netWork.SaveOtherSettings(searchable, locationPermission, messagePermission, messagePermission, this);
        }

        private void DatePicker_ValueChanged(object sender, DateTimeValueChangedEventArgs e)
        {

        }

        private void ListBigImage_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void ListBigImage_Unchecked(object sender, RoutedEventArgs e)
        {

        }

        private void SettingPage_BackKeyPress(object sender, CancelEventArgs e)
        {
            // BodyPanel is made non-hit-testable when a sex or relationship popup opens; in that
            // state Back closes both popups, re-enables the panel and cancels the navigation.
            if (!this.BodyPanel.IsHitTestVisible)
            {
                this.ppRelationShip.IsOpen = false;
                this.ppSex.IsOpen = false;
                this.BodyPanel.IsHitTestVisible = true;
                e.Cancel = true;
                return;
            }
        }

        private void txtSex_GotFocus(object sender, RoutedEventArgs e)
        {
            // Moves focus away from the text box, then opens the sex popup and blocks the body
            // panel until a choice or cancel restores it.
            this.Focus();
            this.ppSex.IsOpen = true;
            this.BodyPanel.IsHitTestVisible = false;
        }

        private void male_Click(object sender, RoutedEventArgs e)
        {
            this.ppSex.IsOpen = false;
            this.BodyPanel.IsHitTestVisible = true;
            // The tapped button's content becomes the displayed text, which appbar_btnEnter_Click
            // later maps back to a server code.
            this.txtSex.Text = ((Button)sender).Content.ToString();
        }
        private void txtMarry_GotFocus(object sender, RoutedEventArgs e)
        {
            this.Focus();
            this.ppRelationShip.IsOpen = true;
            this.BodyPanel.IsHitTestVisible = false;
        }

        private void weihun_Click(object sender, RoutedEventArgs e)
        {
            this.Focus();
            this.ppRelationShip.IsOpen = false;
            this.BodyPanel.IsHitTestVisible = true;
            // The chosen button's content becomes the relationship text, mapped back to a code
            // when the profile is saved.
            this.txtMarry.Text = ((Button)sender).Content.ToString();

        }

        private void txtaddress_GotFocus(object sender, RoutedEventArgs e)
        {
            this.Focus();
            // Opens the address picker page; ProgressCallBack reads the country, province and city
            // from this page's query string.
            NavigationService.Navigate(new Uri(ConstData.SelectAddress, UriKind.Relative));
        }

        private void cancelsex_Click(object sender, RoutedEventArgs e)
        {
            this.ppSex.IsOpen = false;
            this.BodyPanel.IsHitTestVisible = true;
        }

        private void cancelrelationship_Click(object sender, RoutedEventArgs e)
        {
            this.ppRelationShip.IsOpen = false;
            this.BodyPanel.IsHitTestVisible = true;
        }

        private void Location_Checked(object sender, RoutedEventArgs e)
        {
            // Location sharing is applied through the App object at once; this handler sends no
            // request of its own.
            app.OpenLocation();
            Location.Content = AppResource.OpenShare;
        }

        private void Location_Unchecked(object sender, RoutedEventArgs e)
        {
            app.CloseLocation();
            Location.Content = AppResource.CloseShare;
        }

        private void SaveImage_Checked(object sender, RoutedEventArgs e)
        {
            app.login.data.isSaveImage = true;
            SaveImage.Content = AppResource.OpenShare;
            // Persists the whole login object under the LoginInfo key after each toggle, so the
            // flag is stored together with it.
            IsolatedStorageHelper.SaveObject<LoginJosn>("LoginInfo", app.login);
        }

        private void SaveImage_Unchecked(object sender, RoutedEventArgs e)
        {
            app.login.data.isSaveImage = false;
            SaveImage.Content = AppResource.CloseShare;
            IsolatedStorageHelper.SaveObject<LoginJosn>("LoginInfo", app.login);
        }

        /// <summary>
        /// False until OnNavigatedTo runs; both picker handlers return early while it is false.
        /// </summary>
        private bool isListSelect;

        //推送事件选择
       private void ListPicker_SelectionChanged(object sender, SelectionChangedEventArgs e)
       {

           if (!isListSelect)
           {
               return;
           }

           ListPicker picker = sender as ListPicker;
           if (picker != null)
           {
               // Index order follows pushItems: 0 closes push, 1 keeps tile updates only, 2 opens
               // all push.
               switch (picker.SelectedIndex)
               {
                   case 0://关闭推送
                       app.ClosePushNotification();
                       break;
                   case 1://开启推送
                       app.OnlyTilePush();
                       break;
                   case 2://开启推送
                       app.OpenPushNotification();
                       break;
               }
           }
        }


        private void languageChoose_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (!isListSelect)
                {
                    return;
                }

                ListPicker picker = sender as ListPicker;
                if (picker != null)
                {
                    // Index 0 and any unexpected index store an empty language value, while 1 and
                    // 2 store zh-CN and en-US; app.InitializeLanguage then applies the setting,
                    // and any exception is swallowed.
                    switch (picker.SelectedIndex)
                    {
                        case 0:
                            AppSettingHelper.AddOrUpdateValue("language", "");
                            break;
                        case 1:
                            AppSettingHelper.AddOrUpdateValue("language", "zh-CN");
                            break;
                        case 2:
                            AppSettingHelper.AddOrUpdateValue("language", "en-US");
                            break;
                        default:
                            AppSettingHelper.AddOrUpdateValue("language", "");
                            break;
                    }
                    this.app.InitializeLanguage();

                }
            }
            catch (Exception)
            {
                
               
            }
       }

        /// <summary>
        /// 修改生日时间
        /// </summary>
       /// <param name="sender"></param>
        /// <param name="e"></param>
       private void txtBirthday_ValueChanged(object sender, DateTimeValueChangedEventArgs e)
       {
           DateTime curDate = DateTime.Now;
           // Dates before 1900-01-01 or after today are reset to today, e.g. a date in next year;
           // the toast appears only while pivot index 1 is selected.
           if (this.txtBirthday.Value<Convert.ToDateTime("1900-01-01") ||
               this.txtBirthday.Value>Convert.ToDateTime(curDate.ToShortDateString()))
           {
               if (this.HomePivot.SelectedIndex == 1)
               {
                   ConfigurationTools.Toast(AppResource.DateInvalid);
               }               
               // Builds today's date as year-month-day without zero padding and parses it back;
               // assigning Value raises this handler again, and that call takes the else branch
               // because today is in range.
               this.txtBirthdayView.Text = curDate.Year + "-" + curDate.Month + "-" + curDate.Day;
               this.txtBirthday.Value = Convert.ToDateTime(this.txtBirthdayView.Text);
           }
           else
           {
               this.txtBirthdayView.Text = this.txtBirthday.ValueString;
           }
       }

       private void btnClearImage_Click_1(object sender, RoutedEventArgs e)
       {

           try
           {
               // Deletion runs only after the user confirms with OK; any exception is swallowed.
               MessageBoxResult result = MessageBox.Show(AppResource.MakeSureClearImgCache, AppResource.TiShi, MessageBoxButton.OKCancel);
               if (MessageBoxResult.OK == result)
               {
                   new NetDownLoadImg().DeleteAllTmpimg();
                   MessageBox.Show(AppResource.DeleteImgCacheOver);
               }

           }
           catch
           {
           }
       }

       private void selfLocation_Checked_1(object sender, RoutedEventArgs e)
       {
           // Sends the location visibility to the server; no request id is stored for it, so no
           // ProgressCallBack branch reacts to its response.
           app.netWork.Security_Allpermissions("PUBLIC", this);
           selfLocation.Content = AppResource.OpenShare;
       }

       private void selfLocation_Unchecked_1(object sender, RoutedEventArgs e)
       {
           app.netWork.Security_Allpermissions("PRIVATE", this);
           selfLocation.Content = AppResource.CloseShare;

       }

       private void txtIntroduce_GotFocus_1(object sender, RoutedEventArgs e)
       {
            // Same placeholder pattern as the password boxes, but using the PersonSignedTips
            // resource instead of a Tag.
            if(this.txtIntroduce.Text == AppResource.PersonSignedTips)
            {
                this.txtIntroduce.Text = "";
            }    
       }

       private void txtIntroduce_LostFocus_1(object sender, RoutedEventArgs e)
       {
            if(string.IsNullOrEmpty(this.txtIntroduce.Text))
            {
                this.txtIntroduce.Text = AppResource.PersonSignedTips;
            }   
       }
    }
}
