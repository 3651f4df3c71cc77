using Expand.ViewModels;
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
        public ResultsView(ResultsViewModel viewmodel)
        {
            
            this.BindingContext = viewmodel;
            InitializeComponent();
            // Must follow InitializeComponent, which assigns SfListView; a missing key throws, and
            // a non-ListViewStyle resource gives null.
            SfListView.Style = ((Application.Current.Resources)["ListStyle"] as Syncfusion.ListView.XForms.ListViewStyle);

        }
    }
}
