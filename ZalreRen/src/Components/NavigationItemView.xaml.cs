/*
 * A Xamarin.Forms navigation item that shows an icon and a label and runs a bound command when
 * tapped. Each bindable property has a static changed-callback that casts the bindable back to
 * this view and writes the new value into a named child element (Label, Icon, Box, ContentView)
 * declared in the XAML half of the class. These callbacks run only when a value changes, so the
 * declared defaults are not written into the children by this class. HideIcon and ShowIcon work on
 * the icon directly, outside the property system.
 */
using Xamarin.Forms;

namespace ZalreRen.Components
{
	public partial class NavigationItemView : ContentView
	{
		public static readonly BindableProperty NavigationTextProperty =
			   BindableProperty.Create(nameof(NavigationText), typeof(string), typeof(NavigationItemView), "", defaultBindingMode: BindingMode.TwoWay,
				 propertyChanged: NavigationTextPropertyChanged);

		public static readonly BindableProperty FontSizeProperty =
			   BindableProperty.Create(nameof(FontSize), typeof(double), typeof(NavigationItemView), 15.00, defaultBindingMode: BindingMode.TwoWay,
				 propertyChanged: FontSizePropertyChanged);

		public static readonly BindableProperty IconSourceProperty =
			   BindableProperty.Create(nameof(IconSource), typeof(string), typeof(NavigationItemView), "", defaultBindingMode: BindingMode.TwoWay,
				 propertyChanged: IconSourcePropertyChanged);

		public static readonly BindableProperty HeightIconSizeProperty =
		   BindableProperty.Create(nameof(HeightIconSize), typeof(double), typeof(NavigationItemView), 30.00, defaultBindingMode: BindingMode.TwoWay,
			 propertyChanged: HeightIconSizePropertyChanged);

		public static readonly BindableProperty WidthIconSizeProperty =
		   BindableProperty.Create(nameof(WidthIconSize), typeof(double), typeof(NavigationItemView), 30.00, defaultBindingMode: BindingMode.TwoWay,
			 propertyChanged: WidthIconSizePropertyChanged);

		/// <summary>
		/// Holds a binding path string, not a command object; the changed-callback turns it into a
		/// tap binding.
		/// </summary>
		public static readonly BindableProperty CommandProperty =
			   BindableProperty.Create(nameof(Command), typeof(string), typeof(NavigationItemView), "", defaultBindingMode: BindingMode.TwoWay,
				 propertyChanged: CommandPropertyChanged);

		public string NavigationText
		{
			get { return (string)GetValue(NavigationTextProperty); }
			set { SetValue(NavigationTextProperty, value); }
		}

		public double FontSize
		{
			get { return (double)GetValue(FontSizeProperty); }
			set { SetValue(FontSizeProperty, value); }
		}

		public string IconSource
		{
			get { return (string)GetValue(IconSourceProperty); }
			set { SetValue(IconSourceProperty, value); }
		}

		public double HeightIconSize
		{
			get { return (double)GetValue(HeightIconSizeProperty); }
			set { SetValue(HeightIconSizeProperty, value); }
		}

		public double WidthIconSize
		{
			get { return (double)GetValue(WidthIconSizeProperty); }
			set { SetValue(WidthIconSizeProperty, value); }
		}

		public string Command
		{
			get { return (string)GetValue(CommandProperty); }
			set { SetValue(CommandProperty, value); }
		}

		/// <summary>
		/// Builds the XAML children, which every changed-callback and the icon toggles dereference.
		/// </summary>
		public NavigationItemView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Sets visibility directly on the icon, so no bindable property records it and a later
		/// binding cannot restore it.
		/// </summary>
		public void HideIcon()
		{
			Icon.IsVisible = false;
		}

		public void ShowIcon()
		{
			Icon.IsVisible = true;
		}

		/// <summary>
		/// Copies the value into the label as text, via ToString().
		/// </summary>
		private static void NavigationTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var item = (NavigationItemView)bindable;
			item.Label.Text = newValue.ToString();
		}

		private static void FontSizePropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var item = (NavigationItemView)bindable;
			item.Label.FontSize = (double)newValue;
		}

		/// <summary>
		/// Height and width are applied separately, so the icon can be non-square, such as 30 by
		/// 20.
		/// </summary>
		private static void HeightIconSizePropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var item = (NavigationItemView)bindable;
			item.Icon.HeightRequest = (double)newValue;
		}

		private static void WidthIconSizePropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var item = (NavigationItemView)bindable;
			item.Icon.WidthRequest = (double)newValue;
		}

		private static void IconSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var item = (NavigationItemView)bindable;
			item.Icon.Source = newValue.ToString();
		}

		private static void CommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var item = (NavigationItemView)bindable;

			// The path is resolved against the recognizer's inherited BindingContext, so a path
			// like "SelectCommand" looks up that property on the surrounding view model.
			var tapGestureRecognizer = new TapGestureRecognizer();
			tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, newValue.ToString(), BindingMode.TwoWay);

			// Clearing first removes the recognizer from any earlier Command value, so each change
			// leaves exactly one recognizer per element instead of stacking them.
			item.Icon.GestureRecognizers.Clear();
			item.Label.GestureRecognizers.Clear();
			item.Box.GestureRecognizers.Clear();
			item.ContentView.GestureRecognizers.Clear();

			// One recognizer instance is shared by all four elements, so a tap on any of them
			// fires the same command.
			item.Icon.GestureRecognizers.Add(tapGestureRecognizer);
			item.Label.GestureRecognizers.Add(tapGestureRecognizer);
			item.Box.GestureRecognizers.Add(tapGestureRecognizer);
			item.ContentView.GestureRecognizers.Add(tapGestureRecognizer);
		}
	}
}
