/*
 * Lets the user pick one vehicle model from a list that can be filtered. The constructor builds
 * VehicleModels from the service's vehicles and fills VehicleModelsSearched with all of them.
 * Setting Search refills that collection, either with every model or with those whose names
 * contain every search word. Selecting an item marks only it as IsSelected and keeps it in
 * VehicleModelSelectedReal, and AcceptCommand requires that before going back.
 */
using ZalreRen.Components;
using ZalreRen.Helpers;
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Dtos;
using ZalreRen.Models;
using CommonServiceLocator;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZalreRen.ViewModels
{
    public class ModelSelectionViewModel : BaseViewModel
    {
        private readonly IVehicleModelsService _vehicleModelsService;

        public List<VehicleModel> VehicleModels { get; set; }
        public ObservableRangeCollection<VehicleModel> VehicleModelsSearched { get; set; }
        /// <summary>
        /// Holds the last item set through VehicleModelSelected only while the setter runs, and is
        /// reset to null before the setter returns.
        /// </summary>
        public VehicleModel _vehicleModelSelected;
        public VehicleModel _vehicleModelSelectedReal;

        public VehicleModel VehicleModelSelectedReal { get { return _vehicleModelSelectedReal; }}

        /// <summary>
        /// IsSelected is cleared on every model, not only the shown ones, so a choice hidden by the
        /// filter is dropped too. The backing field is then set to null, so the getter and the
        /// change notification report null. Setting the same item again therefore counts as a
        /// change. The real choice lives on in _vehicleModelSelectedReal.
        /// </summary>
        public VehicleModel VehicleModelSelected
        {
            get { return _vehicleModelSelected; }

            set
            {
                if (_vehicleModelSelected != value)
                {
                    _vehicleModelSelected = value;
                    _vehicleModelSelectedReal = value;

                    // Every model is cleared, also one hidden by the search.
                    foreach (var model in VehicleModels)
                    {
                        if (model != _vehicleModelSelected)
                        {
                            model.IsSelected = false;
                        }
                    }

                    _vehicleModelSelected.IsSelected = true;
                    _vehicleModelSelected = null;

                    OnPropertyChanged("VehicleModelSelected");
                }
            }
        }

        /// <summary>
        /// Splits Search on single spaces and keeps a model only if every token appears in its
        /// name, ignoring case. For example, "gol gti" matches "Golf GTI" but "gti 2" does not. A
        /// double space yields an empty token, which IndexOf finds at 0, so it matches any name.
        /// Search must be non-null when this is called.
        /// </summary>
        public void VehicleModelsSearch()
        {
            VehicleModelsSearched.Clear();
            var list = new List<VehicleModel>();

            string[] searchStrings = Search.Split(' ');
            VehicleModels.ForEach(x =>
            {
                bool found = true;
                for (int i = 0; i < searchStrings.Length; ++i)
                {
                    if (CultureInfo.InvariantCulture.CompareInfo.IndexOf(x.ModelName, searchStrings[i], CompareOptions.IgnoreCase) < 0)
                    {
                        found = false;
                    }
                }
                if (found)
                {
                    list.Add(x);
                }
            });


            VehicleModelsSearched.AddRange(list);
        }

        /// <summary>
        /// Vehicles is read once here, so later changes in the service don't reach this list.
        /// </summary>
        public ModelSelectionViewModel(IVehicleModelsService vehicleModelsService)
        {
            _vehicleModelsService = vehicleModelsService;

            VehicleModels = new List<VehicleModel>();

            foreach (Vehicle car in _vehicleModelsService.Vehicles)
            {
                var vehicleModel = new VehicleModel
                {
                    ModelName = car.Name,
                    Id = car.Id
                };

                VehicleModels.Add(vehicleModel);
            }

            VehicleModelsSearched = new ObservableRangeCollection<VehicleModel>();

            LoadVehicleModelsSearched();
        }

        private string _search;

        /// <summary>
        /// An empty or null search shows the whole list, and any other text runs the word filter.
        /// Notifications are raised only when the value actually changes.
        /// </summary>
        public string Search { get => _search;
            set
            {
                if (_search != value)
                {
                    _search = value;

                    if (string.IsNullOrEmpty(_search))
                    {
                        LoadVehicleModelsSearched();
                    }
                    else
                    {
                        VehicleModelsSearch();
                    }

                    OnPropertyChanged("Search");
                    OnPropertyChanged("Found");
                }
            } }
        public void LoadVehicleModelsSearched()
        {
            VehicleModelsSearched.Clear();
            VehicleModelsSearched.AddRange(VehicleModels);
        }

        public ICommand PreviousCommand => new Command(async () =>
        {
            await Application.Current.MainPage.Navigation.PopAsync();
        });

        /// <summary>
        /// Checks VehicleModelSelectedReal, because the VehicleModelSelected getter always returns
        /// null after a set.
        /// </summary>
        public ICommand AcceptCommand => new Command(async () =>
        {
            if(VehicleModelSelectedReal == null)
            {
                await Application.Current.MainPage.DisplayAlert("Atención", "Debes seleccionar un vehículo.", "Ok");
            }
            else
            {
                await Application.Current.MainPage.Navigation.PopAsync();
            }
        });
    }
}
