/*
 * Exercises the camera page of a logged-in phone whose location is fixed through the
 * PHONE_LOCATION variable. It covers taking a picture or choosing one from the album, filters from
 * the list and from the filter market, blur, frame and rotation, voice notes, and the description
 * panel with title, location, tags, @friends and linked-account switches. It also covers the
 * upload that turns all of this into a server place. Camera opens the page, and for the album (id
 * 2) Edit waits until the picture, the market's reply and the pushed filter are in, so each album
 * test starts from a settled edit panel. Pixels, Filters and Stored read the page and isolated
 * storage back, and R and B take colour channels out of ARGB pixels.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using hello.Misc;
using Microsoft.Devices;
using syvinor.Message;
using Xunit;

namespace syvinor.Tests
{
    /// <summary>The camera page: the phone stands at West Lake (PHONE_LOCATION), the pictures are the stand-in's.</summary>
    public class CameraTests : IDisposable
    {
        const string Home = "Navigated: /HomePage/HomePage.xaml";
        /// <summary>
        /// The field initializer runs before the constructor body, so it captures the earlier
        /// value; xUnit creates one instance per test, so each test sets the location and Dispose
        /// puts it back.
        /// </summary>
        readonly string location = Environment.GetEnvironmentVariable("PHONE_LOCATION");

        public CameraTests() { Environment.SetEnvironmentVariable("PHONE_LOCATION", "30.2431,120.15"); }
        public void Dispose() { Environment.SetEnvironmentVariable("PHONE_LOCATION", location); }

        /// <summary>Logs in and opens the camera page; ?id=2 (the album) waits for the picture in the edit panel.</summary>
        static PhoneSession Camera(string id = "2", string user = "demo@belrenor.example", string password = "demo123")
        {
            var phone = PhoneSession.LoggedIn(user, password);
            phone.WaitFor(Home);
            phone.Run("go /Camera/CameraDefault.xaml?id=" + id);
            // Only the album waits for the edit panel; id 1 leaves the viewfinder open for the
            // shutter test.
            if (id == "2") Edit(phone);
            return phone;
        }

        /// <summary>Waits for the album's picture in the edit panel, with the filter market's reply in and its pushed
        /// filter (data.json's Lomo) fetched into the list.</summary>
        static void Edit(PhoneSession phone)
        {
            // The fourth app bar button reading OK and a 640x480 picture in image1 mark the album
            // picture as loaded.
            Shows(phone, "AppBar [3] OK");
            Shows(phone, "Image image1 Picture=640x480");
            // The market's reply is cached as FiltersList/FilterMarket.txt in isolated storage
            // before the pushed filter joins the list.
            Assert.True(phone.Host.WaitFor(() => Stored("FiltersList/FilterMarket.txt")));
            Assert.True(phone.Host.WaitFor(() => Filters(phone).Contains("Lomo")));
        }

        static void Shows(PhoneSession phone, string text)
        {
            // On failure, the message carries the whole screen dump, which shows what appeared
            // instead.
            Assert.True(phone.Host.WaitFor(() => phone.Show().Contains(text)), "Not shown: " + text + "\n" + phone.Show());
        }

        static int[] Pixels(PhoneSession phone, string image)
        {
            // A WriteableBitmap over the image's current source gives its ARGB pixels row by row,
            // so index y*width+x is the pixel at (x, y).
            return new WriteableBitmap((BitmapSource)((Image)phone.Host.Find(image)).Source).Pixels;
        }

        static string[] Filters(PhoneSession phone)
        {
            // The names come from the list's ItemsSource, so they follow the list's order rather
            // than what is realized on screen.
            return ((IEnumerable<ImageListItem>)((ListBox)phone.Host.Find("list")).ItemsSource).Select(i => i.SourceText).ToArray();
        }

        static bool Stored(string file)
        {
            // The check looks in the application's isolated store, where the app writes its cached
            // and temporary files.
            using (var store = IsolatedStorageFile.GetUserStoreForApplication()) return store.FileExists(file);
        }

        /// <summary>Taps the switch button until the viewfinder shows the given camera, then waits for it to open: a tap
        /// while the camera still focuses is let go, as on the phone.</summary>
        static void Turn(PhoneSession phone, VideoBrush brush, Popup opening, CameraType type)
        {
            // At most 30 taps are made; a tap during focusing is ignored, so the loop keeps
            // tapping until the brush's PhotoCamera reports the wanted CameraType.
            for (int i = 0; i < 30 && ((PhotoCamera)brush.Source).CameraType != type; i++) phone.Run("tap AFButton");
            // The camera counts as open only once the ProgressPopupCamera popup has closed again.
            Assert.True(phone.Host.WaitFor(() => ((PhotoCamera)brush.Source).CameraType == type && !opening.IsOpen));
        }

        /// <summary>
        /// For an ARGB pixel such as 0xFF336699, R gives 0x33 (51) and B gives 0x99 (153).
        /// </summary>
        static int R(int argb) { return (argb >> 16) & 0xff; }
        static int B(int argb) { return argb & 0xff; }

        [Fact]
        public void The_shutter_puts_the_viewfinders_picture_and_the_album_its_choice_in_the_edit_panel()
        {
            var phone = Camera("1");
            // The ChooseImage panel is visible before a picture is taken.
            Assert.Equal(Visibility.Visible, phone.Host.Find("ChooseImage").Visibility);
            var brush = (VideoBrush)phone.Host.Page.FindName("viewfinderBrush");
            var opening = (Popup)phone.Host.Find("ProgressPopupCamera");
            // The page must first attach a PhotoCamera to the viewfinder brush and close its
            // opening popup.
            Assert.True(phone.Host.WaitFor(() => brush.Source is PhotoCamera && !opening.IsOpen));
            Turn(phone, brush, opening, CameraType.FrontFacing);    // the front camera opens as the back one did, and so does the back one again
            Turn(phone, brush, opening, CameraType.Primary);
            phone.Run("tap ShutterButton");
            // The shutter's picture arrives square, at 480x480, in the edit panel, and the choose
            // panel is hidden.
            Shows(phone, "Image image1 Picture=480x480");
            Assert.Equal(Visibility.Collapsed, phone.Host.Find("ChooseImage").Visibility);

            phone.Run("go /Camera/CameraDefault.xaml?id=2");
            Edit(phone);
            // Choosing from the album leaves a copy named tmpChooseImg.jpg in isolated storage.
            Assert.True(Stored("tmpChooseImg.jpg"));
        }

        [Fact]
        public void A_filter_from_the_list_changes_the_pixels_and_the_original_brings_them_back()
        {
            var phone = Camera();
            // The built-in filters come first, then the pushed Lomo, then the Market entry; index
            // 1 is Sunny.
            Assert.Equal(new[] { "Original", "Sunny", "Cool", "Lomo", "Market" }, Filters(phone));
            var original = Pixels(phone, "image1");
            // This is the middle pixel of the 640x480 picture: row 240, column 320, index
            // 240*640+320 = 153920.
            int mid = 240 * 640 + 320;
            phone.Run("select list 1");
            var sunny = Pixels(phone, "image1");
            // Sunny must warm the picture: at the middle pixel, red rises by more than 5 and blue
            // falls by more than 5.
            Assert.True(R(sunny[mid]) > R(original[mid]) + 5 && B(sunny[mid]) < B(original[mid]) - 5);
            phone.Run("select list 0");
            // Original must bring back the very same pixel array, so the unfiltered pixels have to
            // be kept while a filter is shown.
            Assert.Equal(original, Pixels(phone, "image1"));
        }

        [Fact]
        public void Blur_keeps_a_sharp_circle_or_band_is_cancelled_or_applied_and_the_photo_gets_a_frame_and_turns()
        {
            var phone = Camera();
            var image1 = (Image)phone.Host.Find("image1");
            // With Sunny selected, app bar button 2 opens blur: image2 gets a 640x480 picture with
            // different pixels, and image1 is clipped to an ellipse.
            phone.Run("select list 1", "appbar 2");
            Shows(phone, "Image image2 Picture=640x480");
            Assert.IsType<EllipseGeometry>(image1.Clip);
            Assert.NotEqual(Pixels(phone, "image1"), Pixels(phone, "image2"));
            // Rect1BlurBtn switches the sharp area to a band; the drag moves it down by 40 and the
            // pinch scales it by 1.5.
            phone.Run("tap Rect1BlurBtn", "drag smallRect 0 40", "pinch smallRect 1.5");
            var band = Assert.IsType<RectangleGeometry>(image1.Clip).Rect;
            // After that drag and pinch, the band's Y must be 205 and its height 150.
            Assert.Equal((205.0, 150.0), (band.Y, band.Height));

            // App bar button 0 cancels blur, which removes the clip and leaves image1 with its
            // 640x480 picture.
            phone.Run("appbar 0");
            Assert.Null(image1.Clip);
            Shows(phone, "Image image1 Picture=640x480");
            // Opening blur again and applying it with button 1 gives a 616x616 picture.
            phone.Run("appbar 2", "appbar 1");
            Shows(phone, "Image image1 Picture=616x616");

            // Button 1 now toggles the frame, and RotationImageBtn turns the photo by 90 degrees.
            phone.Run("appbar 1", "tap RotationImageBtn");
            Shows(phone, "AppBar [1] Frame on");
            Assert.Equal(Visibility.Visible, phone.Host.Find("ImageFrame").Visibility);
            Assert.Equal(90, ((RotateTransform)phone.Host.Page.FindName("rotateTransform")).Angle);
        }

        [Fact]
        public void A_voice_note_is_recorded_listened_to_recorded_again_and_deleted()
        {
            var phone = Camera();
            // App bar button 0 starts recording, and tbAudioLen shows the running length.
            phone.Run("appbar 0");
            Shows(phone, "TextBlock tbAudioLen Text=\"Recording 2\"\"");
            // Done stops the recording, saves tmpAudio.wav and puts the recorded length on the app
            // bar.
            phone.Run("tap Done");
            Shows(phone, "AppBar [0] Recorded 2\"");
            Assert.True(phone.Host.WaitFor(() => Stored("tmpAudio.wav")));

            // Listening opens the shitingPause popup, which closes when playback ends.
            phone.Run("appbar 0", "tap shitingAudioBtn");
            var pause = (Popup)phone.Host.Find("shitingPause");
            Assert.True(pause.IsOpen);
            Assert.True(phone.Host.WaitFor(() => !pause.IsOpen));

            // chongxinAudioBtn drops the file to record again; the trailing newline in the
            // expected text makes Record match the whole label and not Recorded.
            phone.Run("appbar 0", "tap chongxinAudioBtn");
            Shows(phone, "AppBar [0] Record\n");
            Assert.False(Stored("tmpAudio.wav"));
            phone.Run("appbar 0");
            Shows(phone, "TextBlock tbAudioLen Text=\"Recording 1\"\"");
            // The half-second wait before Done gives a note shown as 1 rather than 2.
            phone.Run("wait 0.5", "tap Done");
            Shows(phone, "AppBar [0] Recorded 1\"");
            Assert.True(phone.Host.WaitFor(() => Stored("tmpAudio.wav")));

            // answer ok is queued before the tap, so the delete confirmation is answered with OK
            // as soon as it shows.
            phone.Run("appbar 0", "answer ok", "tap shanchuAudioBtn");
            phone.WaitFor("MessageBox: Delete this recording?");
            Shows(phone, "AppBar [0] Record\n");
            Assert.False(Stored("tmpAudio.wav"));
        }

        [Fact]
        public void Describing_caps_the_title_switches_the_location_takes_three_tags_and_ats_a_friend()
        {
            var phone = Camera();
            phone.Run("appbar 3");
            // The location text follows from the PHONE_LOCATION value set in the constructor.
            Shows(phone, "TextBlock locationDesc Text=\"Location:杭州 西湖\"");
            phone.Run("type TitleBoxText " + new string('x', 300));
            // Of the 300 characters typed, the title box keeps the first 280, and its counter then
            // reads 0.
            Assert.Equal(280, ((TextBox)phone.Host.Find("TitleBoxText")).Text.Length);
            Shows(phone, "TextBlock titleBoxNum Text=\"0\"");
            // Turning the location off asks for confirmation, which is answered OK in advance; the
            // description then stays on the page but is collapsed.
            phone.Run("answer ok", "tap locationBtn");
            Shows(phone, "TextBlock locationDesc Text=\"Location:杭州 西湖\" (collapsed)");
            // The second tap turns the location back on, and the trailing newline rules out the
            // (collapsed) suffix.
            phone.Run("tap locationBtn");
            Shows(phone, "TextBlock locationDesc Text=\"Location:杭州 西湖\"\n");

            phone.Run("tap tagBtn");
            Shows(phone, "TextBlock TagText Text=\"美食\"");
            // Worked through: the first three taps select three tags, the fourth is refused
            // because three are taken, and tapping the second tag again deselects it, so only the
            // first and third remain after app bar button 0 closes the panel.
            phone.Run("tap 美食", "tap 旅行", "tap 宠物", "tap 街拍", "tap 旅行", "appbar 0");
            Shows(phone, "TextBlock tagsText Text=\"Tags:美食; 宠物;\"");

            // The @friend list is read from the app's log-in data, so the test fills nearAtfriend
            // directly instead of asking the server.
            phone.Host.App.login.data.nearAtfriend = new List<SearchMyFollowJosnDataItme> { new SearchMyFollowJosnDataItme { username = "Lina" } };
            phone.Run("type TitleBoxText Hi", "tap atBtn");
            phone.WaitFor("Navigated: /Message/AtFriendPage.xaml");
            phone.Run("select nearlyAtFriendsList 0");
            // Choosing a friend appends @, the name and a space to the title.
            Shows(phone, "TextBox TitleBoxText Text=\"Hi@Lina \"");
            // sina2 isn't linked, so switching it on goes to the linking page, and coming back
            // keeps the title.
            phone.Run("check sina2 on");
            phone.WaitFor("Navigated: /Unlogin/TengxunLoginPage.xaml?index=sinaGuanLian");
            phone.Run("back");
            Assert.True(phone.Host.WaitFor(() => phone.Host.Page is syvinor.Camera.CameraDefault));
            Shows(phone, "TextBox TitleBoxText Text=\"Hi@Lina \"");
        }

        [Fact]
        public void A_linked_accounts_switch_shares_the_place_there_and_an_unlinked_one_leads_to_linking_it()
        {
            var phone = new PhoneSession();
            // Eight hex characters from a new Guid keep the user name and the uploaded title apart
            // from other tests' data.
            string name = "cam" + Guid.NewGuid().ToString("N").Substring(0, 8);
            phone.Run("tap wangyibigbtn", "type txtThirdUserName " + name, "type txtThirdPassword pass163", "appbar 0");
            phone.WaitFor(Home);
            phone.Run("go /Camera/CameraDefault.xaml?id=2");
            Edit(phone);
            phone.Run("appbar 3", "type TitleBoxText " + name);
            // An account that logged in through the 163 form has l163 switched on by default,
            // while sina2 stays off.
            Assert.Equal(true, ((ToggleButton)phone.Host.Find("l163")).IsChecked);
            Assert.Equal(false, ((ToggleButton)phone.Host.Find("sina2")).IsChecked);
            phone.Run("appbar 0");
            phone.WaitFor("MessageBox: Photo uploaded.");
            // The upload shares the place only to the switched-on account.
            Assert.Equal(new[] { "163" }, PhoneSession.Server.State.Places.Values.Single(p => p.Title == name).SharedTo);

            phone.Run("go /Camera/CameraDefault.xaml?id=2");
            Edit(phone);
            // Without a sina2 link, switching it on sends the user to link it instead.
            phone.Run("appbar 3", "check sina2 on");
            phone.WaitFor("Navigated: /Unlogin/TengxunLoginPage.xaml?index=sinaGuanLian");
        }

        [Fact]
        public void Uploading_posts_the_filtered_framed_picture_and_the_voice_note_as_a_place_that_followers_see()
        {
            var phone = Camera();
            string title = "Lake" + Guid.NewGuid().ToString("N").Substring(0, 8);
            phone.Run("select list 1");
            // This pixel lies near the top edge, at row 6, column 320 (6*640+320 = 4160), and is
            // taken before the frame so it can be compared with the uploaded framed picture.
            int unframed = Pixels(phone, "image1")[6 * 640 + 320];
            // Button 1 adds the frame, and button 0 starts a voice note.
            phone.Run("appbar 1", "appbar 0");
            Shows(phone, "TextBlock tbAudioLen Text=\"Recording 1\"\"");
            phone.Run("wait 0.5", "tap Done", "appbar 3");
            Shows(phone, "TextBlock locationDesc Text=\"Location:杭州 西湖\"");
            phone.Run("type TitleBoxText " + title, "tap tagBtn");
            Shows(phone, "TextBlock TagText Text=\"旅行\"");
            // The first app bar button 0 closes the tag panel, as in the describe test, and the
            // second sends the upload.
            phone.Run("tap 旅行", "appbar 0", "appbar 0");
            phone.WaitFor("MessageBox: Photo uploaded.");
            // Home was reached once at log-in, so a second navigation there means the page went
            // home after uploading.
            Assert.True(phone.Host.WaitFor(() => phone.Lines().Count(l => l == Home) == 2));

            var place = PhoneSession.Server.State.Places.Values.Single(p => p.Title == title);
            // The place must carry the demo user's id, the effect value sent for Sunny, the
            // location text, the note length and the frame flag.
            Assert.Equal(("1", "10", "杭州 西湖", 1, true), (place.UserId, place.Effect, place.LocDesc, place.AudioLength, place.Framed));
            Assert.Equal(new[] { "旅行" }, place.Tags);
            // The voice note is stored as WAV, whose bytes begin with RIFF; the server keys it by
            // the last segment of the place's Audio URL.
            Assert.StartsWith("RIFF", System.Text.Encoding.ASCII.GetString(PhoneSession.Server.State.Pictures[place.Audio.Split('/').Last()].Bytes, 0, 4));
            var picture = new BitmapImage();
            picture.SetSource(new MemoryStream(PhoneSession.Server.State.Pictures[place.Picture.Split('/').Last()].Bytes));
            var pixels = new WriteableBitmap(picture).Pixels;
            // In the 616x616 upload, mid is the centre pixel (308*616+308 = 190036) and edge is a
            // pixel near the top (8*616+308 = 5236).
            int mid = pixels[308 * 616 + 308], edge = pixels[8 * 616 + 308];
            // Centre red must exceed centre blue by 20, which shows Sunny was kept, and the edge's
            // blue must exceed the unframed pixel's by 100, which shows the frame is in the
            // uploaded picture.
            Assert.Equal((616, true, true), (picture.PixelWidth, R(mid) > B(mid) + 20, B(edge) > B(unframed) + 100));

            // Another demo account logs in and must see the new title on its home page.
            var lina = PhoneSession.LoggedIn("lina@belrenor.example", "lina123");
            lina.WaitFor(Home);
            Shows(lina, title);
        }

        [Fact]
        public void A_filter_from_the_market_is_downloaded_into_the_list_and_can_be_deleted_and_an_expired_one_is_not_offered()
        {
            var phone = Camera();
            // Index 4 is the Market entry, which opens the market's Filters pivot.
            phone.Run("select list 4");
            Shows(phone, "PivotItem Header=\"Filters\"");
            Shows(phone, "TextBlock Text=\"Vintage\"");
            // Faded is the expired filter and must not be offered.
            Assert.DoesNotContain("TextBlock Text=\"Faded\"", phone.Show());
            // Downloading places the filter in the list before the pushed Lomo and writes its
            // files under FiltersList/3.
            phone.Run("tap btnn02");
            Shows(phone, "Button btnn02 Content=\"Downloaded\"");
            Assert.Equal(new[] { "Original", "Sunny", "Cool", "Vintage", "Lomo", "Market" }, Filters(phone));
            Assert.True(Stored("FiltersList/3/render.png"));

            phone.Run("back");
            var original = Pixels(phone, "image1");
            phone.Run("select list 3");
            Assert.NotEqual(original, Pixels(phone, "image1"));
            // Holding the list shows the delete icons, and deleting row 3 removes the downloaded
            // filter again.
            phone.Run("hold list", "tap list 3 delIcon_Tap_1");
            Assert.Equal(new[] { "Original", "Sunny", "Cool", "Lomo", "Market" }, Filters(phone));
        }
    }
}
