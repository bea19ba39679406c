using ZalreRen.Components;
using ZalreRen.Resources;
using Xamarin.Forms;

namespace ZalreRen.Views
{
    public partial class CustomerEditPage : ContentPageBase
    {
        private Frame cameraFrameProfile;
        private Image imageProfile;
        private Frame photoFrameProfile;
        private Image photoTakenProfile;
        private Picker genderPicker;
        private HeaderNavigationView NavigationHeader;
        private MainActionView MainLabel;

        /// <summary>
        /// Nine fixed 50-unit rows (0–8) hold the fields, and four star rows (9–12) hold the option
        /// rows added by AddOptionRow.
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
        /// The ResourceDictionary indexer throws KeyNotFoundException for a missing key, and
        /// callers cast the result without checking.
        /// </summary>
        private static object GetResource(string key) => Application.Current.Resources[key];

        /// <summary>
        /// Both profile images use the same tap handler, so tapping either one starts photo
        /// selection.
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
            // Spans rows 0–1 of column 0, beside Name and Surnames in column 1. Both profile
            // frames share this cell, and only one is visible.
            Grid.SetRowSpan(frame, 2);
            Grid.SetColumn(frame, 0);
            return frame;
        }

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
            // A null maxLength or keyboard leaves the Entry's default in place.
            if (maxLength.HasValue)
                entry.MaxLength = maxLength.Value;
            if (keyboard != null)
                entry.Keyboard = keyboard;
            Grid.SetRow(entry, row);
            Grid.SetColumn(entry, column);
            Grid.SetColumnSpan(entry, columnSpan);
            return entry;
        }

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

        private static TapGestureRecognizer CreateCommandTap(string commandPath)
        {
            var tap = new TapGestureRecognizer();
            // The binding path resolves against the inherited BindingContext, which is the page's
            // view model.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            return tap;
        }

        /// <summary>
        /// Spanning 2 columns assumes the target grid has exactly the form's two columns.
        /// </summary>
        private static void PlaceInRow(View view, int row)
        {
            Grid.SetRow(view, row);
            Grid.SetColumnSpan(view, 2);
        }

        /// <summary>
        /// Stacks icon, value, title, arrow and tap overlay in a single row spanning both columns.
        /// The row must already exist in the grid.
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
            // A left margin of 90 clears the icon: 40 margin plus 40 width plus a 10 gap.
            value.Margin = new Thickness(90, 0, 40, 15);
            PlaceInRow(value, row);
            grid.Children.Add(value);

            // The bottom margin of 50 lifts the title above the value (15) and the icon (10),
            // which share the same bottom-aligned cell.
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

            // Added after the icon, labels and arrow so this transparent box sits on top of them
            // and catches a tap anywhere in the row. The arrow's own tap runs the same command.
            var overlay = new BoxView { BackgroundColor = Color.Transparent };
            PlaceInRow(overlay, row);
            overlay.GestureRecognizers.Add(CreateCommandTap(editCommand));
            grid.Children.Add(overlay);

            grid.Children.Add(CreateSeparator(row, 0, 2, new Thickness(15, 0, 0, 0)));
        }
    }
}
