/*
 * Pull-to-refresh handler for a view bound to a ResultsViewModel: it sets the busy and refreshing
 * flags, awaits a data reload, and shows an alert if loading fails.
 */
using Expand.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Expand.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AirtimeView : ContentView
    {
        public AirtimeView()
        {
            InitializeComponent();
        }


        private async void pullToRefresh_Refreshing(object sender, EventArgs e)
        {
            var vm = this.BindingContext as ResultsViewModel;
            // Any other binding context makes the gesture do nothing.
            if (vm == null) { return; }

            vm.IsBusy = true;
            pullEmpty.IsRefreshing = true;

            try
            {
                await vm.LoadData();

            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Error", "Error fetching results. " + ex.Message, "Ok");
            }
            finally
            {
                // Runs after success or failure, so the spinner always stops.
                pullEmpty.IsRefreshing = false;
                vm.IsBusy = false;
            }
        }
    }
}
