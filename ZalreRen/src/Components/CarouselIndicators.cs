/*
 * Draws a page indicator for a carousel. Refresh rebuilds one Image child per item, then
 * UpdateSelection sets each child's source. Changing ItemsSource, either indicator image or the
 * indicator size rebuilds everything. Changing Position only swaps the sources on the existing
 * children.
 */
using System.Collections;
using Xamarin.Forms;

namespace ZalreRen.Components
{
    /// <summary>
    /// A row of small images, one per item of ItemsSource, showing which carousel page is on
    /// screen: the item at Position gets SelectedIndicator, the others UnselectedIndicator.
    /// Changes inside the collection are not followed; call Refresh after filling it.
    /// </summary>
    public class CarouselIndicators : StackLayout
    {
        /// <summary>
        /// Position is not range-checked. An out-of-range value leaves every indicator unselected.
        /// </summary>
        public static readonly BindableProperty PositionProperty =
            BindableProperty.Create(nameof(Position), typeof(int), typeof(CarouselIndicators), 0,
                propertyChanged: (bindable, oldValue, newValue) => ((CarouselIndicators)bindable).UpdateSelection());

        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(CarouselIndicators), null,
                propertyChanged: OnLayoutPropertyChanged);

        public static readonly BindableProperty SelectedIndicatorProperty =
            BindableProperty.Create(nameof(SelectedIndicator), typeof(string), typeof(CarouselIndicators), string.Empty,
                propertyChanged: OnLayoutPropertyChanged);

        public static readonly BindableProperty UnselectedIndicatorProperty =
            BindableProperty.Create(nameof(UnselectedIndicator), typeof(string), typeof(CarouselIndicators), string.Empty,
                propertyChanged: OnLayoutPropertyChanged);

        /// <summary>
        /// Width and height default to 16 and are applied as size requests on each new image. A
        /// change therefore needs the rebuild it triggers.
        /// </summary>
        public static readonly BindableProperty IndicatorWidthProperty =
            BindableProperty.Create(nameof(IndicatorWidth), typeof(double), typeof(CarouselIndicators), 16.0,
                propertyChanged: OnLayoutPropertyChanged);

        public static readonly BindableProperty IndicatorHeightProperty =
            BindableProperty.Create(nameof(IndicatorHeight), typeof(double), typeof(CarouselIndicators), 16.0,
                propertyChanged: OnLayoutPropertyChanged);

        public int Position
        {
            get => (int)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public string SelectedIndicator
        {
            get => (string)GetValue(SelectedIndicatorProperty);
            set => SetValue(SelectedIndicatorProperty, value);
        }

        public string UnselectedIndicator
        {
            get => (string)GetValue(UnselectedIndicatorProperty);
            set => SetValue(UnselectedIndicatorProperty, value);
        }

        public double IndicatorWidth
        {
            get => (double)GetValue(IndicatorWidthProperty);
            set => SetValue(IndicatorWidthProperty, value);
        }

        public double IndicatorHeight
        {
            get => (double)GetValue(IndicatorHeightProperty);
            set => SetValue(IndicatorHeightProperty, value);
        }

        public CarouselIndicators()
        {
            // Indicators sit side by side, 5 units apart.
            Orientation = StackOrientation.Horizontal;
            Spacing = 5;
        }

        /// <summary>
        /// Rebuilds one image per item currently in ItemsSource.
        /// </summary>
        public void Refresh()
        {
            // Clearing first stops repeated refreshes from stacking extra images. A null
            // ItemsSource leaves the row empty.
            Children.Clear();

            if (ItemsSource == null)
                return;

            // Only the number of items matters; the items themselves are never read. For example,
            // three items give three images.
            foreach (var item in ItemsSource)
            {
                Children.Add(new Image
                {
                    WidthRequest = IndicatorWidth,
                    HeightRequest = IndicatorHeight,
                    VerticalOptions = LayoutOptions.Center
                });
            }

            // Sources are set only after all children exist, so every image gets its source in one
            // pass.
            UpdateSelection();
        }

        /// <summary>
        /// Shared handler: a change to any of these properties rebuilds the whole row.
        /// </summary>
        private static void OnLayoutPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((CarouselIndicators)bindable).Refresh();
        }

        private void UpdateSelection()
        {
            // Example: with three images and Position 1, image 1 gets SelectedIndicator, and
            // images 0 and 2 get UnselectedIndicator. The cast holds because Refresh adds only
            // Image children.
            for (var i = 0; i < Children.Count; i++)
            {
                ((Image)Children[i]).Source = i == Position ? SelectedIndicator : UnselectedIndicator;
            }
        }
    }
}
