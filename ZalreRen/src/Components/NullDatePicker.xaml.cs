/*
 * Pairs a text entry with a date picker so the field can stay empty until a date is chosen.
 * Focusing the entry hands focus to the picker. Choosing a date writes formatted text into the
 * entry and a date string into the two-way DateInput property, whose change handler parses that
 * string back into both controls.
 */
using System;
using Xamarin.Forms;

namespace ZalreRen.Components
{
    public partial class NullDatePicker : ContentView
    {
        /// <summary>
        /// Quoted parts are literals: a two-digit day, " de ", the full month name in the current
        /// culture, " de ", and a four-digit year.
        /// </summary>
        public static string FORMAT = "dd' de 'MMMM' de 'yyyy";
        public DateTime SelectedDate;

        public static readonly BindableProperty DateInputProperty =
            BindableProperty.Create("DateInput", typeof(string), typeof(NullDatePicker), "", BindingMode.TwoWay, propertyChanged: DateInputPropertyChanged);

        public string DateInput
        {
            get => (string)GetValue(DateInputProperty);
            set => SetValue(DateInputProperty, value);
        }

        private static void DateInputPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            NullDatePicker self = (NullDatePicker)bindable;

            var dateValue = newValue?.ToString();

            // Null or empty input leaves both controls unchanged. A string that Convert.ToDateTime
            // cannot parse throws a FormatException.
            if (!string.IsNullOrEmpty(dateValue))
            {
                var date = Convert.ToDateTime(dateValue);
                self.TextEntry.Text = date.ToString(FORMAT);
                self.Date.Date = date;
            }
        }

        public NullDatePicker()
        {
            InitializeComponent();
        }

        private void Text_OnFocused(object sender, FocusEventArgs e)
        {
            // The entry drops focus at once, and the picker is focused on a later main-thread
            // pass. Unfocusing an already focused picker first lets the Focus call take effect
            // again.
            TextEntry.Unfocus();

            Device.BeginInvokeOnMainThread(() =>
            {
                if (Date.IsFocused)
                {
                    Date.Unfocus();
                }

                Date.Focus();

                // Set date in fields only if they are empty
                if (string.IsNullOrEmpty(TextEntry.Text))
                {
                    setDateInFields(DateTime.Now);
                }
            });
        }

        private void Date_OnDateSelected(object sender, DateChangedEventArgs e)
        {
            SelectedDate = e.NewDate;

            if (string.IsNullOrEmpty(e.NewDate.ToString()))
            {
                TextEntry.Text = "";
            }
            else
            {
                setDateInFields(SelectedDate);
            }
        }

        private void setDateInFields(DateTime date)
        {
            TextEntry.Text = date.ToString(FORMAT);
            DateInput = date.ToString();
        }
    }
}
