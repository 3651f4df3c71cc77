/*
 * Popup page whose close handler raises ShareView's OnDrawBitmap event and then dismisses the top
 * popup.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using UXDivers.Grial;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Expand
{
    public partial class IrregularDialog : PopupPage
    {
        public IrregularDialog()
        {
            InitializeComponent();
        }
        private void OnClose(object sender, EventArgs e)
        {
            try
            {
                // Raised before popping; if this throws, the catch skips the pop and the popup
                // stays open.
                ShareView.OnDrawBitmap.Invoke(ShareView, new EventArgs());
                // Not awaited, so the handler returns before the animated pop finishes.
                PopupNavigation.Instance.PopAsync(true);
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
            }
        }
    }
}
