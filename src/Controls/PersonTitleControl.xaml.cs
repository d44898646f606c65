/*
 * Profile header whose setters write a name, sex, address, button label and signature text into
 * named elements and toggle the visibility of three star badges, an address icon and a sign icon.
 * Taps on the button and on an image are raised again as PersonBtnClick and PersonModifyClick,
 * with the control as sender. No state is kept, so the setters can be called in any order.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace syvinor.Controls
{
    public partial class PersonTitleControl : UserControl
    {
        public PersonTitleControl()
        {
            // Required to initialize variables
            InitializeComponent();
        }

        public void SetPersonName(string name)
        {
            this.PersonName.Text = name;
        }

        public void SetPersonSex(string sex)
        {
            this.PersonSex.Text = sex;
        }

        /// <summary>
        /// Each of the three star setters toggles only its own image; showing one badge does not
        /// hide the others.
        /// </summary>
        public void SetStarUser(bool isStar)
        {
            if (isStar)
            {
                this.starImage.Visibility = Visibility.Visible;
            }
            else
            {
                this.starImage.Visibility = Visibility.Collapsed;
            }
        }
        public void SetStarUser_blue(bool isStar)
        {
            if (isStar)
            {
                this.starImage_blue.Visibility = Visibility.Visible;
            }
            else
            {
                this.starImage_blue.Visibility = Visibility.Collapsed;
            }
        }
        public void SetStarUser_red(bool isStar)
        {
            if (isStar)
            {
                this.starImage_red.Visibility = Visibility.Visible;
            }
            else
            {
                this.starImage_red.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// The address icon is hidden for null or empty text, but the text is still assigned in
        /// both cases.
        /// </summary>
        public void SetPersonAdd(string add)
        {
            if (string.IsNullOrEmpty(add))
            {
                this.PersonAddImg.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.PersonAddImg.Visibility = Visibility.Visible;
            }
            this.PersonAdd.Text = add;
        }

        public void SetPersonBtnText(string text)
        {
            this.PersonBtn.Content = text;
        }

        public void SetPersonSignenVisitiable(bool visitable)
        {
            if (visitable)
            {
                this.personSignImg.Visibility = Visibility.Visible;
            }
            else
            {
                this.personSignImg.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Written as given with no fallback, unlike SetPersonTitle, which substitutes a resource
        /// string for empty input.
        /// </summary>
        public void SetPersonSelfSigned(string aText)
        {
            myTextTips.Text = aText;
        }

        /// <summary>
        /// Null or empty input shows the resource prompt AppResource.PersonSignedTips instead of a
        /// blank line.
        /// </summary>
        public void SetPersonTitle(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                this.myText.Text = AppResource.PersonSignedTips;
            }
            else
            {
                this.myText.Text = text;
            }
        }

        public event EventHandler<RoutedEventArgs> PersonBtnClick;

        private void PersonBtn_Click(object sender, RoutedEventArgs e)
        {
            EventHandler<RoutedEventArgs> handler = PersonBtnClick;
            if (handler != null)
            {
                handler(this, e);
            }
        }


        public event EventHandler<RoutedEventArgs> PersonModifyClick;

        /// <summary>
        /// Forwards the image tap's event args to PersonModifyClick, copying the handler first so
        /// an unsubscribe cannot null it mid-call.
        /// </summary>
        private void Image_Tap(object sender, GestureEventArgs e)
        {
            EventHandler<RoutedEventArgs> handler = PersonModifyClick;
            if (handler != null)
            {
                handler(this, e);
            }
        }



    }
}
