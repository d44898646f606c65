/*
 * A page that centres its map on the lat and lon query values. They are parsed with the invariant
 * culture, so "31.2" reads the same whatever the phone's language.
 */
using System;
using System.Device.Location;
using System.Globalization;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

namespace syvinor.Map
{
    /// <summary>
    /// 图片的位置：地图以 lat、lon 为中心
    /// </summary>
    public partial class BingMap : PhoneApplicationPage
    {
        public BingMap()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            string lat, lon;
            double latitude, longitude;
            if (this.NavigationContext.QueryString.TryGetValue("lat", out lat) && this.NavigationContext.QueryString.TryGetValue("lon", out lon)
                && double.TryParse(lat, NumberStyles.Float, CultureInfo.InvariantCulture, out latitude)
                && double.TryParse(lon, NumberStyles.Float, CultureInfo.InvariantCulture, out longitude))
            {
                // The current zoom level is kept. If either value is missing or fails to parse,
                // the map keeps its view: lat=31.2&lon=abc changes nothing.
                map.SetView(new GeoCoordinate(latitude, longitude), map.ZoomLevel);
            }
            base.OnNavigatedTo(e);
        }
    }
}
