/*
 * Drives the profile edit page and the preference polls from one shared state. Load copies the
 * service's cached customer into CurrentCustomer and marks a poll option selected when a saved
 * preference matches it; taps then toggle options in place. Saving the form validates it, sends a
 * customer built from the cached one plus the form's values, reads it back, and counts it as
 * stored only if the read-back values match. Saving a poll sends the selected options of all three
 * polls as preferences. The questionnaire chains four pages, then saves the preferences and then
 * the customer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using CommonServiceLocator;
using Plugin.Connectivity;
using Xamarin.Forms;
using ZalreRen.Library.Configuration;
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Dtos;
using ZalreRen.Library.Logging;
using ZalreRen.Models;
using ZalreRen.Resources;
using ZalreRen.Views.Polls;

namespace ZalreRen.ViewModels
{
    /// <summary>
    /// The customer's profile: the edit page and the four preference polls share this one
    /// instance. Edits stay on CurrentCustomer and the poll options until they are saved to the
    /// customer service; the polls are saved as the customer's preferences.
    /// </summary>
    public class CustomerViewModel : BaseViewModel
    {
        /// <summary>
        /// Preference types; each selected poll option is saved as one preference of its poll's
        /// type with the option's IconName as value.
        /// </summary>
        public const string WaitingPreference = "waitingTime";
        public const string ChannelPreference = "preferedChannel";
        public const string FavoriteDrinkPreference = "favoriteDrink";

        private readonly ICustomerService _customerService;
        private readonly IAuthenticationService _authenticationService;
        private CustomerModel _currentCustomer;

        public CustomerViewModel(ICustomerService customerService, IAuthenticationService authenticationService, IPrestigeConfiguration prestigeConfiguration)
        {
            _customerService = customerService;
            _authenticationService = authenticationService;
            PrestigeConfiguration = prestigeConfiguration;
            // Created once with an empty AddressModel, so MapCustomer can write the street line
            // into it before anything is loaded.
            _currentCustomer = new CustomerModel { Address = new AddressModel() };

            // The options are fixed here. Each IconName is the value saved as a preference and,
            // prefixed with "ic_", the icon shown. The same IconName can appear in two polls, such
            // as coffee, because the preference type keeps them apart.
            WaitingTastes = new ObservableCollection<TasteModel>
            {
                new TasteModel { IconName = "coffee", Label = "Tomar un café" },
                new TasteModel { IconName = "press", Label = "Leer la prensa" },
                new TasteModel { IconName = "wifi", Label = "Navegar por internet" },
                new TasteModel { IconName = "showroom", Label = "Ver las novedades de la exposición" }
            };
            ChannelTastes = new ObservableCollection<TasteModel>
            {
                new TasteModel { IconName = "phone", Label = Literals.Phone },
                new TasteModel { IconName = "email", Label = Literals.Email },
                new TasteModel { IconName = "chat", Label = Literals.Chat }
            };
            FavoriteDrinkTastes = new ObservableCollection<TasteModel>
            {
                new TasteModel { IconName = "coffee", Label = "Café" },
                new TasteModel { IconName = "tea", Label = "Té" },
                new TasteModel { IconName = "water", Label = "Agua" },
                new TasteModel { IconName = "soft_drink", Label = "Refresco" }
            };

            // Connectivity is read here; App updates it on every change.
            IsConnected = CrossConnectivity.Current.IsConnected;
        }

        public IPrestigeConfiguration PrestigeConfiguration { get; }

        /// <summary>
        /// Replacing the instance notifies, and bindings then follow the new object. The shown code
        /// only ever writes into the existing instance.
        /// </summary>
        public CustomerModel CurrentCustomer
        {
            get => _currentCustomer;
            set { _currentCustomer = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// A new profile photo (JPEG bytes) picked on the edit page; uploaded with the next save.
        /// </summary>
        public byte[] ProfileImage { get; set; }

        /// <summary>
        /// Each collection is the item list of one poll page. The option objects are shared, so a
        /// toggle made on one page is seen wherever the same collection is bound.
        /// </summary>
        public ObservableCollection<TasteModel> WaitingTastes { get; }
        public ObservableCollection<TasteModel> ChannelTastes { get; }
        public ObservableCollection<TasteModel> FavoriteDrinkTastes { get; }

        /// <summary>
        /// Tapping an option toggles it; the list's selection is cleared again so the same option
        /// can be tapped twice.
        /// </summary>
        public TasteModel WaitingTasteSelected
        {
            get => null;
            set { Toggle(value); OnPropertyChanged(); }
        }

        public TasteModel ChannelTasteSelected
        {
            // Same toggle-and-clear as the waiting poll. A null written back when the selection
            // clears is ignored by Toggle.
            get => null;
            set { Toggle(value); OnPropertyChanged(); }
        }

        public TasteModel FavoriteDrinkTasteSelected
        {
            get => null;
            set { Toggle(value); OnPropertyChanged(); }
        }

        /// <summary>
        /// The saved answers as the edit page shows them: the options' labels joined with ", " and
        /// the icon of the first one.
        /// </summary>
        public string WaitingResponse => Response(WaitingTastes);
        /// <summary>
        /// These six properties are computed, so toggling an option notifies none of them.
        /// ShowPreferences raises them, so the edit page's summaries change only after a load or a
        /// successful save. Example: coffee and wifi selected give "Tomar un café, Navegar por
        /// internet" and "ic_coffee".
        /// </summary>
        public string WaitingPhotoSrc => PhotoSrc(WaitingTastes);
        public string ChannelResponse => Response(ChannelTastes);
        public string ChannelPhotoSrc => PhotoSrc(ChannelTastes);
        public string FavoriteDrinkResponse => Response(FavoriteDrinkTastes);
        public string FavoriteDrinkPhotoSrc => PhotoSrc(FavoriteDrinkTastes);

        /// <summary>
        /// Shows the signed-in customer and their saved preferences.
        /// </summary>
        public async Task Load()
        {
            // The customer comes from the service's cache and must already be set. Preferences
            // also come from the cache; they are fetched by the signed-in account's customer id
            // only when the cache is empty.
            MapCustomer(_customerService.Customer);
            var preferences = _customerService.Preferences ?? await _customerService.GetCustomerProfileByIdAsync(_authenticationService.Account.CustomerId);
            ShowPreferences(preferences);
        }

        private void MapCustomer(Customer customer)
        {
            // Overwrites every form field, which is also how edits are discarded.
            // ChangeRequestEmail is reset to Email, so no email change is pending after a mapping.
            CurrentCustomer.Id = customer.Id;
            CurrentCustomer.Name = customer.Name;
            CurrentCustomer.Surnames = customer.Surnames;
            CurrentCustomer.Email = customer.Email;
            CurrentCustomer.ChangeRequestEmail = customer.Email;
            CurrentCustomer.MobilePhone = customer.MobilePhone;
            CurrentCustomer.FixedPhone = customer.FixedPhone;
            CurrentCustomer.DocumentId = customer.DocumentId;
            CurrentCustomer.Gender = customer.Gender;
            CurrentCustomer.BirthDate = customer.BirthDate;
            CurrentCustomer.PhotoSrc = customer.PhotoSrc;
            CurrentCustomer.Rgpd = customer.Rgpd;
            CurrentCustomer.FavoriteDealerId = customer.FavoriteDealerId;
            CurrentCustomer.FavoriteVehicleId = customer.FavoriteVehicleId;
            CurrentCustomer.NumberOfAdultChildren = customer.NumberOfAdultChildren;
            CurrentCustomer.NumberOfChildren = customer.NumberOfChildren;
            CurrentCustomer.NumberOfBabies = customer.NumberOfBabies;
            // Only the street line reaches the form. City, province and the other fields stay in
            // the service's copy and are merged back in EditedCustomer. A null Address gives a
            // null line.
            CurrentCustomer.Address.Address = customer.Address?.TheAddress;
        }

        private void ShowPreferences(List<CustomerPreference> preferences)
        {
            // Null means nothing is saved, and every option is then deselected.
            var saved = preferences ?? new List<CustomerPreference>();
            SelectSaved(WaitingTastes, WaitingPreference, saved);
            SelectSaved(ChannelTastes, ChannelPreference, saved);
            SelectSaved(FavoriteDrinkTastes, FavoriteDrinkPreference, saved);

            OnPropertyChanged(nameof(WaitingResponse));
            OnPropertyChanged(nameof(WaitingPhotoSrc));
            OnPropertyChanged(nameof(ChannelResponse));
            OnPropertyChanged(nameof(ChannelPhotoSrc));
            OnPropertyChanged(nameof(FavoriteDrinkResponse));
            OnPropertyChanged(nameof(FavoriteDrinkPhotoSrc));
        }

        private static void SelectSaved(IEnumerable<TasteModel> options, string type, List<CustomerPreference> saved)
        {
            foreach (var option in options)
            {
                // Example: a saved preference with Type favoriteDrink and Value tea selects Té in
                // the drink poll and nothing in the other polls.
                option.IsSelected = saved.Any(x => x.Type == type && x.Value == option.IconName);
            }
        }

        private static void Toggle(TasteModel option)
        {
            if (option != null)
            {
                option.IsSelected = !option.IsSelected;
            }
        }

        /// <summary>
        /// No selection gives an empty string.
        /// </summary>
        private static string Response(IEnumerable<TasteModel> options) =>
            string.Join(", ", options.Where(x => x.IsSelected).Select(x => x.Label));

        private static string PhotoSrc(IEnumerable<TasteModel> options)
        {
            var first = options.FirstOrDefault(x => x.IsSelected);
            // Null when nothing is selected; otherwise "ic_" plus the IconName of the first
            // selected option in list order.
            return first == null ? null : "ic_" + first.IconName;
        }

        #region Profile

        /// <summary>
        /// Checks the form; shows the first fault and returns false.
        /// </summary>
        private async Task<bool> ValidateProfile()
        {
            string fault = null;
            // Checks run in order and stop at the first failure, so only one alert is shown. Names
            // and surnames need two characters after trimming, and null counts as empty.
            if ((CurrentCustomer.Name ?? string.Empty).Trim().Length < 2)
            {
                fault = Literals.NameValidationTwoChars;
            }
            else if ((CurrentCustomer.Surnames ?? string.Empty).Trim().Length < 2)
            {
                fault = Literals.SurNameValidationTwoChars;
            }
            else if (!Regex.IsMatch(CurrentCustomer.MobilePhone ?? string.Empty, @"^\d{9,}$"))
            {
                // Reached when the mobile number is not nine or more digits only. For example,
                // "612345678" passes, while "+34612345678" and "61234 5678" fail. The fixed phone
                // follows the same rule but may be empty.
                fault = Literals.PhoneValidation;
            }
            else if (!string.IsNullOrEmpty(CurrentCustomer.FixedPhone) && !Regex.IsMatch(CurrentCustomer.FixedPhone, @"^\d{9,}$"))
            {
                fault = Literals.PhoneLengthValidation;
            }
            else if (!string.IsNullOrEmpty(CurrentCustomer.DocumentId) && !Regex.IsMatch(CurrentCustomer.DocumentId, @"^[XYZxyz]?\d{7,8}[A-Za-z]$"))
            {
                // Reached when a non-empty document id does not fit an optional X, Y or Z, then
                // seven or eight digits, then a final letter. For example, "X1234567L" and
                // "12345678Z" both fit.
                fault = Literals.DocumentFormatNotValid;
            }
            else if (EmailChangeRequested && !Regex.IsMatch(CurrentCustomer.ChangeRequestEmail, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
            {
                // Only checked when a different email was typed. The pattern asks only for one @
                // and a dot after it, with no spaces.
                fault = Literals.InvalidEmail;
            }

            if (fault != null)
            {
                await Application.Current.MainPage.DisplayAlert(Literals.SomeDataInvalid, fault, Literals.Accept);
            }
            return fault == null;
        }

        /// <summary>
        /// True when the typed email is non-blank and differs from the stored one. The comparison
        /// is exact, so a change of letter case alone also counts.
        /// </summary>
        private bool EmailChangeRequested =>
            !string.IsNullOrWhiteSpace(CurrentCustomer.ChangeRequestEmail) && CurrentCustomer.ChangeRequestEmail != CurrentCustomer.Email;

        /// <summary>
        /// The service's customer with the values of the form.
        /// </summary>
        private Customer EditedCustomer()
        {
            // Built from the service's cached customer, so fields the form does not show go back
            // unchanged. Email stays the stored one, because a new address goes through
            // RequestEmailChange instead.
            var saved = _customerService.Customer;
            // With no stored address, an empty one supplies null text and zero coordinates for the
            // merged address.
            var address = saved.Address ?? new Address();
            return new Customer
            {
                Id = saved.Id,
                Name = CurrentCustomer.Name,
                Surnames = CurrentCustomer.Surnames,
                Email = saved.Email,
                PrefixMobilePhone = saved.PrefixMobilePhone,
                MobilePhone = CurrentCustomer.MobilePhone,
                FixedPhone = CurrentCustomer.FixedPhone,
                DocumentId = CurrentCustomer.DocumentId,
                Gender = CurrentCustomer.Gender,
                BirthDate = CurrentCustomer.BirthDate,
                PhotoSrc = saved.PhotoSrc,
                Rgpd = saved.Rgpd,
                FavoriteDealerId = saved.FavoriteDealerId,
                FavoriteVehicleId = saved.FavoriteVehicleId,
                NumberOfAdultChildren = CurrentCustomer.NumberOfAdultChildren,
                NumberOfChildren = CurrentCustomer.NumberOfChildren,
                NumberOfBabies = CurrentCustomer.NumberOfBabies,
                Address = new Address
                {
                    TheAddress = CurrentCustomer.Address.Address,
                    City = address.City,
                    Province = address.Province,
                    ZipCode = address.ZipCode,
                    Country = address.Country,
                    Latitude = address.Latitude,
                    Longitude = address.Longitude
                }
            };
        }

        /// <summary>
        /// Puts the edited customer and, when one was picked, the new photo; then reads the customer
        /// back, so the pages show what was stored. True when the stored customer has the edits.
        /// </summary>
        private async Task<bool> SaveCustomer()
        {
            // Built before anything is sent, so the later comparison uses exactly what was put.
            var edited = EditedCustomer();
            Customer stored = null;
            // BeginLoad and EndLoad are paired through finally, so the loading state ends even
            // when a call throws.
            BeginLoad();
            try
            {
                await _customerService.PutCustomerAsync(edited);
                // The photo is sent only after the customer put succeeds, and cleared only after
                // its own upload succeeds. A failed upload therefore keeps it for the next save.
                if (ProfileImage != null)
                {
                    await _customerService.PostCustomerProfilePhotoAsync(ProfileImage);
                    ProfileImage = null;
                }
                stored = await _customerService.GetCustomerAsync();
                if (stored != null)
                {
                    // Refreshes this form and the home page's customer from the read-back copy.
                    // MapCustomer also resets ChangeRequestEmail here.
                    MapCustomer(stored);
                    ServiceLocator.Current.GetInstance<HomeViewModel>().MapCustomerModel(stored);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged, not rethrown. Callers learn of them from the false result
                // and show their own alert.
                Log.Error(GetType().Name, "Error saving the customer profile.", ex, false);
            }
            finally
            {
                EndLoad();
            }

            // Success is judged on the read-back customer, not on the put: every field the form
            // sends must come back equal. Email is left out because the put never changes it.
            return stored != null && stored.Name == edited.Name && stored.Surnames == edited.Surnames && stored.MobilePhone == edited.MobilePhone
                && stored.FixedPhone == edited.FixedPhone && stored.DocumentId == edited.DocumentId && stored.Gender == edited.Gender
                && stored.BirthDate == edited.BirthDate && stored.Address?.TheAddress == edited.Address.TheAddress
                && stored.NumberOfAdultChildren == edited.NumberOfAdultChildren && stored.NumberOfChildren == edited.NumberOfChildren
                && stored.NumberOfBabies == edited.NumberOfBabies;
        }

        /// <summary>
        /// A different email on the form asks, after a confirmation, for the account's email to be
        /// changed; the change is confirmed from a mail sent to the new address.
        /// </summary>
        private async Task RequestEmailChange(string email)
        {
            // Declining only skips the email change; the profile has already been saved by this
            // point.
            if (!await Application.Current.MainPage.DisplayAlert(Literals.ChangeRequestTitle, Literals.EmailChangeRequestAlertConfirmationMessage, Literals.Yes, Literals.No))
            {
                return;
            }

            try
            {
                // A false answer shows the EmailBeingUsed alert and sends no confirmation.
                if (!await _authenticationService.CheckEmailForChangeRequest(email))
                {
                    await Application.Current.MainPage.DisplayAlert(Literals.ChangeRequestTitle, Literals.EmailBeingUsed, Literals.Accept);
                    return;
                }

                await _authenticationService.SendEmailChangeRequestConfirmation(email);
                await Application.Current.MainPage.DisplayAlert(Literals.ChangeRequestTitle, Literals.EmailChangeConfirmationEmailSoon, Literals.Accept);
            }
            catch (Exception ex)
            {
                Log.Error(GetType().Name, "Error requesting the email change.", ex, false);
                // Errors here do not undo the profile save. SaveProfile still goes on to show its
                // success alert.
                await Application.Current.MainPage.DisplayAlert(Literals.ChangeRequestTitle, Literals.CannotUpdateProfile, Literals.Accept);
            }
        }

        /// <summary>
        /// Validates and saves the form; true when the profile was stored.
        /// </summary>
        private async Task<bool> SaveProfile()
        {
            if (!await ValidateProfile())
            {
                return false;
            }

            // Captured before saving because SaveCustomer remaps the form. That resets
            // ChangeRequestEmail to the stored Email, which would make EmailChangeRequested false.
            var newEmail = EmailChangeRequested ? CurrentCustomer.ChangeRequestEmail : null;
            if (!await SaveCustomer())
            {
                await Application.Current.MainPage.DisplayAlert(Literals.Error, Literals.CannotUpdateProfile, Literals.Accept);
                return false;
            }

            // The email change is requested only after the rest of the profile is stored.
            if (newEmail != null)
            {
                await RequestEmailChange(newEmail);
            }

            await Application.Current.MainPage.DisplayAlert(Literals.ProfileUpdatedTitle, Literals.ProfileUpdatedBody, Literals.Accept);
            return true;
        }

        /// <summary>
        /// Each read of a command property returns a new Command instance.
        /// </summary>
        public ICommand SaveEditCommand => new Command(async () =>
        {
            // The page closes only when the save succeeded. On failure the alerts have already
            // been shown and the user stays on the form.
            if (await SaveProfile())
            {
                await Application.Current.MainPage.Navigation.PopAsync();
            }
        });

        /// <summary>
        /// Leaving the edit page asks whether to discard or save the changes.
        /// </summary>
        public ICommand EditCustomerPreviousCommand => new Command(async () =>
        {
            // Cancel or dismissing the sheet matches neither choice and leaves the page open with
            // its edits.
            var answer = await Application.Current.MainPage.DisplayActionSheet(Literals.WhatDoYouWantToDo, Literals.Cancel, null, Literals.DiscardChanges, Literals.SaveChanges);
            if (answer == Literals.DiscardChanges)
            {
                // Discarding remaps from the service's cached customer and drops a picked photo.
                // Poll selections are not touched.
                MapCustomer(_customerService.Customer);
                ProfileImage = null;
                await Application.Current.MainPage.Navigation.PopAsync();
            }
            else if (answer == Literals.SaveChanges && await SaveProfile())
            {
                await Application.Current.MainPage.Navigation.PopAsync();
            }
        });

        #endregion

        #region Polls

        /// <summary>
        /// Saves the selected options of the three polls as the customer's preferences and reads
        /// them back; true when stored.
        /// </summary>
        private async Task<bool> SavePreferences()
        {
            // All three polls are always sent together, so saving one edited poll also resends the
            // current selections of the other two.
            var preferences = new List<CustomerPreference>();
            preferences.AddRange(SelectedPreferences(WaitingTastes, WaitingPreference));
            preferences.AddRange(SelectedPreferences(ChannelTastes, ChannelPreference));
            preferences.AddRange(SelectedPreferences(FavoriteDrinkTastes, FavoriteDrinkPreference));

            List<CustomerPreference> stored = null;
            BeginLoad();
            try
            {
                // A null result from the post counts as failure and nothing is read back. Any
                // read-back that is not null, even an empty list, counts as stored.
                if (await _customerService.PostCustomerProfileAsync(preferences) != null)
                {
                    stored = await _customerService.GetCustomerProfileByIdAsync(_authenticationService.Account.CustomerId);
                }
            }
            catch (Exception ex)
            {
                Log.Error(GetType().Name, "Error saving the customer preferences.", ex, false);
            }
            finally
            {
                EndLoad();
            }

            if (stored == null)
            {
                await Application.Current.MainPage.DisplayAlert(Literals.Error, Literals.CannotUpdateProfile, Literals.Accept);
                return false;
            }

            // The options are reselected from what was read back, which also refreshes the edit
            // page's summaries.
            ShowPreferences(stored);
            return true;
        }

        private static IEnumerable<CustomerPreference> SelectedPreferences(IEnumerable<TasteModel> options, string type) =>
            options.Where(x => x.IsSelected).Select(x => new CustomerPreference { Type = type, Value = x.IconName });

        /// <summary>
        /// Every poll needs at least one option. The alert is shown here, so callers only check the
        /// result.
        /// </summary>
        private static async Task<bool> CheckOneSelected(IEnumerable<TasteModel> options)
        {
            if (options.Any(x => x.IsSelected))
            {
                return true;
            }

            await Application.Current.MainPage.DisplayAlert(Literals.Attention, Literals.SelectOneOptionValidation, Literals.Accept);
            return false;
        }

        private static Task PushAsync(Page page) => Application.Current.MainPage.Navigation.PushAsync(page);

        private static Task PopAsync() => Application.Current.MainPage.Navigation.PopAsync();

        /// <summary>
        /// Leaves a poll without accepting: its options go back to the stored preferences.
        /// </summary>
        public ICommand PreviousCommand => new Command(async () =>
        {
            // The top page tells which poll is being left. Only that poll is reset from the cached
            // preferences; a page of any other type is just popped.
            var saved = _customerService.Preferences ?? new List<CustomerPreference>();
            var poll = Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault();
            if (poll is WaitingPollPage)
                SelectSaved(WaitingTastes, WaitingPreference, saved);
            else if (poll is ChannelPollPage)
                SelectSaved(ChannelTastes, ChannelPreference, saved);
            else if (poll is FavoriteDrinkPollPage)
                SelectSaved(FavoriteDrinkTastes, FavoriteDrinkPreference, saved);
            await PopAsync();
        });

        // Questionnaire: waiting time, channel, drink, family, then everything is saved.
        public ICommand NextPollPreferPageCommand => new Command(async () =>
        {
            // Each step moves on only when the current poll has a selection. The pages get false
            // here and true when opened from the edit page.
            if (await CheckOneSelected(WaitingTastes))
            {
                await PushAsync(new ChannelPollPage(false));
            }
        });

        public ICommand NextPollDrinkPageCommand => new Command(async () =>
        {
            if (await CheckOneSelected(ChannelTastes))
            {
                await PushAsync(new FavoriteDrinkPollPage(false));
            }
        });

        public ICommand NextPollFamilyCommand => new Command(async () =>
        {
            if (await CheckOneSelected(FavoriteDrinkTastes))
            {
                await PushAsync(new FamilyPollPage(false));
            }
        });

        /// <summary>
        /// Last questionnaire step: saves the preferences and the family, then closes the four poll
        /// pages.
        /// </summary>
        public ICommand SaveAllPollCommand => new Command(async () =>
        {
            // Preferences are saved first. If that fails, the customer, and with it the family
            // counts, is not saved.
            if (!await SavePreferences())
            {
                return;
            }

            // SaveCustomer shows no alert of its own, so the failure alert is raised here.
            if (!await SaveCustomer())
            {
                await Application.Current.MainPage.DisplayAlert(Literals.Error, Literals.CannotUpdateProfile, Literals.Accept);
                return;
            }

            await Application.Current.MainPage.DisplayAlert(Literals.ProfileUpdatedTitle, Literals.ProfileUpdatedBody, Literals.Accept);
            var navigation = Application.Current.MainPage.Navigation;
            // ToList takes a copy before RemovePage alters the stack. The three poll pages are
            // removed directly, and PopAsync then closes the family page left on top.
            foreach (var pollPage in navigation.NavigationStack.Where(x => x is WaitingPollPage || x is ChannelPollPage || x is FavoriteDrinkPollPage).ToList())
            {
                navigation.RemovePage(pollPage);
            }
            await navigation.PopAsync();
        });

        // One poll changed from the edit page.
        public ICommand WaitingEditCommand => new Command(async () => await PushAsync(new WaitingPollPage(true)));
        public ICommand ChannelEditCommand => new Command(async () => await PushAsync(new ChannelPollPage(true)));
        public ICommand DrinkEditCommand => new Command(async () => await PushAsync(new FavoriteDrinkPollPage(true)));
        public ICommand FamilyEditCommand => new Command(async () => await PushAsync(new FamilyPollPage(true)));

        /// <summary>
        /// Each single-poll save checks for a selection, saves all preferences, and closes the poll
        /// page only on success.
        /// </summary>
        public ICommand WaitingDoEditCommand => new Command(async () => await SavePoll(WaitingTastes));
        public ICommand ChannelDoEditCommand => new Command(async () => await SavePoll(ChannelTastes));
        public ICommand FavoriteDrinkDoEditCommand => new Command(async () => await SavePoll(FavoriteDrinkTastes));

        public ICommand FamilyDoEditCommand => new Command(async () =>
        {
            // The family counts live on CurrentCustomer, so this poll is saved with the whole
            // customer rather than as preferences.
            if (await SaveCustomer())
            {
                await PopAsync();
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert(Literals.Error, Literals.CannotUpdateProfile, Literals.Accept);
            }
        });

        private async Task SavePoll(IEnumerable<TasteModel> options)
        {
            if (await CheckOneSelected(options) && await SavePreferences())
            {
                await PopAsync();
            }
        }

        // Family members, never below zero.
        public ICommand IncrementAdultsCommand => new Command(() => CurrentCustomer.NumberOfAdultChildren++);
        /// <summary>
        /// Math.Max holds a count of 0 in place: 0 gives Math.Max(0, -1), which is 0. Increments
        /// have no upper limit.
        /// </summary>
        public ICommand DecrementAdultsCommand => new Command(() => CurrentCustomer.NumberOfAdultChildren = Math.Max(0, CurrentCustomer.NumberOfAdultChildren - 1));
        public ICommand IncrementNensCommand => new Command(() => CurrentCustomer.NumberOfChildren++);
        public ICommand DecrementNensCommand => new Command(() => CurrentCustomer.NumberOfChildren = Math.Max(0, CurrentCustomer.NumberOfChildren - 1));
        public ICommand IncrementBabyCommand => new Command(() => CurrentCustomer.NumberOfBabies++);
        public ICommand DecrementBabyCommand => new Command(() => CurrentCustomer.NumberOfBabies = Math.Max(0, CurrentCustomer.NumberOfBabies - 1));

        #endregion
    }
}
