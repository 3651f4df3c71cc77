using System;
using Expand.Services;
using Xamarin.Forms;

namespace Expand.Views
{
    // The player's notifications from the server.
    public class NotificationsPage : ContentPage
    {
        readonly ListView list = new ListView { HasUnevenRows = true };

        public NotificationsPage()
        {
            Title = "Notifications";
            list.ItemTemplate = new DataTemplate(() =>
            {
                var cell = new TextCell();
                cell.SetBinding(TextCell.TextProperty, "Title");
                cell.SetBinding(TextCell.DetailProperty, "Message");
                return cell;
            });
            Content = list;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                list.ItemsSource = await new ExpandService().GetNotifications();
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "Ok");
            }
        }
    }
}
