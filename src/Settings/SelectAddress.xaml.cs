/*
 * Lets the user pick a country, province and city from three server-filled lists and passes the
 * choice to the settings page as query values. The country list is requested at construction.
 * Choosing a country requests its provinces and clears the cities, and choosing a province
 * requests its cities. Every reply comes to one callback, which tells the lists apart by comparing
 * its id with the stored request ids and then fills the matching list. The confirm button does
 * nothing until all three lists have a selection.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using syvinor.Network;

namespace syvinor.Settings
{
    public partial class SelectAddress : PhoneApplicationPage, INetCallBack
    {
        private App app = Application.Current as App;
        /// <summary>
        /// These hold the ids returned by the network calls, and ProgressCallBack matches each
        /// reply against them. A newer request overwrites the id, so an older reply for the same
        /// list no longer matches.
        /// </summary>
        private int CountryRequestId;
        private int ProvinceRequestId;
        private int CityRequestId;
        private CountryJson countryJson;
        private ProvinceJson provinceJson;
        private CityJson cityJson;
        public SelectAddress()
        {
            InitializeComponent();
            BulidApplicationBar();
            CountryRequestId = app.netWork.GetCountry(this);
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            ReceiveArgs();
        }

        private void ReceiveArgs()
        {

            // Only counts the query values; nothing is read from them.
            int len = NavigationContext.QueryString.Count;
        }

        /// <summary>
        /// 以编程方式添加应用程序栏按钮。
        /// </summary>
        public void BulidApplicationBar()
        {
            ApplicationBarIconButton sureButton = new ApplicationBarIconButton(new Uri("/Images/appbar_check.png", UriKind.Relative));
            sureButton.Text = AppResource.Sure;
            sureButton.Click += new EventHandler(appBarButton_Click);
            ApplicationBar.Buttons.Add(sureButton);
        }

        private void appBarButton_Click(object sender, EventArgs e)
        {
            if (country.SelectedItem == null || province.SelectedItem == null || city.SelectedItem == null)
            {
                return;
            }
            // The index value is left empty, so the URL begins ?index=&country=. Each name is
            // escaped, so "New York" becomes New%20York.
            string urlstr = "/Settings/SettingPage.xaml?index=";
            urlstr = urlstr + "&country=" + Uri.EscapeDataString(country.SelectedItem.ToString());
            urlstr = urlstr + "&province=" + Uri.EscapeDataString(province.SelectedItem.ToString());
            urlstr = urlstr + "&city=" + Uri.EscapeDataString(city.SelectedItem.ToString());
            // Navigates forward to a new SettingPage instance rather than going back.
            NavigationService.Navigate(new Uri(urlstr, UriKind.Relative));
        }

        public void ProgressCallBack(Stream stream, int id)
        {
            // Parsing and list updates run on the UI thread through the Dispatcher because they
            // touch the list controls.
            Dispatcher.BeginInvoke(() =>
               {
                   if (CountryRequestId == id)
                   {
                       DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(CountryJson));
                       countryJson = serializer.ReadObject(stream) as CountryJson;
                       CountryJsonDataData[] countries = countryJson.data.data;
                       // An empty array leaves the current entries in place; only a non-empty
                       // reply replaces them.
                       if (countries.Count() > 0)
                       {
                           if (country.Items.Count() > 0)
                           {
                               country.Items.Clear();
                           }
                           for (int i = 0; i < countries.Count(); i++)
                           {
                               country.Items.Add(countries[i].country);
                           }
                       }
                   }
                   if (ProvinceRequestId == id)
                   {
                       DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(ProvinceJson));
                       provinceJson = serializer.ReadObject(stream) as ProvinceJson;
                       ProvinceJsonDataData[] provinces = provinceJson.data.data;
                       if (provinces.Count() > 0)
                       {
                           if (province.Items.Count() > 0)
                           {
                               province.Items.Clear();
                           }
                           for (int i = 0; i < provinces.Count(); i++)
                           {
                               province.Items.Add(provinces[i].province);
                           }
                       }
                   }
                   if (CityRequestId == id)
                   {
                       DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(CityJson));
                       cityJson = serializer.ReadObject(stream) as CityJson;
                       CityJsonDataData[] cities = cityJson.data.data;
                       if (cities.Count() > 0)
                       {
                           if (city.Items.Count() > 0)
                           {
                               city.Items.Clear();
                           }
                           for (int i = 0; i < cities.Count(); i++)
                           {
                               city.Items.Add(cities[i].city);
                           }
                       }
                   }
               }
            );
        }

        /// <summary>
        /// Failures are ignored: the lists keep whatever they last showed, and false is returned.
        /// </summary>
        public bool ProgressCallBackFail(JosnCallBackData data, int id)
        {
            return false;
        }
        private void country_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The count check skips selection changes raised while the list is empty, such as
            // after Items.Clear.
            if ((country.Items.Count() > 0))
            {
                ProvinceRequestId = app.netWork.GetProvince(country.SelectedItem.ToString(), this);
                // Old cities are cleared at once because they belong to the previous country,
                // while the province list is replaced only when the new reply arrives.
                city.Items.Clear();
            }
        }

        private void province_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if((province.Items.Count() > 0))
            {
                // The selected country is sent along with the province, so the country list must
                // also have a selection here.
                CityRequestId = app.netWork.GetCity(country.SelectedItem.ToString(), province.SelectedItem.ToString(), this);
            }
        }
    }
    /// <summary>
    /// Country reply shape: data.data is an array of objects that each carry one country name.
    /// ProvinceJson and CityJson below repeat this pattern for provinces and cities.
    /// </summary>
    public class CountryJson
    {
        public string rsp
        {
            get;
            set;
        }
        public CountryJsonData data
        {
            get;
            set;
        }

    }
    public class CountryJsonData
    {
        public CountryJsonDataData[] data
        {
            get;
            set;
        }
    }
    public class CountryJsonDataData
    {
        public string country
        {
            get;
            set;
        }
    }
    public class ProvinceJson
    {
        public string rsp
        {
            get;
            set;
        }
        public ProvinceJsonData data
        {
            get;
            set;
        }

    }
    public class ProvinceJsonData
    {
        public ProvinceJsonDataData[] data
        {
            get;
            set;
        }
    }
    public class ProvinceJsonDataData
    {
        public string province
        {
            get;
            set;
        }
    }


    public class CityJson
    {
        public string rsp
        {
            get;
            set;
        }
        public CityJsonData data
        {
            get;
            set;
        }

    }
    public class CityJsonData
    {
        public CityJsonDataData[] data
        {
            get;
            set;
        }
    }
    public class CityJsonDataData
    {
        public string city
        {
            get;
            set;
        }
    }
}
