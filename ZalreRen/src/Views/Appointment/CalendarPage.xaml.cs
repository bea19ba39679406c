/*
 * Builds one grid per month from a list of available dates, lays the days out in Monday-first week
 * rows, and lets the user tap an available day to select it. BuildCalendar creates every cell
 * along with a tap handler on its label and one on its box. Both handlers share the parallel lists
 * of available-day boxes and labels. On a tap they reset those cells to the plain colours, mark
 * the tapped cell red, and pass the chosen date to the CalendarViewModel and DateSelectedLabel.
 * The parameterless constructor builds at once from its binding context, while the
 * CalendarViewModel constructor leaves BuildCalendar to be called afterwards.
 */
using ZalreRen.Helpers;
using ZalreRen.Library.Logging;
using ZalreRen.Models.Internal;
using ZalreRen.ViewModels;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using ZalreRen.ViewModels.Appointment;
using ZalreRen.Resources;

namespace ZalreRen.Views.Appointment
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CalendarPage : ContentPageBase
	{
        /// <summary>
        /// Boxes of available days only, in creation order; the box at index i belongs with the
        /// label at _labels[i].
        /// </summary>
        List<BoxView> _boxViews;
        List<Label> _labels;
        /// <summary>
        /// Date picked by the last successful tap, written by both tap handlers.
        /// </summary>
        DateTime _daySelected;

        /// <summary>
        /// Builds immediately from the Availabilities of the binding context present after
        /// InitializeComponent, cast to AppointmentViewModel.
        /// </summary>
        public CalendarPage() : base("Appointment")
		{
			InitializeComponent();
			Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);

            _boxViews = new List<BoxView>();
            _labels = new List<Label>();
            BuildCalendar(((AppointmentViewModel)BindingContext).Availabilities);
        }

        /// <summary>
        /// Does not build the calendar, so the grids and both lists stay empty until BuildCalendar
        /// is called with the dates.
        /// </summary>
        public CalendarPage(CalendarViewModel calendarViewModel) : base("Appointment")
        {
            InitializeComponent();
            BindingContext = calendarViewModel;
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);

            _boxViews = new List<BoxView>();
            _labels = new List<Label>();
        }

        /// <summary>
        /// monthSlots holds the available dates, and each distinct month and year among them gets
        /// its own grid in CalendarLayout, so months without any slot are not shown.
        /// </summary>
        public void BuildCalendar(List<DateTime> monthSlots)
        {
            // A rebuild (the step loads again when it opens) replaces the months shown before.
            CalendarLayout.Children.Clear(); _boxViews.Clear(); _labels.Clear();
            // Months are ordered by the latest date in each group, which gives chronological order
            // because different month groups never overlap.
            foreach (var month in monthSlots.GroupBy(d => new MonthDefinition { Month = d.Month, Year = d.Year }).OrderBy(group => group.Max(m => m)).ToList())
            {
                var year = month.Key.Year;
                var monthNumber = month.Key.Month;
                var monthString = monthNumber < 10 ? string.Format("0{0}", monthNumber.ToString()) : monthNumber.ToString();
                // The first day of the month is parsed from a zero-padded MM/01/yyyy string with
                // the invariant culture, so month 3 becomes 03/01/ followed by the year.
                var day = DateTime.ParseExact(string.Format("{0}/{1}/{2}", monthString, "01", year), "MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                // Turns the Sunday-is-zero DayOfWeek into a Monday-first column: Monday gives 0,
                // Wednesday (3) gives 2, and Sunday gives (0 - 1 + 7) % 7 = 6.
                var monthStartDay = ((int)day.DayOfWeek - 1 + 7) % 7;
                var g = new Grid();
                var label = new Label { Text = (day.ToString("MMMM yyyy")).ToTitleCase() };
                label.HorizontalOptions = Xamarin.Forms.LayoutOptions.Start;
                label.VerticalOptions = Xamarin.Forms.LayoutOptions.Center;
                label.TextColor = Color.Black;
                label.FontAttributes = FontAttributes.Bold;
                label.Margin = new Thickness(15, 0);
                // The month title spans all seven columns of row 0, so day cells start at row 1.
                g.Children.Add(label, 0, 7, 0, 1);
                g.RowDefinitions.Add(new RowDefinition { Height = 45 });
                // index is the zero-based day, so the day number is index + 1. A cell goes to
                // column (index + monthStartDay) % 7 and row (index + monthStartDay) / 7 + 1. For
                // a month starting on Wednesday, day 6 (index 5) gives 7, which lands in column 0
                // of row 2.
                for (int index = 0; index < DateTime.DaysInMonth(year, monthNumber); index++)
                {
                    day.AddDays(index);
                    Color backgroundColorDay;
                    Color textColor;
                    // Days found in monthSlots get the white background and all others light gray,
                    // while the text colour is the same dark gray either way.
                    if (ContainsDate(monthSlots, monthNumber, index + 1))
                    {
                        backgroundColorDay = (Color)Application.Current.Resources["ValviviaWhiteColor"];
                        textColor = (Color)Application.Current.Resources["ValviviaDarkGrayColor"];

                    }
                    else
                    {
                        backgroundColorDay = (Color)Application.Current.Resources["ValviviaLightGrayColor"];
                        textColor = (Color)Application.Current.Resources["ValviviaDarkGrayColor"];
                    }
                    var boxview = new BoxView { BackgroundColor = backgroundColorDay, Margin = new Thickness(1) };
                    g.Children.Add(boxview, (index + monthStartDay) % 7, ((index + monthStartDay) / 7) + 1);
                    
                    var calendarLabel = BuildCalendarLabel((index + 1).ToString(), textColor);
                    Grid.SetRow(calendarLabel, ((index + monthStartDay) / 7) + 1);
                    Grid.SetColumn(calendarLabel, (index + monthStartDay) % 7);
                    
                    
                    // Only available cells enter the shared lists, so the highlight reset in the
                    // tap handlers touches those cells and nothing else.
                    if (ContainsDate(monthSlots, monthNumber, index + 1))
                    {
                        _boxViews.Add(boxview);
                        _labels.Add(calendarLabel);
                    }
                    TapGestureRecognizer tapDateLabelGesture = new TapGestureRecognizer();
                    // boxview and calendarLabel are declared inside the loop body, so each closure
                    // highlights the cell it was created for.
                    tapDateLabelGesture.Tapped += (s, e) => {
                        try
                        {
                            var actualLabel = s as Label;
                            // The label text is the day number, parsed again to check availability
                            // before any state changes.
                            if (actualLabel != null && ContainsDate(monthSlots, monthNumber, int.Parse(actualLabel.Text)))
                            {

                                _daySelected = new DateTime(year, monthNumber, int.Parse(actualLabel.Text));
                                ((CalendarViewModel)BindingContext).DateSelected = _daySelected;
                                // The quoted ' de ' parts are literal text placed between day,
                                // month and year, and the whole result is title-cased.
                                DateSelectedLabel.Text = _daySelected.ToString("dddd, dd' de 'MMMM' de 'yyyy").ToTitleCase();
                                // Every available cell is reset first so that only one day stays
                                // highlighted.
                                foreach (BoxView box in _boxViews)
                                {
                                    box.BackgroundColor = (Color)Application.Current.Resources["ValviviaWhiteColor"];
                                }

                                foreach (Label dayLabel in _labels)
                                {
                                    dayLabel.TextColor = (Color)Application.Current.Resources["ValviviaDarkGrayColor"];
                                }

                                // The captured cell is coloured last, after the reset, so it keeps
                                // the highlight.
                                boxview.BackgroundColor = (Color)Application.Current.Resources["ValviviaRedColor"];
                                calendarLabel.TextColor = (Color)Application.Current.Resources["ValviviaWhiteColor"];

                            }
                        }
                        catch (Exception exception)
                        {
                            Log.Error(GetType().Name, "Error tapping date on Calendar.", exception);
                        }
                    };

                    TapGestureRecognizer tapBoxGesture = new TapGestureRecognizer();
                    // Same selection logic as the label handler, for taps that hit the box behind
                    // the number.
                    tapBoxGesture.Tapped += (s, e) =>
                    {
                        try
                        {
                            var actualBoxView = s as BoxView;
                            // The box's position in _boxViews locates its label, because both
                            // lists are filled together in the same order.
                            var boxIndex = _boxViews.IndexOf(actualBoxView);
                            var actualLabel = _labels[boxIndex];
                            if (actualLabel != null && ContainsDate(monthSlots, monthNumber, int.Parse(actualLabel.Text)))
                            {

                                _daySelected = new DateTime(year, monthNumber, int.Parse(actualLabel.Text));
                               ((CalendarViewModel)BindingContext).DateSelected = _daySelected;
                                DateSelectedLabel.Text = _daySelected.ToString("dddd, dd' de 'MMMM' de 'yyyy").ToTitleCase();
                                foreach (BoxView box in _boxViews)
                                {
                                    box.BackgroundColor = (Color)Application.Current.Resources["ValviviaWhiteColor"];
                                }

                                foreach (Label dayLabel in _labels)
                                {
                                    dayLabel.TextColor = (Color)Application.Current.Resources["ValviviaDarkGrayColor"];
                                }

                                boxview.BackgroundColor = (Color)Application.Current.Resources["ValviviaRedColor"];
                                calendarLabel.TextColor = (Color)Application.Current.Resources["ValviviaWhiteColor"];

                            }
                        }
                        catch (Exception exception)
                        {
                            Log.Error(GetType().Name, "Error tapping day on Calendar.", exception);
                        }
                    };
                    calendarLabel.GestureRecognizers.Add(tapDateLabelGesture);
                    boxview.GestureRecognizers.Add(tapBoxGesture);

                    g.Children.Add(calendarLabel);
                    
                    // A day landing in column 0 starts a new week, so another row definition 45
                    // high is added.
                    if ((index + monthStartDay) % 7 == 0)
                    {
                        g.RowDefinitions.Add(new RowDefinition { Height = 45 });
                    }
                }
                // Month grids are appended to CalendarLayout in the sorted month order.
                CalendarLayout.Children.Add(g);
            }
        }

        /// <summary>
        /// Creates a centred, bold day-number label; grid placement and tap handling are left to
        /// the caller.
        /// </summary>
        private Label BuildCalendarLabel(string text, Color textColor)
        {
            return new Label
            {
                Text = text,
                HorizontalOptions = Xamarin.Forms.LayoutOptions.Center,
                VerticalOptions = Xamarin.Forms.LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = textColor,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(2)
            };
        }

        /// <summary>
        /// True when any date in availabilities has the given month and day, whatever its year.
        /// </summary>
        private bool ContainsDate(IEnumerable<DateTime> availabilities, int month, int day)
        {
            return availabilities.Any(c => c.Month == month && c.Day == day);
        }

	}
}
