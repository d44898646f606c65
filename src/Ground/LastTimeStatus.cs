/*
 * Three states for the last-time value: initialized, rolling fast, and stopped.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Runtime.Serialization.Json;
using syvinor.Misc;



namespace syvinor.Ground
{
    public enum LastTimeStatus
    {
        init,  //初始化
        roll,  //快速滚动
        stop  //停下来了
    }
}
