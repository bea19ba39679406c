/*
 * Builds and drives a customer profile edit form in code: a profile photo, text fields, a birth
 * date, a gender picker and four option rows, all bound to the CustomerViewModel taken from the
 * app's ViewModelLocator resource. OnAppearing loads the current photo and gender into the
 * controls, and the picker handler writes a gender code back to the customer. Tapping either
 * profile image opens an action sheet that leads to the camera or the gallery; both paths check
 * permissions, store the picked bytes in ViewModel.ProfileImage and show the photo. Saving and the
 * option edits run view model commands bound by name.
 */
using System;
using System.Threading.Tasks;

using ZalreRen.Resources;
using ZalreRen.ViewModels;
using ZalreRen.Components;

using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ZalreRen.Library.Logging;

namespace ZalreRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerEditPage : ContentPageBase
    {
        /// <summary>
        /// The camera frame holds imageProfile; the photo frame holds photoTakenProfile, lies in
        /// the same cell and stays hidden until a picture is taken or picked.
        /// </summary>
        private Frame cameraFrameProfile;
        private Image imageProfile;
        private Frame photoFrameProfile;
        private Image photoTakenProfile;
        private Picker genderPicker;
        private HeaderNavigationView NavigationHeader;
        private MainActionView MainLabel;
        /// <summary>
        /// Path of the last picked or taken file, used as the source of photoTakenProfile.
        /// </summary>
        private string _path;
        public CustomerEditPage() : base("")
        {
            InitializeComponent();
            // Keeps the page content inside the iOS safe area; other platforms ignore this
            // setting.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
        }

        /// <summary>
        /// Cast of the binding context set up in InitializeComponent; it throws if the context is
        /// some other type.
        /// </summary>
        private CustomerViewModel ViewModel => (CustomerViewModel)BindingContext;

        /// <summary>
        /// Turns the picker's display text into a gender code on the customer: "Mujer" gives "M",
        /// "Hombre" gives "H", and "Sin especificar" maps to an empty code, which is stored as
        /// null.
        /// </summary>
        void OnPickerSelectedIndexChanged(object sender, EventArgs e)
        {
            var picker = (Picker)sender;
            int selectedIndex = picker.SelectedIndex;

            // SelectedIndex is -1 when nothing is selected, and then the customer is left
            // unchanged.
            if (selectedIndex != -1)
            {
                Title = picker.Items[selectedIndex];
                this._genderSave = Title;

                _genderSave = picker.Items[selectedIndex];
                if (this.GenderSimbol.Equals("H") || this.GenderSimbol.Equals("M"))
                {
                    ViewModel.CurrentCustomer.Gender = this.GenderSimbol;
                }
                else
                {
                    ViewModel.CurrentCustomer.Gender = null;
                }

            }
        }
        /// <summary>
        /// Loads the customer's photo and gender into the controls each time the page appears. Any
        /// exception, for example from a null CurrentCustomer, is logged and swallowed, so the page
        /// still shows.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                if (ViewModel.CurrentCustomer.PhotoSrc != null)
                {
                    // The remote image URL is the base URL, then the media endpoint, then
                    // PhotoSrc, joined with no separator added.
                    imageProfile.Source = ViewModel.PrestigeConfiguration.PrestigeBaseUrl + ViewModel.PrestigeConfiguration.MediaAppImageEndpoint + ViewModel.CurrentCustomer.PhotoSrc;
                }
                else
                {
                    imageProfile.IsVisible = true;
                    imageProfile.Source = "default_profile";
                }

                if (ViewModel.CurrentCustomer.Gender != null)
                {
                    _gender = ViewModel.CurrentCustomer.Gender;
                    genderPicker.Title = GenderText;

                    // Setting SelectedItem moves SelectedIndex and so runs
                    // OnPickerSelectedIndexChanged, which writes the gender back. A code such as
                    // "X" becomes "Sin especificar", is selected, and the customer's Gender
                    // becomes null.
                    if (genderPicker.Items.Contains(GenderText))
                    {
                        genderPicker.SelectedItem = genderPicker.Title;
                    }
                }

                if (ViewModel.CurrentCustomer.Gender == null)
                {
                    _gender = "Sin especificar";
                    genderPicker.Title = GenderText;
                }
            }
            catch (Exception ex)
            {
                //Log
                Log.Error(GetType().Name, "Error on Appearing Customer Edit.", ex, false);
                Console.WriteLine(ex);
            }
        }
        /// <summary>
        /// Lets the user pick a gallery photo after storage permission is granted. If permission is
        /// refused, it offers the app settings and returns without changing anything.
        /// </summary>
        public async Task OnTapPhoto()
        {

            await CrossMedia.Current.Initialize();

            if (await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage) != PermissionStatus.Granted)
            {
                await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Storage);
                var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);

                if (results[Permission.Storage] != PermissionStatus.Granted)
                {
                    if (await Application.Current.MainPage.DisplayAlert("Permisos de Biblioteca denegados.", "¿Deseas acceder a la Configuración para permitir el acceso?", "Sí", "No"))
                    {
                        CrossPermissions.Current.OpenAppSettings();
                    }
                    return;
                }
            }
            // Custom size with 50 percent compression; a cancelled pick returns null and leaves
            // the current image untouched.
            var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
            {
                PhotoSize = PhotoSize.Custom,
                CompressionQuality = 50
            });

            if (file == null)
            {
                return;
            }
            if (file != null)
            {
                _path = file.Path;
                cameraFrameProfile.IsVisible = true;
                cameraFrameProfile.IsEnabled = true;
                photoTakenProfile.IsVisible = true;
                photoTakenProfile.IsEnabled = true;
                photoFrameProfile.IsEnabled = true;
                photoFrameProfile.IsVisible = true;
                // The bytes are read before the file is disposed, and ViewModel.ProfileImage keeps
                // them for the stream factory below.
                ViewModel.ProfileImage = System.IO.File.ReadAllBytes(file.Path);
                photoTakenProfile.Source = _path;
                file.Dispose();

            }

            // The stream factory is called later, when the image loads, after the file has been
            // disposed, so it streams the bytes read above.
            imageProfile.Source = ImageSource.FromStream(() =>
            {
                return new System.IO.MemoryStream(ViewModel.ProfileImage);
            });
        }

        /// <summary>
        /// Take a photo
        /// </summary>
        public async Task OnTapCamera()
        {

            await CrossMedia.Current.Initialize();

            if (await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera) != PermissionStatus.Granted)
            {
                await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Camera);
                var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera);

                if (results[Permission.Camera] != PermissionStatus.Granted)
                {
                    if (await Application.Current.MainPage.DisplayAlert("Permisos de la Camera denegados.", "¿Deseas acceder a la Configuración para permitir el acceso?",
                                                                              "Sí", "No"))
                    {
                        CrossPermissions.Current.OpenAppSettings();
                    }
                    return;
                }
            }
            if (await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage) != PermissionStatus.Granted)
            {
                await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Storage);
                var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);

                if (results[Permission.Storage] != PermissionStatus.Granted)
                {
                    if (await Application.Current.MainPage.DisplayAlert("Permisos de Storage denegados.", "¿Deseas acceder a la Configuración para permitir el acceso?",
                                                                              "Sí", "No"))
                    {
                        CrossPermissions.Current.OpenAppSettings();
                    }
                    return;
                }
            }
            if (CrossMedia.Current.IsCameraAvailable && CrossMedia.Current.IsTakePhotoSupported)
            {
                // The photo is saved with the given directory and name, limited to 250 pixels on
                // its longest side and compressed to 50 percent.
                var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    Directory = "VALVIVIA",
                    Name = ImageStore.ValviviaProfile,
                    PhotoSize = PhotoSize.Small,
                    MaxWidthHeight = 250,
                    CompressionQuality = 50

                });

                if (file == null)
                {
                    return;
                }
                if (file != null)
                {
                    _path = file.Path;
                    cameraFrameProfile.IsVisible = true;
                    cameraFrameProfile.IsEnabled = true;
                    photoTakenProfile.IsVisible = true;
                    photoTakenProfile.IsEnabled = true;
                    photoFrameProfile.IsEnabled = true;
                    photoFrameProfile.IsVisible = true;
                    // Same steps as the gallery path: keep the bytes, show the saved file in
                    // photoTakenProfile, then dispose the file.
                    byte[] imgData = System.IO.File.ReadAllBytes(file.Path);
                    _path = file.Path;
                    ViewModel.ProfileImage = imgData;
                    photoTakenProfile.Source = _path;
                    file.Dispose();

                }


                imageProfile.Source = ImageSource.FromStream(() =>
                {
                    return new System.IO.MemoryStream(ViewModel.ProfileImage);
                });
            }
            else
            {
                await DisplayAlert("No Camera", "No disponible.", "OK");
            }
        }

        /// <summary>
        /// Runs as an event handler, so it is async void. Cancel, or dismissing the sheet, returns
        /// a string that matches neither option, and then nothing happens.
        /// </summary>
        private async void OnSelectRequest(object sender, EventArgs args)
        {
            var result = await Application.Current.MainPage.DisplayActionSheet(
                        "¿Qué deseas hacer?",
                        "Cancelar",
                        null,
                        new string[] { "Hacer una foto", "Escoger de la galería" });

            if (result == "Hacer una foto")
            {
                await OnTapCamera();
            }
            else if (result == "Escoger de la galería")
            {
                await OnTapPhoto();
            }

        }
        /// <summary>
        /// Holds the gender code used by GenderText; it must be set before GenderText is read,
        /// because Equals on null throws.
        /// </summary>
        private string _gender { get; set; }

        /// <summary>
        /// Maps the code to display text: "M" gives "Mujer", "H" gives "Hombre", and any other
        /// value gives "Sin especificar".
        /// </summary>
        public string GenderText
        {
            get
            {

                if (_gender.Equals("M"))
                {
                    return "Mujer";
                }
                else if (_gender.Equals("H"))
                {
                    return "Hombre";
                }
                else
                {
                    return "Sin especificar";
                }

            }
            set
            {
                _gender = value;
                OnPropertyChanged(nameof(GenderText));
            }


        }

        /// <summary>
        /// Holds the picker's display text, which the selection handler sets before it reads
        /// GenderSimbol.
        /// </summary>
        private string _genderSave { get; set; }
        public string GenderSimbol
        {
            get
            {

                if (_genderSave.Equals("Mujer"))
                {
                    return "M";
                }
                else if (_genderSave.Equals("Hombre"))
                {
                    return "H";
                }
                else
                {
                    return "";
                }

            }
            set
            {
                _gender = value;
                OnPropertyChanged(nameof(GenderSimbol));
            }
        }

        /// <summary>
        /// Builds the layout in code. The root grid has three rows: the header in row 0 at 60 high,
        /// the scrolling form in the star row, and the save action in the last 60-high row. The
        /// form has nine 50-high rows (0–8) for fields and four star rows (9–12) for the option
        /// rows, with a 150-wide column 0 that holds the photo next to the name and surname.
        /// </summary>
        private void InitializeComponent()
        {
            SetBinding(BindingContextProperty, new Binding("CustomerViewModel", source: GetResource("ViewModelLocator")));
            NavigationPage.SetHasNavigationBar(this, false);

            var root = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
            root.RowDefinitions.Add(new RowDefinition { Height = 60 });
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            root.RowDefinitions.Add(new RowDefinition { Height = 60 });

            var scroll = new ScrollView { Margin = new Thickness(0, 0, 0, 0) };
            Grid.SetRow(scroll, 1);

            var form = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
            form.ColumnDefinitions.Add(new ColumnDefinition { Width = 150 });
            form.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            for (int row = 0; row < 9; row++)
                form.RowDefinitions.Add(new RowDefinition { Height = 50 });
            for (int row = 0; row < 4; row++)
                form.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            imageProfile = CreateProfileImage();
            Grid.SetRowSpan(imageProfile, 2);
            Grid.SetColumn(imageProfile, 0);
            cameraFrameProfile = CreateProfileFrame(imageProfile);
            form.Children.Add(cameraFrameProfile);

            photoTakenProfile = CreateProfileImage();
            photoTakenProfile.IsEnabled = false;
            photoTakenProfile.IsVisible = false;
            photoFrameProfile = CreateProfileFrame(photoTakenProfile);
            photoFrameProfile.IsEnabled = false;
            photoFrameProfile.IsVisible = false;
            form.Children.Add(photoFrameProfile);

            form.Children.Add(CreateEntry("Nombre", "CurrentCustomer.Name", 0, 1, 1, new Thickness(10, 0, 10, 0), 15, Keyboard.Text));
            form.Children.Add(CreateSeparator(0, 1, 1, new Thickness(10, 0, 40, 0)));

            form.Children.Add(CreateEntry("Apellidos", "CurrentCustomer.Surnames", 1, 1, 1, new Thickness(10, 0, 10, 0), 30, Keyboard.Text));
            form.Children.Add(CreateSeparator(1, 1, 1, new Thickness(10, 0, 40, 0)));

            form.Children.Add(CreateEntry("Email", "CurrentCustomer.ChangeRequestEmail", 2, 0, 2, new Thickness(40, 0), null, Keyboard.Email));
            form.Children.Add(CreateSeparator(2, 0, 2, new Thickness(40, 0)));

            form.Children.Add(CreateEntry("Teléfono", "CurrentCustomer.FixedPhone", 3, 0, 2, new Thickness(40, 0), 9, Keyboard.Telephone));
            form.Children.Add(CreateSeparator(3, 0, 2, new Thickness(40, 0)));

            form.Children.Add(CreateEntry("Móvil", "CurrentCustomer.MobilePhone", 4, 0, 2, new Thickness(40, 0), 9, Keyboard.Telephone));
            form.Children.Add(CreateSeparator(4, 0, 2, new Thickness(40, 0)));

            form.Children.Add(CreateEntry("DNI", "CurrentCustomer.DocumentId", 5, 0, 2, new Thickness(40, 0), 9, null));
            form.Children.Add(CreateSeparator(5, 0, 2, new Thickness(40, 0)));

            var birthDatePicker = new NullDatePicker
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(40, 0)
            };
            birthDatePicker.SetBinding(NullDatePicker.DateInputProperty,
                new Binding("CurrentCustomer.BirthDate", converter: (IValueConverter)GetResource("LongToDateConverter")));
            Grid.SetRow(birthDatePicker, 6);
            Grid.SetColumn(birthDatePicker, 0);
            Grid.SetColumnSpan(birthDatePicker, 2);
            form.Children.Add(birthDatePicker);
            form.Children.Add(CreateSeparator(6, 0, 2, new Thickness(40, 0)));

            var genderGrid = new Grid
            {
                Margin = new Thickness(40, 0),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(genderGrid, 7);
            Grid.SetColumn(genderGrid, 0);
            Grid.SetColumnSpan(genderGrid, 2);
            genderPicker = new Picker { Title = "Genero" };
            genderPicker.SelectedIndexChanged += OnPickerSelectedIndexChanged;
            genderPicker.Items.Add("Mujer");
            genderPicker.Items.Add("Hombre");
            genderPicker.Items.Add("Sin especificar");
            genderGrid.Children.Add(genderPicker);
            form.Children.Add(genderGrid);
            form.Children.Add(CreateSeparator(7, 0, 2, new Thickness(40, 0)));

            form.Children.Add(CreateEntry("Domicilio", "CurrentCustomer.Address.Address", 8, 0, 2, new Thickness(40, 0), 35, null));
            form.Children.Add(CreateSeparator(8, 0, 2, new Thickness(40, 0)));

            var waitingIcon = new Image();
            waitingIcon.SetBinding(Image.SourceProperty, "WaitingPhotoSrc");
            var waitingValue = new Label { LineBreakMode = LineBreakMode.TailTruncation, FontSize = 16 };
            waitingValue.SetBinding(Label.TextProperty, "WaitingResponse");
            AddOptionRow(form, 9, waitingIcon, waitingValue, "Tiempo de espera", "WaitingEditCommand");

            var channelIcon = new Image();
            channelIcon.SetBinding(Image.SourceProperty, "ChannelPhotoSrc");
            var channelValue = new Label { FontSize = 16 };
            channelValue.SetBinding(Label.TextProperty, "ChannelResponse");
            AddOptionRow(form, 10, channelIcon, channelValue, "Canal preferente", "ChannelEditCommand");

            var drinkIcon = new Image();
            drinkIcon.SetBinding(Image.SourceProperty, "FavoriteDrinkPhotoSrc");
            var drinkValue = new Label { LineBreakMode = LineBreakMode.TailTruncation };
            drinkValue.SetBinding(Label.TextProperty, "FavoriteDrinkResponse");
            AddOptionRow(form, 11, drinkIcon, drinkValue, "Bebida Favorita", "DrinkEditCommand");

            var familyIcon = new Image { Source = ImageStore.FamilyGray };
            var familyValue = new Label();
            familyValue.SetBinding(Label.TextProperty, "CurrentCustomer.NumberOfMembers");
            AddOptionRow(form, 12, familyIcon, familyValue, "Familia", "FamilyEditCommand");

            scroll.Content = form;
            root.Children.Add(scroll);

            NavigationHeader = new HeaderNavigationView();
            NavigationHeader.SetValue(HeaderNavigationView.NavigationTextProperty, "Editar perfil");
            NavigationHeader.SetValue(HeaderNavigationView.CommandProperty, "EditCustomerPreviousCommand");
            NavigationHeader.SetValue(HeaderNavigationView.IconSourceProperty, ImageStore.OnBoardingArrowLeftBlack);
            root.Children.Add(NavigationHeader);

            MainLabel = new MainActionView();
            Grid.SetRow(MainLabel, 2);
            MainLabel.SetValue(MainActionView.CommandProperty, "SaveEditCommand");
            MainLabel.Color = (Color)GetResource("ValviviaRedColor");
            MainLabel.SetValue(MainActionView.ActionTextProperty, "Guardar");
            root.Children.Add(MainLabel);

            Content = root;
        }

        /// <summary>
        /// Reads an application-level resource; the ResourceDictionary indexer throws if the key is
        /// missing.
        /// </summary>
        private static object GetResource(string key) => Application.Current.Resources[key];

        /// <summary>
        /// Each image gets its own tap recognizer that opens the photo action sheet, so whichever
        /// image is visible can change the photo.
        /// </summary>
        private Image CreateProfileImage()
        {
            var image = new Image
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                HeightRequest = 150,
                WidthRequest = 120,
                Aspect = Aspect.AspectFill,
                Margin = new Thickness(0)
            };
            var tap = new TapGestureRecognizer();
            tap.Tapped += OnSelectRequest;
            image.GestureRecognizers.Add(tap);
            return image;
        }

        /// <summary>
        /// The frame is 160 high around a 150-high image. IsClippedToBounds with CornerRadius 30
        /// clips the picture to the rounded corners, and the frame spans form rows 0 and 1 in
        /// column 0.
        /// </summary>
        private static Frame CreateProfileFrame(Image content)
        {
            var frame = new Frame
            {
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(40, 0, 10, 0),
                HeightRequest = 160,
                WidthRequest = 120,
                CornerRadius = 30,
                IsClippedToBounds = true,
                Padding = new Thickness(0),
                Content = content
            };
            Grid.SetRowSpan(frame, 2);
            Grid.SetColumn(frame, 0);
            return frame;
        }

        /// <summary>
        /// The binding path is resolved against the page's binding context. A null maxLength or
        /// keyboard leaves the Entry's default in place.
        /// </summary>
        private static Entry CreateEntry(string placeholder, string path, int row, int column, int columnSpan, Thickness margin, int? maxLength, Keyboard keyboard)
        {
            var entry = new Entry
            {
                Placeholder = placeholder,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.Black,
                Margin = margin
            };
            entry.SetBinding(Entry.TextProperty, path);
            if (maxLength.HasValue)
                entry.MaxLength = maxLength.Value;
            if (keyboard != null)
                entry.Keyboard = keyboard;
            Grid.SetRow(entry, row);
            Grid.SetColumn(entry, column);
            Grid.SetColumnSpan(entry, columnSpan);
            return entry;
        }

        /// <summary>
        /// A 1-high box with End alignment sits at the bottom of its cell, so it draws an underline
        /// beneath the control in the same row.
        /// </summary>
        private static BoxView CreateSeparator(int row, int column, int columnSpan, Thickness margin)
        {
            var separator = new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = (Color)GetResource("ValviviaLightGrayColor"),
                VerticalOptions = LayoutOptions.End,
                Margin = margin
            };
            Grid.SetRow(separator, row);
            Grid.SetColumn(separator, column);
            Grid.SetColumnSpan(separator, columnSpan);
            return separator;
        }

        /// <summary>
        /// The tap inherits the page's binding context, so commandPath names a command on the view
        /// model.
        /// </summary>
        private static TapGestureRecognizer CreateCommandTap(string commandPath)
        {
            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            return tap;
        }

        /// <summary>
        /// The column is left at the default 0, so a span of 2 covers the whole form width.
        /// </summary>
        private static void PlaceInRow(View view, int row)
        {
            Grid.SetRow(view, row);
            Grid.SetColumnSpan(view, 2);
        }

        /// <summary>
        /// Stacks all the parts of one option row in the same cell and positions them with margins.
        /// The title (bottom 50) sits above the value (left 90, bottom 15), which sits to the right
        /// of the 40-wide icon at left 40.
        /// </summary>
        private static void AddOptionRow(Grid grid, int row, Image icon, Label value, string title, string editCommand)
        {
            icon.Margin = new Thickness(40, 0, 0, 10);
            icon.HorizontalOptions = LayoutOptions.Start;
            icon.HeightRequest = 40;
            icon.WidthRequest = 40;
            icon.VerticalOptions = LayoutOptions.End;
            PlaceInRow(icon, row);
            grid.Children.Add(icon);

            value.TextColor = Color.Black;
            value.HorizontalOptions = LayoutOptions.Start;
            value.VerticalOptions = LayoutOptions.End;
            value.Margin = new Thickness(90, 0, 40, 15);
            PlaceInRow(value, row);
            grid.Children.Add(value);

            var titleLabel = new Label
            {
                Text = title,
                TextColor = (Color)GetResource("ValviviaLightGrayColor"),
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(40, 0, 0, 50)
            };
            PlaceInRow(titleLabel, row);
            grid.Children.Add(titleLabel);

            var arrow = new Image
            {
                Source = ImageStore.IconArrowAssistanceHome,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 0, 20, 0),
                HeightRequest = 30,
                WidthRequest = 30
            };
            PlaceInRow(arrow, row);
            arrow.GestureRecognizers.Add(CreateCommandTap(editCommand));
            grid.Children.Add(arrow);

            // The transparent overlay is added after the other parts, so it lies on top and makes
            // a tap anywhere in the row run the same command as the arrow.
            var overlay = new BoxView { BackgroundColor = Color.Transparent };
            PlaceInRow(overlay, row);
            overlay.GestureRecognizers.Add(CreateCommandTap(editCommand));
            grid.Children.Add(overlay);

            // The separator uses a 15-unit left inset here, unlike the 40-unit inset of the field
            // rows.
            grid.Children.Add(CreateSeparator(row, 0, 2, new Thickness(15, 0, 0, 0)));
        }
    }
}
