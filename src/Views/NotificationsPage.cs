/*
 * Shows the player's notifications as two-line text cells, with the title from each item's Title
 * property and the detail from its Message. The list is fetched again from a new ExpandService
 * each time the page appears; a failure shows its message in an alert and is then tracked in App
 * Center Crashes.
 */
using System;
using System.Collections.Generic;
using Expand.Services;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;

namespace Expand.Views
{
    // The player's notifications from the server.
    public class NotificationsPage : ContentPage
    {
        /// <summary>
        /// Uneven rows let each cell size to its text.
        /// </summary>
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
                Crashes.TrackError(ex, new Dictionary<string, string>
                    {
                        { "Page", "NotificationsPage" },
                        { "Method", "OnAppearing" }
                    });
            }
        }
    }
}
