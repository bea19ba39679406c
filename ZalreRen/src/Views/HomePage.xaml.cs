/*
 * Builds the home screen in code and keeps its three shortcut tiles in step with stored state.
 * InitializeComponent binds the page to the HomeViewModel exposed by the ViewModelLocator
 * resource. It then builds the header, the shortcut tiles, the clean-and-safe block and the
 * promotions carousel, and keeps the tile views in fields. The assistance tile follows the
 * "Cancelado" and "Pendiente" application properties, the appointment tile follows the view model,
 * and the location tile follows a saved preference. Each appearance posts these checks to the main
 * thread, shows a connection error page when there is no internet, and asks for location
 * permission.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZalreRen.ViewModels;
using ZalreRen.Resources;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Essentials;
using Permissions = Plugin.Permissions.CrossPermissions;
using Permission = Plugin.Permissions.Abstractions.Permission;
using Application = Xamarin.Forms.Application;
using NavigationPage = Xamarin.Forms.NavigationPage;
using ZalreRen.Components;
using CommonServiceLocator;
using Xamarin.Forms.Xaml;

namespace ZalreRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ContentPageBase
    {
        /// <summary>
        /// Tile views created in InitializeComponent and handed to CreateShortcutTile. They stay
        /// null until then, and the status methods later repaint these same instances.
        /// </summary>
        private BoxView CallAssistanceBoxView;
        private Label AsistenciaEnCamino;
        private Image AssistanceImage;
        private BoxView AppointmentBoxView;
        private Label AppointmentLabel;
        private Image AppointmentImage;
        private BoxView LocalizationBoxView;
        private Label LocalizeLabel;
        private Image LocalizeImage;
        /// <summary>
        /// Linked to the carousel through its IndicatorView property, so its selected square
        /// follows the carousel; both bind to DealerPromos.
        /// </summary>
        private IndicatorView indicatorView;
        private Xamarin.Forms.CarouselView Carousel;

        public HomePage() : base("")
        {
            // Must come first: it sets the BindingContext binding that the cast below reads, and
            // it creates the tile fields that ComprobaEstadoAsistencia writes to.
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
            ((HomeViewModel)BindingContext).HomePage = this;
            // Runs only once, at construction. Returning to this page does not refresh the banner.
            ComprobaEstadoAsistencia();
        }

        /// <summary>
        /// Each appearance, including the retry path of the connection error page, posts a fresh
        /// VerificarAsistenciaEnProceso, which runs alongside any loop started by an earlier
        /// appearance.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // All four checks are posted to the main thread because they update UI elements; the
            // void async methods run independently and any exception inside them is not observed
            // here.
            Device.BeginInvokeOnMainThread(VerificarAsistenciaEnProceso);

            // The view model decides whether the coronavirus alert is shown; the page only
            // schedules the call.
            Device.BeginInvokeOnMainThread(((HomeViewModel)BindingContext).HandleCoronavirusAlert);

            Device.BeginInvokeOnMainThread(ComprobaEstadoCita);

            Device.BeginInvokeOnMainThread(RedirectMyValviviaAndMeApp);

            // Only full internet access counts, so states such as ConstrainedInternet or Local
            // also push the error page.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await Navigation.PushAsync(new ConnectionErrorPage
                {
                    OnRetry = () =>
                    {
                        // When this page is the only entry on the stack, popping has nothing to
                        // return to, so the connectivity check runs again instead.
                        if (Navigation.NavigationStack.Count > 1)
                            Navigation.PopAsync();
                        else
                            OnAppearing();
                    }
                });
            }

            // Runs even with no connection, so the permission request can come up on top of the
            // error page.
            await Device.InvokeOnMainThreadAsync(async () =>
            {

            // Requested on every appearance, and the result is not read here.
            await Permissions.Current.RequestPermissionsAsync(new[]
            {
                Permission.LocationWhenInUse
            });
            });
            
        }

        /// <summary>
        /// Sets the assistance banner from the "Cancelado" and "Pendiente" keys in
        /// Application.Current.Properties. When both keys are present, the first block removes
        /// "Pendiente", so the second block is skipped and the cancelled look wins.
        /// </summary>
        public void ComprobaEstadoAsistencia()
        {
            if (Application.Current.Properties.ContainsKey("Cancelado"))
            {
                // Cancelled look: black text and a black phone icon on a white box, unlike the
                // tile's starting red text and red phone icon.
                AsistenciaEnCamino.Text = "Recibir Asistencia";
                AssistanceImage.Source = ImageStore.PhoneValviviaBlack;
                AsistenciaEnCamino.TextColor = Color.Black;
                CallAssistanceBoxView.Color = Color.White;

                if (Application.Current.Properties.ContainsKey("Pendiente"))
                {
                    Application.Current.Properties.Remove("Pendiente");
                }
            }
            // Runs after the cancelled check on purpose. Swapping the two blocks would let
            // "Pendiente" win when both keys are set.
            if (Application.Current.Properties.ContainsKey("Pendiente"))
            {
                // Pending look: white text and a white assistance icon on the red box.
                AsistenciaEnCamino.Text = "Asistencia en camino";
                AssistanceImage.Source = ImageStore.AssistanceWhite;
                AsistenciaEnCamino.TextColor = Color.White;
                CallAssistanceBoxView.Color = (Color)Application.Current.Resources["ValviviaRedColor"];

                if (Application.Current.Properties.ContainsKey("Cancelado"))
                {
                    Application.Current.Properties.Remove("Cancelado");
                }
            }
        }

        void Carousel_CurrentItemChanged(System.Object sender, Xamarin.Forms.CurrentItemChangedEventArgs e)
        {

        }

        /// <summary>
        /// The key is read once per pass, before the check. If the key is removed during a check,
        /// the loop still waits the full 30 seconds before it exits and repaints the tile.
        /// </summary>
        private async void VerificarAsistenciaEnProceso()
        {
            // Loops as long as the "Pendiente" key stays in the application properties, so the
            // status check can only stop when something removes that key; the tile state is
            // refreshed once the loop ends.
            while (Application.Current.Properties.ContainsKey("Pendiente"))
            {
                // The view model is resolved from the service locator on each pass rather than
                // kept in a field.
                await ServiceLocator.Current.GetInstance<AssistanceViewModel>().ComprobaAssistance();
                // Waits 30 seconds between checks; the loop keeps going even if the page has
                // disappeared.
                await Task.Delay(30 * 1000);
            }

            ComprobaEstadoAsistencia();
        }

        /// <summary>
        /// Wraps the awaitable view-model call in a parameterless void method, so it can be passed
        /// to BeginInvokeOnMainThread as an Action.
        /// </summary>
        async void RedirectMyValviviaAndMeApp()
        {
            await ((HomeViewModel)BindingContext).RedirectMyValviviaAndMeApp();
        }


        private async void ComprobaEstadoCita()
        {

            // The appointment must be loaded before restoring it and checking whether it has
            // passed, since HasAppointment depends on both.
            await ((HomeViewModel)BindingContext).GetAppointmentInProgress();

            ((HomeViewModel)BindingContext).RestoreAppointment();
            ((HomeViewModel)BindingContext).HandleAppointmentHasPassedIfNeeded();


            // With an appointment, the tile inverts the starting colours set by
            // CreateShortcutTile: red box, white text and white icon.
            if (((HomeViewModel)BindingContext).HasAppointment)
            {
                AppointmentImage.Source = ImageStore.CitaPreviaWhite;
                AppointmentLabel.Text = "Ver Cita Previa";
                AppointmentLabel.TextColor = Color.White;
                AppointmentBoxView.Color = (Color)Application.Current.Resources["ValviviaRedColor"];
            }
            else
            {
                AppointmentImage.Source = ImageStore.CitaPreviaRed;
                AppointmentLabel.Text = "Cita Previa";
                AppointmentLabel.TextColor = (Color)Application.Current.Resources["ValviviaRedColor"];
                AppointmentBoxView.Color = Color.White;
            }

            // Cambia el texto de Localizar valvivia si tenemos datos guardados

            string fechaIsGuardada = Preferences.Get("VehicleDateTime", "not_set");

            // Only the saved date decides the tile state; "not_set" is the default returned when
            // no location has been stored.
            if (fechaIsGuardada != "not_set")
            {
                // A saved location gives the same inverted look as the appointment tile: red box
                // with white text and icon.
                LocalizeImage.Source = ImageStore.PointValviviaWhite;
                LocalizeLabel.Text = "Ver ubicación guardada";
                LocalizeLabel.TextColor = Color.White;
                LocalizationBoxView.Color = (Color)Application.Current.Resources["ValviviaRedColor"];
            }
            else
            {
                LocalizeImage.Source = ImageStore.PointValviviaRed;
                LocalizeLabel.Text = "Localiza tu Valvivia";
                LocalizeLabel.TextColor = (Color)Application.Current.Resources["ValviviaRedColor"];
                // This branch reads the ValviviaWhiteColor resource, while the appointment tile's
                // empty state uses Color.White.
                LocalizationBoxView.Color = (Color)Application.Current.Resources["ValviviaWhiteColor"];
            }

            // Runs again after the tiles are set so the assistance tile is refreshed even while
            // the pending loop is still waiting.
            ComprobaEstadoAsistencia();
        }

        /// <summary>
        /// The page's BindingContext comes from the HomeViewModel property of the ViewModelLocator
        /// resource, and every path bound below resolves against it. The root grid splits height 4
        /// to 3; on a 700-unit page the header gets 400 and the promotions get 300. Children added
        /// later draw on top, so the loading view, added last and spanning both rows, covers
        /// everything while IsLoading is true.
        /// </summary>
        private void InitializeComponent()
        {
            SetBinding(BindingContextProperty, new Binding("HomeViewModel", source: GetStaticResource("ViewModelLocator")));
            NavigationPage.SetHasNavigationBar(this, false);

            var rootGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(4, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(3, GridUnitType.Star) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };

            var headerGrid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                BackgroundColor = Color.White,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star }
                }
            };
            Grid.SetRow(headerGrid, 0);

            var greetingLayout = new StackLayout
            {
                Spacing = 0,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(greetingLayout, 0);
            greetingLayout.Children.Add(new Image
            {
                Source = ImageStore.ValviviaBlackHoops,
                WidthRequest = 130,
                HeightRequest = 70,
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(25, 0, 0, 0)
            });
            var greetingLabel = new Label
            {
                TextColor = (Color)GetStaticResource("ValviviaBlackColor"),
                FontSize = (double)GetStaticResource("Title2FontSize"),
                Style = (Style)GetStaticResource("ValviviaTypeExtendedBoldLabel"),
                HorizontalOptions = LayoutOptions.Start,
                LineBreakMode = LineBreakMode.TailTruncation,
                Margin = new Thickness(30, 0, 30, 0)
            };
            greetingLabel.SetBinding(Label.TextProperty, new Binding("CurrentCustomer.Name", stringFormat: "Hola, {0}"));
            greetingLayout.Children.Add(greetingLabel);
            headerGrid.Children.Add(greetingLayout);

            var shortcutsBackground = new BoxView { BackgroundColor = Color.Transparent };
            Grid.SetRow(shortcutsBackground, 1);
            headerGrid.Children.Add(shortcutsBackground);

            var shortcutsGrid = new Grid
            {
                BackgroundColor = Color.Transparent,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.Center,
                ColumnSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(90) }
                }
            };
            Grid.SetRow(shortcutsGrid, 1);
            AddShortcutColumns(shortcutsGrid);

            CallAssistanceBoxView = new BoxView();
            AsistenciaEnCamino = new Label { Text = "Recibir Asistencia" };
            AssistanceImage = new Image { Source = ImageStore.MyServiceValviviaPhoneRed };
            shortcutsGrid.Children.Add(CreateShortcutTile(1, 90, "CallAssistanceCommand", CallAssistanceBoxView, AsistenciaEnCamino, AssistanceImage));

            AppointmentBoxView = new BoxView();
            AppointmentLabel = new Label { Text = "Cita Previa" };
            AppointmentImage = new Image { Source = ImageStore.CitaPreviaRed };
            shortcutsGrid.Children.Add(CreateShortcutTile(3, 100, "AppointmentCommand", AppointmentBoxView, AppointmentLabel, AppointmentImage));

            LocalizationBoxView = new BoxView();
            LocalizeLabel = new Label { Text = "Localiza tu Valvivia" };
            LocalizeImage = new Image { Source = ImageStore.PointValviviaRed };
            shortcutsGrid.Children.Add(CreateShortcutTile(5, 100, "LocalizationCommand", LocalizationBoxView, LocalizeLabel, LocalizeImage));

            headerGrid.Children.Add(shortcutsGrid);

            var cleanAndSafeBackground = new BoxView();
            Grid.SetRow(cleanAndSafeBackground, 2);
            headerGrid.Children.Add(cleanAndSafeBackground);

            var cleanAndSafeGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(3, GridUnitType.Star) },
                    new RowDefinition { Height = GridLength.Star }
                }
            };
            Grid.SetRow(cleanAndSafeGrid, 2);
            AddShortcutColumns(cleanAndSafeGrid);

            var cleanAndSafeInfo = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(5) },
                    new RowDefinition { Height = new GridLength(20) },
                    new RowDefinition { Height = GridLength.Star }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(80) },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            Grid.SetRow(cleanAndSafeInfo, 0);
            Grid.SetColumn(cleanAndSafeInfo, 1);
            Grid.SetColumnSpan(cleanAndSafeInfo, 5);

            var cleanAndSafeLogo = new Image
            {
                Source = "CleanAndSafe_logo_low",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 70,
                HeightRequest = 70
            };
            Grid.SetRow(cleanAndSafeLogo, 1);
            Grid.SetRowSpan(cleanAndSafeLogo, 2);
            Grid.SetColumn(cleanAndSafeLogo, 0);
            cleanAndSafeInfo.Children.Add(cleanAndSafeLogo);

            var cleanAndSafeTitle = new Image
            {
                Source = "clean_and_safe_low",
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(5, 0, 0, 0),
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(cleanAndSafeTitle, 1);
            Grid.SetColumn(cleanAndSafeTitle, 1);
            cleanAndSafeInfo.Children.Add(cleanAndSafeTitle);

            var cleanAndSafeText = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(5, 10, 0, 0),
                Style = (Style)GetStaticResource("ValviviaTypeNormalLabel"),
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 4,
                Text = "Tu seguridad y la de los trabajadores de la Red de Concesionarios y Servicios Oficiales Valvivia es lo más importante para nosotros.",
                FontSize = (double)GetStaticResource("Caption1FontSize")
            };
            Grid.SetRow(cleanAndSafeText, 2);
            Grid.SetColumn(cleanAndSafeText, 1);
            cleanAndSafeInfo.Children.Add(cleanAndSafeText);
            cleanAndSafeGrid.Children.Add(cleanAndSafeInfo);

            var cleanAndSafeTapArea = new BoxView { BackgroundColor = Color.Transparent };
            Grid.SetRow(cleanAndSafeTapArea, 1);
            Grid.SetColumn(cleanAndSafeTapArea, 1);
            Grid.SetColumnSpan(cleanAndSafeTapArea, 5);
            cleanAndSafeTapArea.GestureRecognizers.Add(CreateTapGesture("CleanAndSafeCommand"));
            cleanAndSafeGrid.Children.Add(cleanAndSafeTapArea);

            var moreDetailsLabel = new Label
            {
                Text = "Conocer más detalles >",
                Style = (Style)GetStaticResource("ValviviaTypeBoldLabel"),
                FontSize = (double)GetStaticResource("Caption1FontSize"),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(moreDetailsLabel, 1);
            Grid.SetColumn(moreDetailsLabel, 1);
            Grid.SetColumnSpan(moreDetailsLabel, 5);
            moreDetailsLabel.GestureRecognizers.Add(CreateTapGesture("CleanAndSafeCommand"));
            cleanAndSafeGrid.Children.Add(moreDetailsLabel);

            headerGrid.Children.Add(cleanAndSafeGrid);
            rootGrid.Children.Add(headerGrid);

            var negationConverter = (IValueConverter)GetStaticResource("BooleanNegationConverter");

            var noConnectivityView = new NoConnectivityView { HeightRequest = 60 };
            Grid.SetRow(noConnectivityView, 0);
            noConnectivityView.SetBinding(IsVisibleProperty, new Binding("IsConnected", converter: negationConverter));
            rootGrid.Children.Add(noConnectivityView);

            var promoImage = new Image
            {
                Source = ImageStore.HappyServicePromo,
                Aspect = Aspect.AspectFill
            };
            Grid.SetRow(promoImage, 1);
            rootGrid.Children.Add(promoImage);

            var promoOverlay = new BoxView
            {
                BackgroundColor = Color.Black,
                Opacity = 0.4
            };
            Grid.SetRow(promoOverlay, 1);
            rootGrid.Children.Add(promoOverlay);

            var noPromosLabel = new Label
            {
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(30, 0),
                Text = "Tu Servicio Oficial Valvivia no dispone de promociones en este momento."
            };
            Grid.SetRow(noPromosLabel, 1);
            noPromosLabel.SetBinding(IsVisibleProperty, new Binding("IsLoading", converter: negationConverter));
            rootGrid.Children.Add(noPromosLabel);

            indicatorView = new IndicatorView
            {
                IndicatorColor = Color.LightGray,
                SelectedIndicatorColor = (Color)GetStaticResource("ValviviaRedColor"),
                IndicatorsShape = IndicatorShape.Square,
                HorizontalOptions = LayoutOptions.Start,
                Padding = new Thickness(10, 10, 10, 10),
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(indicatorView, 1);
            indicatorView.SetBinding(IndicatorView.ItemsSourceProperty, "DealerPromos");

            Carousel = new Xamarin.Forms.CarouselView
            {
                TranslationX = -1,
                IndicatorView = indicatorView,
                BackgroundColor = (Color)GetStaticResource("ValviviaLightGrayColor"),
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never
            };
            Carousel.SetBinding(ItemsView.ItemsSourceProperty, "DealerPromos");
            Carousel.CurrentItemChanged += Carousel_CurrentItemChanged;
            Grid.SetRow(Carousel, 1);
            Carousel.SetBinding(IsVisibleProperty, "DealerPromosHasElements");
            Carousel.SetBinding(Xamarin.Forms.CarouselView.PositionProperty, "Position");

            Carousel.ItemTemplate = CreatePromoTemplate();

            rootGrid.Children.Add(Carousel);
            rootGrid.Children.Add(indicatorView);

            var loadingView = new LoadingView();
            loadingView.SetBinding(IsVisibleProperty, "IsLoading");
            Grid.SetRow(loadingView, 0);
            Grid.SetRowSpan(loadingView, 2);
            rootGrid.Children.Add(loadingView);

            Content = rootGrid;
        }

        /// <summary>
        /// Places the given views in a tile at the given column of row 0 and restyles them to the
        /// red-on-white starting look, overwriting any colour set before. The size sets both width
        /// and height. Because the fields hold these same instances, the status methods repaint the
        /// tile in place.
        /// </summary>
        private Grid CreateShortcutTile(int column, double size, string commandPath, BoxView innerBox, Label label, Image image)
        {
            var tile = new Grid
            {
                WidthRequest = size,
                HeightRequest = size,
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetRow(tile, 0);
            Grid.SetColumn(tile, column);
            // The tap applies to the whole tile, not just the icon or label.
            tile.GestureRecognizers.Add(CreateTapGesture(commandPath));

            // Red backing box. The white inner box drawn over it with a margin of 1 leaves a
            // one-unit red border.
            tile.Children.Add(new BoxView { BackgroundColor = (Color)GetStaticResource("ValviviaRedColor") });

            innerBox.BackgroundColor = (Color)GetStaticResource("ValviviaWhiteColor");
            innerBox.Margin = new Thickness(1);
            tile.Children.Add(innerBox);

            label.TextColor = (Color)GetStaticResource("ValviviaRedColor");
            label.HorizontalOptions = LayoutOptions.Center;
            label.VerticalOptions = LayoutOptions.End;
            label.HorizontalTextAlignment = TextAlignment.Center;
            label.Margin = new Thickness(5, 0, 5, 5);
            label.Style = (Style)GetStaticResource("ValviviaTypeBoldLabel");
            label.FontSize = (double)GetStaticResource("Caption1FontSize");
            tile.Children.Add(label);

            // The icon sits 15 from the top and the label 5 from the bottom. On a 90-unit tile the
            // 40-unit icon spans 15 to 55, and the lower part is left for the label.
            image.VerticalOptions = LayoutOptions.Start;
            image.HorizontalOptions = LayoutOptions.Center;
            image.WidthRequest = 40;
            image.HeightRequest = 40;
            image.Margin = new Thickness(0, 15, 0, 0);
            tile.Children.Add(image);

            return tile;
        }

        private static void AddShortcutColumns(Grid grid)
        {
            // Builds seven columns: the even ones (0, 2, 4, 6) are star spacers and the odd ones
            // are 90 wide, so tiles sit in columns 1, 3 and 5. For example, on a 390-wide grid the
            // fixed columns take 270 and each spacer gets 30.
            for (int i = 0; i < 7; i++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = i % 2 == 0 ? GridLength.Star : new GridLength(90)
                });
            }
        }

        /// <summary>
        /// Returns a new recognizer on every call, so the clean-and-safe tap area and its details
        /// label each get their own instance bound to CleanAndSafeCommand.
        /// </summary>
        private static TapGestureRecognizer CreateTapGesture(string commandPath)
        {
            var tap = new TapGestureRecognizer();
            // The command path resolves against the inherited BindingContext.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            return tap;
        }

        /// <summary>
        /// Page-level resources take precedence over application resources. If the key is in
        /// neither, the application indexer throws KeyNotFoundException.
        /// </summary>
        private object GetStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }

		private DataTemplate CreatePromoTemplate()
		{
			// The template factory runs once per item, so each item gets its own views and its own
			// tap recognizer; sharing one instance across items would reparent it.
			return new DataTemplate(() =>
			{
				Image image = new Image
				{
					Aspect = Aspect.AspectFill
				};
				// Bound against each promotion item, not the page's view model; IconSrc,
				// TitleToTitleCase and PriceOrDiscountMax are read from the item.
				image.SetBinding(Image.SourceProperty, "IconSrc");

				// Reads App.Current.Resources directly, so page-level resources are not consulted
				// here, unlike in GetStaticResource. The double casts throw if a font size key
				// holds another type, while "as Style" yields null.
				Label titleLabel = new Label
				{
					TextColor = Color.White,
					FontSize = (double)App.Current.Resources["Title1FontSize"],
					Style = App.Current.Resources ["ValviviaTypeExtendedBoldLabel"] as Style
				};
				titleLabel.SetBinding(Label.TextProperty, "TitleToTitleCase");

				Label priceLabel = new Label
				{
					TextColor = Color.White,
					HorizontalOptions = LayoutOptions.Start,
					VerticalOptions = LayoutOptions.Start,
					Margin = new Thickness(0,15,0,0),
					FontSize = (double)App.Current.Resources["Title3FontSize"],
					Style = App.Current.Resources ["ValviviaTypeNormalLabel"] as Style
				};
				priceLabel.SetBinding(Label.TextProperty, "PriceOrDiscountMax");

				TapGestureRecognizer promotionTap = new TapGestureRecognizer();
				// The command binds against the item's binding context, so each promotion card
				// opens its own promotion.
				promotionTap.SetBinding(TapGestureRecognizer.CommandProperty, "OpenPromotionCommand");

				// Grid children with no row or column set all occupy cell 0,0 and stack in
				// insertion order, so the image is drawn first, the 0.4 black overlay darkens it,
				// and both labels sit above.
				Grid grid = new Grid
				{
					VerticalOptions = LayoutOptions.Start,
					HorizontalOptions = LayoutOptions.Start,
					Children =
					{
						{
							image
						},
						{
							new BoxView
							{
								BackgroundColor = Color.Black, Opacity = 0.4
							}
						},
						{
							new StackLayout
							{
								// The 30 left and 45 top margin places the title and price in the
								// card's upper left, while the "Ver promoción" label below is
								// anchored 60 above the bottom.
								HorizontalOptions = LayoutOptions.Start,
								VerticalOptions = LayoutOptions.Start,
								Margin = new Thickness(30, 45, 30, 0),
								Children =
								{
									{
										titleLabel
									},
									{
										priceLabel
									}
								}
							}
						},
						{
							new Label
							{
								// Only this label carries the tap recognizer; taps elsewhere on
								// the card do nothing.
								Text = "Ver promoción",
								TextColor = Color.White,
								HorizontalOptions = LayoutOptions.Start,
								VerticalOptions = LayoutOptions.End,
								Margin = new Thickness(30, 0, 0, 60),
								FontSize = (double)App.Current.Resources["Title3FontSize"],
								Style = App.Current.Resources ["ValviviaTypeExtendedBoldLabel"] as Style,
								GestureRecognizers ={
									promotionTap
								}
							}
						}
					}
				};

				return grid;
			});
		}
    }
}
