using System;
using Expand.Resources;
using Expand.ViewModels;
using Syncfusion.SfPullToRefresh.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Expand.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResultsView : ContentView
    {
        public ResultsView()
        {
            InitializeComponent();
        }

        private async void pullToRefresh_Refreshing(object sender, EventArgs e)
        {
            // Offline, no reload runs, so the spinner is cleared here; online, the spinner stays
            // on until GetFriendResults or its callers clear IsRefreshing.
            if (await Utils.InternetChecker())
                ResultsViewModel.Instance.GetFriendResults();
            else
                pullEmpty.IsRefreshing = false;

        }
    }
}
