/*
 * Code-behind for a Xamarin.Forms page whose constructor only builds the controls declared in its
 * XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Expand
{
	public partial class ThemeOverviewPage : ContentPage
	{
		public ThemeOverviewPage()
		{
			InitializeComponent();
		}
	}
}
