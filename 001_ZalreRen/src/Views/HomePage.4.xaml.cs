using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalreRen.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HomePage : ContentPageBase
	{
		protected override DataTemplate LoadDataTemplate(CacheTemplate arg)
		{
			// The template factory runs once per item, so each item gets its own views and its own
			// tap recognizer; sharing one instance across items would reparent it.
			return new DataTemplate(() =>
			{
				Image image = new Image
				{
					Aspect = Aspect.AspectFill
				};
				image.SetBinding(Image.SourceProperty, "IconSrc");

				Label titleLabel = new Label
				{
					TextColor = Color.White,
					FontSize = (double)(App.Current.Resources["Title1FontSize"] as OnIdiom<double>),
					Style = App.Current.Resources ["ValviviaTypeExtendedBoldLabel"] as Style
				};
				titleLabel.SetBinding(Label.TextProperty, "TitleToTitleCase");

				Label priceLabel = new Label
				{
					TextColor = Color.White,
					HorizontalOptions = LayoutOptions.Start,
					VerticalOptions = LayoutOptions.Start,
					Margin = new Thickness(0,15,0,0),
					FontSize = (double)(App.Current.Resources["Title3FontSize"] as OnIdiom<double>),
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
								FontSize = (double)(App.Current.Resources["Title3FontSize"] as OnIdiom<double>),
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
