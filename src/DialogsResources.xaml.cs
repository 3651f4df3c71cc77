/*
 * Fills a resource dictionary for dialogs in code: first plain values, then styles for action
 * sheets and dialog buttons. Static lookups happen while the styles are built, so values such as
 * CustomActionSheetFontSize must be added before the styles that read them. DynamicResource
 * setters resolve later, when the style is applied.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using UXDivers.Grial;

namespace Expand
{
	public partial class DialogsResources : ResourceDictionary
	{
		public DialogsResources()
		{
			// Loads the styles declared in InitializeComponent; without it the dictionary stays empty.
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			Add("DialogsCloseWhenBackgroundIsClicked", false);
			Add("DialogsIconsSize", 22d);
			Add("CustomActionSheetPositioning", LayoutOptions.End);
			Add("CustomActionSheetFontSize", 16d);
			Add("DialogsVerticalPositioning", LayoutOptions.Center);
			Add("DialogsIsSeparatorVisible", true);
			Add("DialogsTitleFontSize", 16d);
			Add("DialogsBodyFontSize", 16d);
			Add("NotificationsVerticalPositioning", LayoutOptions.Start);
			Add("NotificationsFontSize", 14d);
			Add("NotificationsIconSize", 40d);
			Add("NotificationsPadding", new Thickness(20d));

			var actionSheetStyle = new Style(typeof(VisualElement));
			actionSheetStyle.Setters.Add(CreateSetter(VisualElement.BackgroundColorProperty, new DynamicResource("CustomActionSheetBackgroundColor")));
			actionSheetStyle.Setters.Add(CreateSetter(UXDivers.Grial.Effects.BackgroundGradientProperty, new DynamicResource("CustomActionSheetGradient")));
			Add("CustomActionSheetStyle", actionSheetStyle);

			var actionSheetListViewStyle = new Style(typeof(ListView));
			actionSheetListViewStyle.Setters.Add(CreateSetter(VisualElement.BackgroundColorProperty, Color.Transparent));
			actionSheetListViewStyle.Setters.Add(CreateSetter(ListView.SeparatorVisibilityProperty, SeparatorVisibility.None));
			actionSheetListViewStyle.Setters.Add(CreateSetter(ListView.RowHeightProperty, 55));
			Add("CustomActionSheetListViewStyle", actionSheetListViewStyle);

			var actionSheetTitleStyle = new Style(typeof(Label));
			actionSheetTitleStyle.Setters.Add(CreateSetter(Label.TextColorProperty, new DynamicResource("CustomActionSheetTextColor")));
			actionSheetTitleStyle.Setters.Add(CreateSetter(Label.VerticalTextAlignmentProperty, TextAlignment.Center));
			actionSheetTitleStyle.Setters.Add(CreateSetter(Label.FontSizeProperty, FindStaticResource("CustomActionSheetFontSize")));
			actionSheetTitleStyle.Setters.Add(CreateSetter(Label.LineBreakModeProperty, LineBreakMode.TailTruncation));
			actionSheetTitleStyle.Setters.Add(CreateSetter(Label.FontFamilyProperty, FindStaticResource("AppBoldFontFamily")));
			actionSheetTitleStyle.Setters.Add(CreateSetter(Label.FontAttributesProperty, FontAttributes.Bold));
			Add("CustomActionSheetTitleStyle", actionSheetTitleStyle);

			var actionSheetLabelStyle = new Style(typeof(Label)) { BasedOn = (Style)FindStaticResource("LabelBoldStyle") };
			actionSheetLabelStyle.Setters.Add(CreateSetter(Label.TextColorProperty, new DynamicResource("CustomActionSheetTextColor")));
			actionSheetLabelStyle.Setters.Add(CreateSetter(Label.VerticalTextAlignmentProperty, TextAlignment.Center));
			actionSheetLabelStyle.Setters.Add(CreateSetter(Label.FontSizeProperty, FindStaticResource("CustomActionSheetFontSize")));
			actionSheetLabelStyle.Setters.Add(CreateSetter(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand));
			actionSheetLabelStyle.Setters.Add(CreateSetter(Label.HorizontalTextAlignmentProperty, TextAlignment.Start));
			actionSheetLabelStyle.Setters.Add(CreateSetter(View.VerticalOptionsProperty, LayoutOptions.CenterAndExpand));
			actionSheetLabelStyle.Setters.Add(CreateSetter(Label.LineBreakModeProperty, LineBreakMode.TailTruncation));
			Add("CustomActionSheetLabelStyle", actionSheetLabelStyle);

			var actionSheetIconStyle = new Style(typeof(Label)) { BasedOn = (Style)FindStaticResource("FontIcon") };
			actionSheetIconStyle.Setters.Add(CreateSetter(Label.FontSizeProperty, FindStaticResource("CustomActionSheetFontSize")));
			actionSheetIconStyle.Setters.Add(CreateSetter(Label.TextColorProperty, new DynamicResource("CustomActionSheetTextColor")));
			Add("CustomActionSheetIconStyle", actionSheetIconStyle);

			Add("DialogPrimaryActionButtonStyle", CreateDialogButtonStyle("PrimaryActionButtonStyle", true));
			Add("DialogSecondaryActionButtonStyle", CreateDialogButtonStyle("SecondaryActionButtonStyle", false));
			Add("DialogSaveButtonStyle", CreateDialogButtonStyle("SaveButtonStyle", false));
			Add("DialogDeleteButtonStyle", CreateDialogButtonStyle("DeleteButtonStyle", false));
			Add("DialogOutlineInverseButtonStyle", CreateDialogButtonStyle("OutlineInverseButtonStyle", false));
			Add("DialogOutlineButtonStyle", CreateDialogButtonStyle("OutlineButtonStyle", false));
			Add("DialogPrimaryActionOutlineButtonStyle", CreateDialogButtonStyle("PrimaryActionOutlineButtonStyle", false));
			Add("DialogSecondaryActionOutlineButtonStyle", CreateDialogButtonStyle("SecondaryActionOutlineButtonStyle", false));
			Add("DialogSaveOutlineButtonStyle", CreateDialogButtonStyle("SaveOutlineButtonStyle", false));
			Add("DialogDeleteOutlineButtonStyle", CreateDialogButtonStyle("DeleteOutlineButtonStyle", false));
		}

		/// <summary>
		/// Every variant gets the shared height, corner radius and width; only the primary action
		/// button also gets the margin.
		/// </summary>
		private Style CreateDialogButtonStyle(string basedOnKey, bool hasMargin)
		{
			var style = new Style(typeof(Button)) { BasedOn = (Style)FindStaticResource(basedOnKey) };
			style.Setters.Add(CreateSetter(VisualElement.HeightRequestProperty, new DynamicResource("DialogsButtonHeightRequest")));
			style.Setters.Add(CreateSetter(Button.CornerRadiusProperty, new DynamicResource("DialogsButtonCornerRadius")));
			style.Setters.Add(CreateSetter(VisualElement.WidthRequestProperty, new DynamicResource("DialogsButtonWidthRequest")));
			if (hasMargin)
				style.Setters.Add(CreateSetter(View.MarginProperty, new DynamicResource("DialogsButtonMargin")));
			return style;
		}

		private static Setter CreateSetter(BindableProperty property, object value)
		{
			return new Setter { Property = property, Value = value };
		}

		/// <summary>
		/// Checks this dictionary first, then the application's resources; keys like
		/// AppBoldFontFamily or LabelBoldStyle must already resolve when the constructor runs, or
		/// it throws.
		/// </summary>
		private object FindStaticResource(string key)
		{
			if (TryGetValue(key, out var value))
				return value;
			if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			throw new KeyNotFoundException($"StaticResource not found for key {key}");
		}
	}
}
