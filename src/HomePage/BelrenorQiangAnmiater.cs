/*
 * Declares an internal enum whose four members are all assigned 0.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using Microsoft.Phone.Controls;
using System.Net.NetworkInformation;
using System.Runtime.Serialization.Json;
using Coding4Fun.Phone.Controls;
using syvinor.Network;
using Microsoft.Devices;
using System.IO.IsolatedStorage;
using syvinor.Unlogin;
using System.Windows.Media.Animation;
using hello.Misc;
using syvinor.Misc;
using System.Windows.Threading;
using syvinor.Controls;

namespace syvinor.HomePage
{
    enum BelrenorQiangAnmiater
    {
        /// <summary>
        /// Every member has the value 0, so all four compare equal to one another and to
        /// default(BelrenorQiangAnmiater), and converting any of them to int gives 0.
        /// </summary>
        EBelrenorQiangAnmiater0 = 0,
        EBelrenorQiangAnmiater1 = 0,
        EBelrenorQiangAnmiater2 = 0,
        EBelrenorQiangAnmiater3 = 0
    }
}
