/*
 * Wraps each ValviviaCamModel of a list in a detail object that adds a command to open the row's
 * Video_page address outside the app, and collects them in an ObservableCollection for binding. An
 * address that cannot be opened is logged and reported in an alert.
 */
using Acr.UserDialogs;
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Dtos;
using ZalreRen.Library.Logging;
using ZalreRen.Mappers;
using ZalreRen.Models;
using ZalreRen.Views;
using CommonServiceLocator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;
using Rg.Plugins.Popup.Services;

namespace ZalreRen.ViewModels
{
    /// <summary>
    /// Inherits the fields of ValviviaCamModel, so a row binds to the same data plus
    /// OpenValviviaCamCommand.
    /// </summary>
    public class ValviviaCamDetailViewModel : ValviviaCamModel
    {
        public ValviviaCamDetailViewModel()
        {
        }
        /// <summary>
        /// A null or malformed Video_page makes the Uri constructor throw, which the catch turns
        /// into a log entry and an alert.
        /// </summary>
        public ICommand OpenValviviaCamCommand
        {
            get
            {
                return new Command(async () =>
                {
                    try
                    {
                        Device.OpenUri(new Uri(Video_page));
                    }
                    catch (Exception ex)
                    {
                        Log.Error(GetType().Name, "Error opening Valvivia Cam", ex, false);
                        await Application.Current.MainPage.DisplayAlert("Contenido no disponible", "No fue posible abrir el vídeo de Valvivia CAM", "Aceptar");
                    }
                });
            }
        }
    }

    public class ValviviaCamViewModel
    {
        public ObservableCollection<ValviviaCamDetailViewModel> ValviviaCams { get; set; }

        /// <summary>
        /// The list must be non-null; rows are added in the list's order.
        /// </summary>
        public ValviviaCamViewModel(List<ValviviaCamModel> valviviaCams)
        {
            ValviviaCams = new ObservableCollection<ValviviaCamDetailViewModel>();
            valviviaCams.ForEach(x =>
            {
                ValviviaCams.Add(MapValviviaCamDetailViewModel(x));
            });
        }

        /// <summary>
        /// Copies each field into a new detail object, which is what adds OpenValviviaCamCommand to
        /// every row.
        /// </summary>
        private ValviviaCamDetailViewModel MapValviviaCamDetailViewModel(ValviviaCamModel valviviaCamModel)
        {
            return new ValviviaCamDetailViewModel()
            {
                CarPlate = valviviaCamModel.CarPlate,
                CarName = valviviaCamModel.CarName,
                CarModel = valviviaCamModel.CarModel,
                Date_recorded = valviviaCamModel.Date_recorded,
                Dealership = valviviaCamModel.Dealership,
                Video_page = valviviaCamModel.Video_page,
                Embed_video = valviviaCamModel.Embed_video,
            };
        }

        /// <summary>
        /// Pops one page off the main page's navigation stack; a new Command is built on each read.
        /// </summary>
        public ICommand PreviousCommand
        {
            get
            {
                return new Command(async () => await Application.Current.MainPage.Navigation.PopAsync());
            }
        }
    }
}
