using System;
using Expand.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Expand.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResultsView : ContentView
    {
        internal Syncfusion.ListView.XForms.SfListView SfListView;
        public ResultsView()
        {
            InitializeComponent();

            // Checked only at construction, so the header is hidden only if the view model is
            // already bound here and You is null at that moment.
            var viewModel = BindingContext as ResultsViewModel;
            SfListView = listView;
            if (viewModel != null)
            {
                if (viewModel.You is null)
                {
                    listView.HeaderSize = 0;
                    listView.HeaderTemplate = null;
                }
            }
        }

        async void pullToRefresh_Refreshing(object sender, EventArgs e)
        {
            var viewModel = BindingContext as ResultsViewModel;
            if (viewModel is null)
            {
                return;
            }

            viewModel.IsBusy = true;
            pullEmpty.IsRefreshing = true;
            try
            {
                await viewModel.LoadData();
            }
            catch (Exception e1)
            {
                var failure = e1.Message;
            }
            finally
            {
                // Runs even when LoadData throws, so the spinner and IsBusy always reset.
                pullEmpty.IsRefreshing = false;
                viewModel.IsBusy = false;
            }
        }
    }
}
