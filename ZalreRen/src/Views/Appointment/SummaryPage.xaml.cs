/*
 * Lists an appointment's choices in SummaryLayout as pairs of labels, a bold grey title over a
 * bold black value. It adds a horizontal strip of the appointment's pictures and points the main
 * action at either confirming or cancelling. The rows are plain labels filled by BuildGrid rather
 * than bindings, so a selection that changes later appears only after BuildGrid runs again.
 * BuildGrid sets which rows are tried and in what order, and AddRow drops any empty value.
 */
using System.Linq;
using ZalreRen.Resources;
using ZalreRen.ViewModels.Appointment;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;
using ScrollView = Xamarin.Forms.ScrollView;

namespace ZalreRen.Views.Appointment
{
    /// <summary>
    /// Last step of an appointment, or the view of an appointment already booked. The rows are
    /// built by BuildGrid from the view model's selections.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SummaryPage : ContentPageBase
    {
        /// <summary>
        /// Used by the obsolete AppointmentViewModel; the BindingContext stays unset.
        /// </summary>
        public SummaryPage() : base("Appointment")
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
        }

        public SummaryPage(SummaryViewModel summaryViewModel) : base("Appointment")
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            BindingContext = summaryViewModel;
        }

        /// <summary>
        /// Rebuilds the summary from the current selections; a selection left empty shows no row.
        /// A new appointment is confirmed with the main action, an existing one is cancelled.
        /// </summary>
        public void BuildGrid(SummaryViewModel summaryViewModel)
        {
            // Clearing first makes each call replace the earlier rows instead of appending a
            // second copy of them.
            SummaryLayout.Children.Clear();

            AddRow(Literals.ValviviaOfficialService, summaryViewModel.DealerSelected?.Name);

            var vehicle = summaryViewModel.VehicleSelected;
            if (vehicle != null)
            {
                // Empty parts are dropped before joining. A name N, no model and a plate P give "N
                // - P" rather than "N -  - P", and with all three empty the result is empty and no
                // row is added.
                AddRow(Literals.Vehicle, string.Join(" - ", new[] { vehicle.Name, vehicle.ModelName, vehicle.Plate }.Where(x => !string.IsNullOrEmpty(x))));
            }

            var reason = summaryViewModel.ReasonSelected;
            if (reason != null)
            {
                // Reason R with explanation E shows as "R: E"; with no explanation it shows just
                // "R", without a trailing colon.
                AddRow(Literals.Reason, string.IsNullOrEmpty(reason.Explanation) ? reason.Reason : reason.Reason + ": " + reason.Explanation);
            }

            // With a slot the date carries its hour; without one the date and the moment of the
            // day are shown.
            if (!string.IsNullOrEmpty(summaryViewModel.DateAndHourSelected))
            {
                AddRow(Literals.Date, summaryViewModel.DateAndHourSelected);
            }
            else if (summaryViewModel.DateSelected != default)
            {
                // The date is written day first, with two digits for day and month and four for
                // the year. The "/" in the format is replaced by the current culture's date
                // separator, so some cultures show dots or dashes instead.
                AddRow(Literals.Date, summaryViewModel.DateSelected.ToString("dd/MM/yyyy"));
            }

            // This row does not depend on the date branch above, so a selected moment of the day
            // shows even next to a date that already carries its hour.
            AddRow(Literals.DayMoment, summaryViewModel.DayMomentSelected?.Name);
            AddRow(Literals.Assessor, summaryViewModel.AssessorSelected?.Name);

            if (summaryViewModel.MobilityServicesSelected != null)
            {
                // A list that is not null but empty joins to an empty string, which AddRow drops,
                // so no row appears for it.
                AddRow(Literals.MobilityServices, string.Join(", ", summaryViewModel.MobilityServicesSelected.Select(x => x.Name)));
            }

            if (summaryViewModel.PrestigeServicesSelected != null)
            {
                AddRow(Literals.PrestigeServices, string.Join(", ", summaryViewModel.PrestigeServicesSelected.Select(x => x.Name)));
            }

            if (summaryViewModel.PromosSelected != null)
            {
                AddRow(Literals.Promos, string.Join(", ", summaryViewModel.PromosSelected.Select(x => x.Title)));
            }

            if (summaryViewModel.Images != null && summaryViewModel.Images.Any())
            {
                var images = new StackLayout { Orientation = StackOrientation.Horizontal, Margin = new Thickness(25, 10) };
                foreach (var image in summaryViewModel.Images)
                {
                    images.Children.Add(new Image { Source = image.ImageSource, Aspect = Aspect.AspectFill, WidthRequest = 100, HeightRequest = 100 });
                }

                SummaryLayout.Children.Add(new Label { Text = Literals.Image, Margin = new Thickness(25, 10, 25, 0), FontAttributes = FontAttributes.Bold, TextColor = (Color)Application.Current.Resources["ValviviaDarkGrayColor"] });
                SummaryLayout.Children.Add(new ScrollView { Orientation = ScrollOrientation.Horizontal, Content = images });
            }

            if (summaryViewModel.ConfirmAppointment)
            {
                // MainLabel takes the command's name as a string, not the command object; nameof
                // keeps that name in step if the view model's command is renamed.
                MainLabel.Command = nameof(SummaryViewModel.NextCommand);
                MainLabel.ActionText = Literals.ConfirmAppointment;
            }
            else
            {
                MainLabel.Command = nameof(SummaryViewModel.CancelCommand);
                MainLabel.ActionText = Literals.CancelAppointment;
            }
        }

        /// <summary>
        /// The title label gets a top margin and the value label a bottom margin, so each pair sits
        /// close together and pairs stand 10 apart. The colour and font-size keys must exist in the
        /// application resources, or the lookup throws.
        /// </summary>
        private void AddRow(string title, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            SummaryLayout.Children.Add(new Label
            {
                Text = title,
                Margin = new Thickness(25, 10, 25, 0),
                FontAttributes = FontAttributes.Bold,
                TextColor = (Color)Application.Current.Resources["ValviviaDarkGrayColor"]
            });
            SummaryLayout.Children.Add(new Label
            {
                Text = value,
                Margin = new Thickness(25, 0, 25, 10),
                FontSize = (double)Application.Current.Resources["BodyFontSize"],
                FontAttributes = FontAttributes.Bold,
                TextColor = (Color)Application.Current.Resources["ValviviaBlackColor"]
            });
        }
    }
}
