/*
 * Plain data shape for a badge-list reply: an id plus a data block that holds a total count as
 * text and an array of badge items.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Runtime.Serialization.Json;
using Microsoft.Phone.Controls;

using syvinor.Misc;
using syvinor.Network;

namespace syvinor.Person
{
    public class BadgeListJosn
    {
        public string id;
        public BadgeListJosnData data;
    }

    public class BadgeListJosnData
    {
        /// <summary>
        /// The count is kept as text, so callers must parse it before doing arithmetic with it.
        /// </summary>
        public string total;
        public Misc.ClassDataModel.BadgeListJosnDataData[] data;
    }
}
