/*
 * Base for view models, holding bindable IsLoading and IsConnected flags that raise
 * PropertyChanged through OnPropertyChanged. Derived view models use BeginLoad and EndLoad to
 * toggle IsLoading, and the dispose helpers to call Dispose on each item and then empty the
 * collection. TraceAnalyticsEventLog sends one event to every registered analytics service.
 * ReturnHome trims the navigation stack back to its root page, and the two popup commands close
 * the top popup, one of them then going home.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Reflection;
using System.Collections.ObjectModel;
using System.Windows.Input;
using ZalreRen.Library.Contracts;
using CommonServiceLocator;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using ZalreRen.Library.Dtos;

namespace ZalreRen.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        #region Properties

        #region IsLoading
        private bool _isLoading;
        public bool IsLoading
        {
            get { return _isLoading; }
            set { _isLoading = value; OnPropertyChanged(); }
        }
        #endregion

        #region IsConnected
        private bool _isConnected;
        public bool IsConnected
        {
            get { return _isConnected; }
            set { _isConnected = value; OnPropertyChanged(); }
        }
        #endregion

        #endregion

        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Methods

        /// <summary>
        /// When a property setter calls this with no argument, the compiler fills in that
        /// property's name, so bindings refresh only that property.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string name = "") =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        protected void BeginLoad()
        {
            IsLoading = true;
        }

        protected void EndLoad()
        {
            IsLoading = false;
        }

        /// <summary>
        /// Finds and calls a public instance method named Dispose on each item by reflection. An
        /// item without one, or whose Dispose throws, is only written to the console and the loop
        /// goes on.
        /// </summary>
        protected void DisposeViewModelInstances<T>(List<T> viewModels)
        {
            if (!viewModels.Any())
            {
                viewModels.Clear();
            }

            foreach (var viewModel in viewModels)
            {
                try
                {
                    viewModel.GetType().InvokeMember(
                        "Dispose",
                        BindingFlags.Instance | BindingFlags.InvokeMethod | BindingFlags.Public,
                        null,
                        viewModel,
                        null);
                }
                catch (Exception e)
                {
                    Console.Write("Error trying to dispose viewModel instance." + e.ToString());
                }
            }

            viewModels.Clear();
        }

        protected void DisposeObservableCollectionModelInstances<T>(ObservableCollection<T> observableCollection)
        {
            if (!observableCollection.Any())
            {
                observableCollection.Clear();
            }

            // ToList copies the items, so the list cleared inside DisposeViewModelInstances is the
            // copy; this collection is cleared on the next line.
            DisposeViewModelInstances(observableCollection.ToList());

            observableCollection.Clear();
        }

        protected void TraceAnalyticsEventLog(AnalyticsEventLog analyticsEventLog)
        {
            // Runs on the thread pool and is not awaited, so the caller goes on at once and never
            // sees a logging exception.
            Task.Run(() =>
            {
                var analyticsServices = ServiceLocator.Current.GetAllInstances<IAnalytics>();
                foreach (var analyticsEngine in analyticsServices)
                {
                    analyticsEngine.LogEvent(analyticsEventLog.ViewName, analyticsEventLog.EventName, analyticsEventLog.EventData);
                }
            });
        }

        protected virtual async Task ReturnHome()
        {
            int initPageIndex = 1;

            // Removing index 1 again and again drops every page between the root and the top. For
            // a stack of root, A, B, C, this removes A then B, and the PopAsync below pops C to
            // show root.
            while (Application.Current.MainPage.Navigation.NavigationStack.Count > 2)
            {
                Application.Current.MainPage.Navigation.RemovePage(Application.Current.MainPage.Navigation.NavigationStack[initPageIndex]);
            }

            await Application.Current.MainPage.Navigation.PopAsync();
        }
        #endregion

        #region Commands

        public virtual ICommand MyAlertBlackButtonAction
        {
            get
            {
                // Each get builds a new Command that closes the top popup with animation, then
                // returns home.
                return new Command(async () =>
                {
                    await PopupNavigation.Instance.PopAsync(true);
                    await ReturnHome();
                });
            }
        }

        public virtual ICommand MyAlertWhiteButtonAction
        {
            get
            {
                return new Command(async () =>
                {
                    await PopupNavigation.Instance.PopAsync(true);
                });
            }
        }
        #endregion
    }
}
