// Stand-in for CarouselView.FormsPlugin.Abstractions.CarouselViewControl: a carousel showing one item at a time.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace CarouselView.FormsPlugin.Abstractions
{
    /// <summary>
    /// Shows the item of <see cref="ItemsSource"/> at <see cref="Position"/>, made from
    /// <see cref="ItemTemplate"/>, as its content. A swipe is a change of <see cref="Position"/>
    /// (the device screen sets it), which raises <see cref="PositionSelected"/>.
    /// </summary>
    public class CarouselViewControl : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(CarouselViewControl), null,
                propertyChanged: (b, o, n) => ((CarouselViewControl)b).OnItemsSourceChanged((IEnumerable)o, (IEnumerable)n));

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(CarouselViewControl), null,
                propertyChanged: (b, o, n) => ((CarouselViewControl)b).ShowCurrent());

        public static readonly BindableProperty PositionProperty =
            BindableProperty.Create(nameof(Position), typeof(int), typeof(CarouselViewControl), 0, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((CarouselViewControl)b).OnPositionChanged());

        public static readonly BindableProperty CurrentPageIndicatorTintColorProperty =
            BindableProperty.Create(nameof(CurrentPageIndicatorTintColor), typeof(Color), typeof(CarouselViewControl), Color.Default);

        /// <summary>The items, one per page.</summary>
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>How a page is made from its item.</summary>
        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        /// <summary>Index of the page on show.</summary>
        public int Position
        {
            get { return (int)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        /// <summary>Colour of the dot of the page on show.</summary>
        public Color CurrentPageIndicatorTintColor
        {
            get { return (Color)GetValue(CurrentPageIndicatorTintColorProperty); }
            set { SetValue(CurrentPageIndicatorTintColorProperty, value); }
        }

        /// <summary>Raised when another page comes on show.</summary>
        public event EventHandler<PositionSelectedEventArgs> PositionSelected;

        private void OnItemsSourceChanged(IEnumerable oldItems, IEnumerable newItems)
        {
            if (oldItems is INotifyCollectionChanged oldObservable)
                oldObservable.CollectionChanged -= OnItemsChanged;
            if (newItems is INotifyCollectionChanged newObservable)
                newObservable.CollectionChanged += OnItemsChanged;
            ShowCurrent();
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => ShowCurrent();

        private void OnPositionChanged()
        {
            ShowCurrent();
            PositionSelected?.Invoke(this, new PositionSelectedEventArgs());
        }

        private void ShowCurrent()
        {
            var items = ItemsSource?.Cast<object>().ToList();
            if (items != null && items.Count > 0 && Position >= items.Count)
            {
                // Like a pager, it keeps a page on show when items go: it moves to the last one.
                Position = items.Count - 1;
                return;
            }
            if (items == null || ItemTemplate == null || Position < 0 || Position >= items.Count)
            {
                Content = null;
                return;
            }

            var page = (View)ItemTemplate.CreateContent();
            page.BindingContext = items[Position];
            Content = page;
        }
    }

    /// <summary>
    /// Another page of the carousel came on show.
    /// </summary>
    public class PositionSelectedEventArgs : EventArgs
    {
    }
}
