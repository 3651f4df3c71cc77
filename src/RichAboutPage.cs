/*
 * Builds in code a scrolling page: a 228-unit header image, translated text blocks, a testimonial
 * carousel with its indicator, social icons and a contact button. A ScrollViewScrollBehavior on
 * the scroll view exposes AbsoluteScrollY, which drives the header image's movement, fading and
 * scaling and the content backing's opacity.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;
using UXDivers.Grial;
using FFImageLoading.Forms;

namespace Expand
{
	public partial class RichAboutPage : ContentPage
	{
		/// <summary>
		/// The name scope is set up before any translation binding, because ValueTarget reads it.
		/// The content's 228-unit top margin matches the header row height, so the text starts
		/// below the image.
		/// </summary>
		private void InitializeComponent()
		{
			var scrollBehavior = new ScrollViewScrollBehavior();
			var indicatorView = new IndicatorView();

			INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
			NameScope.SetNameScope(this, nameScope);
			nameScope.RegisterName("scroll", scrollBehavior);
			nameScope.RegisterName("indicator", indicatorView);
			if (indicatorView.StyleId == null)
				indicatorView.StyleId = "indicator";
			scroll = scrollBehavior;
			indicator = indicatorView;

			SetDynamicResource(VisualElement.BackgroundColorProperty, "BasePageColor");
			NavigationPage.SetHasNavigationBar(this, true);
			Title = "Artist Information";

			var paragraphStyle = new Style(typeof(Label));
			paragraphStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0d, 10d) });
			Resources.Add("ParagraphStyle", paragraphStyle);

			var centeredParagraphStyle = new Style(typeof(Label)) { BasedOn = paragraphStyle };
			centeredParagraphStyle.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center });
			Resources.Add("CenteredParagraphStyle", centeredParagraphStyle);

			var rootGrid = new Grid();
			var headerGrid = new Grid { RowSpacing = 0d };
			var scrollView = new ScrollView();
			var scrollGrid = new Grid();
			var content = new StackLayout
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness(40d, 30d),
				Margin = new Thickness(0d, 228d, 0d, 0d),
				Spacing = 30d
			};

			headerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(228d) });
			headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

			var headerBackground = new BoxView { Margin = new Thickness(0d) };
			Grid.SetRow(headerBackground, 1);
			headerBackground.SetDynamicResource(VisualElement.BackgroundColorProperty, "MainWrapperBackgroundColor");
			headerGrid.Children.Add(headerBackground);

			var headerImage = new CachedImage
			{
				Style = AppResource<Style>("NoPlaceholderImageStyle"),
				Aspect = Aspect.AspectFill,
				Source = ImageSource.FromUri(new Uri("https://cdn.example/v3.0/walkthroughImage_1.jpg")),
				AnchorX = 0.5,
				AnchorY = 1d,
				HeightRequest = 228d,
				VerticalOptions = LayoutOptions.Start,
				InputTransparent = true,
				Opacity = 1d
			};
			headerImage.Behaviors.Add(ScrollAnimation(new AnimatedTranslationY(), scrollBehavior, 0d, 190d, 0d, 20d));
			headerImage.Behaviors.Add(ScrollAnimation(new AnimatedOpacity(), scrollBehavior, 10d, 220d, 1d, 0d));
			headerImage.Behaviors.Add(ScrollAnimation(new AnimatedScale(), scrollBehavior, 0d, 220d, 1d, 1.35));
			headerGrid.Children.Add(headerImage);

			Grid.SetRowSpan(scrollView, 2);
			scrollView.Behaviors.Add(scrollBehavior);

			var contentBackground = new BoxView { Margin = new Thickness(-40d, 228d, 0d, 0d) };
			contentBackground.SetDynamicResource(VisualElement.BackgroundColorProperty, "MainWrapperBackgroundColor");
			contentBackground.Behaviors.Add(ScrollAnimation(new AnimatedOpacity(), scrollBehavior, 20d, 40d, 0.85, 1d));
			scrollGrid.Children.Add(contentBackground);

			var intro = new StackLayout();
			var aboutTitle = new Label();
			BindTranslation(aboutTitle, Label.TextProperty, "StringAboutUs");
			aboutTitle.FontSize = 18d;
			aboutTitle.Style = AppResource<Style>("LabelBoldStyle");
			aboutTitle.HorizontalTextAlignment = TextAlignment.Center;
			intro.Children.Add(aboutTitle);
			intro.Children.Add(CenteredLabel(centeredParagraphStyle, "RichAboutPageDescriptionString"));
			content.Children.Add(intro);

			var testimonials = new CarouselView
			{
				HeightRequest = 260d,
				Margin = new Thickness(-40d, 0d),
				IndicatorView = indicatorView,
				HorizontalScrollBarVisibility = ScrollBarVisibility.Never
			};
			testimonials.SetBinding(ItemsView.ItemsSourceProperty, "Testimonials");
			var testimonialTemplate = new DataTemplate();
			var templateLoader = new bh();
			templateLoader.parentValues = new object[] { testimonialTemplate, testimonials, content, scrollGrid, scrollView, headerGrid, rootGrid, this };
			templateLoader.root = this;
			((IDataTemplate)testimonialTemplate).LoadTemplate = new Func<object>(templateLoader.LoadDataTemplate);
			testimonials.ItemTemplate = testimonialTemplate;
			content.Children.Add(testimonials);

			indicatorView.IndicatorColor = new Color(0.8980392217636108, 0.8980392217636108, 0.9019607901573181, 1d);
			indicatorView.SelectedIndicatorColor = new Color(0.6235294342041016, 0.6235294342041016, 0.6274510025978088, 1d);
			content.Children.Add(indicatorView);

			content.Children.Add(new CachedImage
			{
				Margin = new Thickness(-40d, 0d),
				Source = ImageSource.FromUri(new Uri("https://cdn.example/v3.0/walkthroughImage_2.jpg")),
				Aspect = Aspect.AspectFill,
				HeightRequest = 240d
			});
			content.Children.Add(new CachedImage
			{
				HeightRequest = 35d,
				Margin = new Thickness(0d, 10d),
				Source = ImageSource.FromUri(new Uri("https://cdn.example/v3.0/microsoft_logo.png"))
			});

			var mission = new StackLayout();
			mission.Children.Add(CenteredLabel(centeredParagraphStyle, "RichAboutPageMissionString"));
			mission.Children.Add(CenteredLabel(centeredParagraphStyle, "RichAboutPageMission2String"));
			var followUs = CenteredLabel(centeredParagraphStyle, "RichAboutPageFollowUs");
			followUs.Margin = new Thickness(0d, 20d, 0d, 0d);
			mission.Children.Add(followUs);
			content.Children.Add(mission);

			var social = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.Center,
				Margin = new Thickness(0d, 10d),
				Spacing = 20d
			};
			social.Children.Add(SocialIcon("\uE99B", "https://video.example/channel/artist"));
			social.Children.Add(SocialIcon("\uE9A9", "https://video.example/channel/artist"));
			social.Children.Add(SocialIcon("\uE9A0", "https://social.example/artist"));
			social.Children.Add(SocialIcon("\uE995", "https://community.example/profile/artist"));
			content.Children.Add(social);

			content.Children.Add(CenteredLabel(centeredParagraphStyle, "RichAboutPageEagerToHear"));

			var contactButton = new Button { Margin = new Thickness(0d) };
			BindTranslation(contactButton, Button.TextProperty, "StringContactUs");
			contactButton.Style = AppResource<Style>("PrimaryActionButtonStyle");
			var buttonWidth = new OnOrientationDouble { LandscapePhone = 200d, LandscapeTablet = 400d };
			contactButton.SetBinding(VisualElement.WidthRequestProperty,
				((IMarkupExtension<Binding>)buttonWidth).ProvideValue(ValueTarget(contactButton, VisualElement.WidthRequestProperty)));
			var buttonPlacement = new OnOrientationLayoutOptions
			{
				PortraitPhone = LayoutOptions.Fill,
				LandscapePhone = LayoutOptions.Center,
				PortraitTablet = LayoutOptions.Fill,
				LandscapeTablet = LayoutOptions.Center
			};
			contactButton.SetBinding(View.HorizontalOptionsProperty,
				((IMarkupExtension<Binding>)buttonPlacement).ProvideValue(ValueTarget(contactButton, View.HorizontalOptionsProperty)));
			var contactTap = new TapGestureRecognizer();
			contactTap.SetBinding(TapGestureRecognizer.CommandProperty, "TapCommand");
			contactTap.CommandParameter = AppResource<object>("SayHelloURL");
			contactButton.GestureRecognizers.Add(contactTap);
			content.Children.Add(contactButton);

			scrollGrid.Children.Add(content);
			scrollView.Content = scrollGrid;
			headerGrid.Children.Add(scrollView);
			rootGrid.Children.Add(headerGrid);
			Content = rootGrid;
		}

		private static T AppResource<T>(string key)
		{
			// Throws if the key is missing from the application resources, or if the value is not
			// a T.
			return (T)Application.Current.Resources[key];
		}

		private static T ScrollAnimation<T>(T animation, object scrollSource, double progressStart, double progressEnd, double start, double end) where T : Behavior
		{
			// Ties the animation's progress to the scroll source's AbsoluteScrollY, then fixes its
			// progress interval and its start and end values.
			animation.SetBinding(AnimatedBaseBehavior.ProgressProperty, new Binding("AbsoluteScrollY", source: scrollSource));
			animation.SetValue(AnimatedIntervalBaseBehavior.ProgressStartProperty, progressStart);
			animation.SetValue(AnimatedIntervalBaseBehavior.ProgressEndProperty, progressEnd);
			animation.SetValue(AnimatedDouble.StartProperty, start);
			animation.SetValue(AnimatedDouble.EndProperty, end);
			return animation;
		}

		private IServiceProvider ValueTarget(BindableObject target, BindableProperty property)
		{
			var provider = new XamlServiceProvider();
			// Gives the markup extension the target and this page as its parent chain, along with
			// the page's name scope.
			provider.Add(typeof(IProvideValueTarget), new SimpleValueTargetProvider(new object[] { target, this }, property, NameScope.GetNameScope(this)));
			return provider;
		}

		private void BindTranslation(BindableObject target, BindableProperty property, string key)
		{
			var translation = new TranslateExtension { Key = key };
			target.SetBinding(property, ((IMarkupExtension<Binding>)translation).ProvideValue(ValueTarget(target, property)));
		}

		private Label CenteredLabel(Style style, string key)
		{
			var label = new Label { Style = style, HorizontalTextAlignment = TextAlignment.Center };
			BindTranslation(label, Label.TextProperty, key);
			return label;
		}

		private static Label SocialIcon(string glyph, string url)
		{
			var icon = new Label
			{
				Text = glyph,
				FontFamily = AppResource<string>("IconsFontFamily"),
				FontSize = new OnIdiom<double> { Phone = 27d, Tablet = 32d }
			};
			// Uses a dynamic resource so the icon colour follows later resource changes.
			icon.SetDynamicResource(Label.TextColorProperty, "OverImageHighlightedColor");
			var tap = new TapGestureRecognizer();
			tap.SetBinding(TapGestureRecognizer.CommandProperty, "TapCommand");
			// A tap passes this icon's URL to the binding context's TapCommand.
			tap.CommandParameter = url;
			icon.GestureRecognizers.Add(tap);
			return icon;
		}
	}
}
