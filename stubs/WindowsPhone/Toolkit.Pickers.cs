// Stand-ins for the Silverlight Toolkit's pickers: ListPicker (a list that always has an item selected once it has
// items; ListPickerItems written in its XAML) and DatePicker (a date Value shown as ValueString; the host types the date
// a person picks on its page).
using System;
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Phone.Controls
{
    /// <summary>The toolkit's list picker: as on the phone, the first item is selected as soon as there are items.</summary>
    public class ListPicker : Selector
    {
        public object Header { get; set; }

        internal override void OnItemsRealized()
        {
            base.OnItemsRealized();
            if (SelectedIndex < 0 && CurrentItems.Count > 0) SelectedIndex = 0;
        }
    }

    /// <summary>An item written in the picker's XAML.</summary>
    public class ListPickerItem : ContentControl { }

    public class DateTimeValueChangedEventArgs : EventArgs { }

    /// <summary>The toolkit's date picker: Value starts at today; a change raises ValueChanged.</summary>
    public class DatePicker : Control
    {
        DateTime? value = DateTime.Now.Date;
        public object Header { get; set; }
        public event EventHandler<DateTimeValueChangedEventArgs> ValueChanged;

        public DateTime? Value
        {
            get { return value; }
            set
            {
                if (this.value == value) return;
                this.value = value;
                ValueChanged?.Invoke(this, new DateTimeValueChangedEventArgs());
            }
        }

        public string ValueString { get { return value == null ? "" : string.Format("{0:d}", value); } }
    }
}
