/*
 * Supplies the insurance step: Load builds the all-risk and third-party models, the two select
 * commands update their selection flags, colours and the responsibility answers, and NextCommand
 * checks that state before moving on. The commands read AllRiskInsurance and ThirdPartyInsurance,
 * so Load must run before any of them.
 */
using ZalreRen.Models;
using ZalreRen.Views.Appointment;
using Xamarin.Forms;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using ZalreRen.Library.Logging;

namespace ZalreRen.ViewModels.Appointment
{
    /// <summary>
    /// View model for the insurance step. The customer picks all-risk or third-party; third-party
    /// also requires saying whether the user was responsible.
    /// </summary>
    public class InsuranceTypeSelectionViewModel : AppointmentBaseViewModel
    {
        public InsuranceTypeSelectionViewModel()
        {
            CurrentPage = new InsuranceTypeSelectionPage(this);
        }

        /// <summary>
        /// Each call creates new models, so an earlier selection is dropped whenever the step loads
        /// again.
        /// </summary>
        protected override Task Load()
        {
            AllRiskInsurance = new InsuranceModel("AllRisk", Color.Transparent);
            ThirdPartyInsurance = new InsuranceModel("ThirdParty", Color.Transparent);
            // Insurances holds the same two instances as the properties, so a change made through
            // either is seen by both.
            Insurances = new System.Collections.ObjectModel.ObservableCollection<InsuranceModel>
            {
                AllRiskInsurance,
                ThirdPartyInsurance
            };
            // Null means neither responsibility option is chosen yet, which the Next check treats
            // as incomplete.
            IsUserResponsableSelected = null;
            IsUserNotResponsableSelected = null;
            return base.Load();
        }

        public override ICommand NextCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // An early return while a navigation is running keeps a double tap from
                    // validating and navigating twice.
                    if (IsLoading)
                        return;

                    BeginLoad();
                    try
                    {
                        // Blocks the step if no insurance is chosen, or if third-party is chosen
                        // without either responsibility answer. && binds tighter than ||, so these
                        // are two separate conditions.
                        if (ThirdPartyInsurance.IsSelected && IsUserResponsableSelected != true && IsUserNotResponsableSelected != true || (ThirdPartyInsurance.IsSelected || AllRiskInsurance.IsSelected) == false)
                        {
                            // For example, third-party selected with both answers null makes the
                            // first condition true and shows this alert, while all-risk selected
                            // makes both conditions false and navigation goes ahead.
                            await Application.Current.MainPage.DisplayAlert("Atención","Debes seleccionar el tipo de seguro", "Aceptar");
                            return;
                        }
                        await NextPage();
                    }
                    finally
                    {
                        // Also runs after the alert's early return, so the loading state is always
                        // released.
                        EndLoad();
                    }
                });
            }
        }

        /// <summary>
        /// Makes the two insurance options mutually exclusive and highlights the chosen one. Any
        /// parameter other than "AllRisk" selects third-party.
        /// </summary>
        public ICommand SelectInsurance
        {
            get
            {
                return new Command((i) =>
                {
                    // A parameter that is not a string casts to null here and goes to the
                    // third-party branch.
                    if (i as string == "AllRisk")
                    {
                        AllRiskInsurance.IsSelected = true;
                        AllRiskInsurance.Color = (Color)Application.Current.Resources["ValviviaRedColor"];
                        ThirdPartyInsurance.IsSelected = false;
                        ThirdPartyInsurance.Color = Color.Transparent;
                        // All-risk does not ask about responsibility, so any earlier answer is
                        // cleared.
                        IsUserResponsableSelected = null;
                        IsUserNotResponsableSelected = null;
                    }
                    else
                    {
                        // This branch keeps any earlier responsibility answer, so switching back
                        // to third-party keeps the previous choice.
                        ThirdPartyInsurance.IsSelected = true;
                        ThirdPartyInsurance.Color = (Color)Application.Current.Resources["ValviviaRedColor"];
                        AllRiskInsurance.IsSelected = false;
                        AllRiskInsurance.Color = Color.Transparent;
                    }
                    
                    // All four notifications are raised whichever branch ran, so bindings re-read
                    // both models and both answers.
                    OnPropertyChanged(nameof(AllRiskInsurance));
                    OnPropertyChanged(nameof(ThirdPartyInsurance));
                    OnPropertyChanged(nameof(IsUserResponsableSelected));
                    OnPropertyChanged(nameof(IsUserNotResponsableSelected));
                });
            }
        }

        /// <summary>
        /// Any parameter other than "User" marks the user as not responsible.
        /// </summary>
        public ICommand SelectResponsable
        {
            get
            {
                return new Command((i) =>
                {
                    if (i as string == "User")
                    {
                        // This command always leaves the two flags opposite, which is enough to
                        // satisfy the third-party check in NextCommand.
                        IsUserResponsableSelected = true;
                        IsUserNotResponsableSelected = false;
                        
                    }
                    else
                    {
                        IsUserResponsableSelected = false;
                        IsUserNotResponsableSelected = true;
                    }
                    
                    OnPropertyChanged(nameof(IsUserResponsableSelected));
                    OnPropertyChanged(nameof(IsUserNotResponsableSelected));
                });
            }
        }

        /// <summary>
        /// Makes the same changes and raises the same notifications as the SelectInsurance command
        /// body.
        /// </summary>
        private void SelectInsuranceType(object i)
        {
            if (i as string == "AllRisk")
            {
                AllRiskInsurance.IsSelected = true;
                AllRiskInsurance.Color = (Color)Application.Current.Resources["ValviviaRedColor"];
                ThirdPartyInsurance.IsSelected = false;
                ThirdPartyInsurance.Color = Color.Transparent;
                IsUserResponsableSelected = null;
                IsUserNotResponsableSelected = null;
            }
            else
            {
                ThirdPartyInsurance.IsSelected = true;
                ThirdPartyInsurance.Color = (Color)Application.Current.Resources["ValviviaRedColor"];
                AllRiskInsurance.IsSelected = false;
                AllRiskInsurance.Color = Color.Transparent;
            }

            OnPropertyChanged(nameof(AllRiskInsurance));
            OnPropertyChanged(nameof(ThirdPartyInsurance));
            OnPropertyChanged(nameof(IsUserResponsableSelected));
            OnPropertyChanged(nameof(IsUserNotResponsableSelected));
        }
    }
}
