/*
 * Plain holder for three strings, rsp, id and msg, that the network layer passes to each page's
 * ProgressCallBackFail when a request fails.
 */
using System.Windows;
using System.Windows.Resources;
using System.IO.IsolatedStorage;
using syvinor.Misc;
using System.Runtime.Serialization.Json;
using System.Windows.Controls;
using Microsoft.Phone.Controls;

namespace syvinor.Network
{
   public class JosnCallBackData
   {
       public string rsp { set; get; }
       public string id { set; get; }
       public string msg { set; get; }
   }
}
