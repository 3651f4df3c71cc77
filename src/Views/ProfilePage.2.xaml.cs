/*
 * Fetches the profile for the user id stored in Settings, maps its stored values to matching
 * lookup entries for the page's selections, and saves edits back through the service. Load drives
 * the busy and pull-to-refresh indicators around the fetch and reports failures by alert and crash
 * tracking. Save_Clicked sends _userProfile and replaces Profile with the service's reply. Both
 * raise a change notice for Profile so bindings refresh.
 */
using System;
using Expand.Helpers;
using Expand.Services;
using Expand.ViewModels.Api;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AppCenter.Crashes;

namespace Expand.Views
{
    public partial class ProfilePage : ContentPage
    {
        private async System.Threading.Tasks.Task<bool> Load()
        {
            try
            {
                IsBusy = true;
                pullToRefresh.IsRefreshing = true;

                // With no stored user id this returns false without fetching; the finally block
                // still clears the indicators and raises the Profile notice.
                if (string.IsNullOrEmpty(Settings.UserId))
                    return false;

                Profile = await new ExpandService().GetProfile(Settings.UserId);

                if (Profile != null)
                {
                    // FirstOrDefault yields the default entry when no key matches, so an age
                    // absent from Lookups.Age leaves SelectedAge at its default.
                    SelectedAge = Lookups.Age.FirstOrDefault(x => x.Key == Profile.Age);
                    SelectedCache = Lookups.Cache.FirstOrDefault(x => x.Key == Profile.EventCacheDays);
                    SelectedGender = Lookups.Gender.FirstOrDefault(x => x.Key == Profile.Gender);
                    SelectedIncome = Lookups.Income.FirstOrDefault(x => x.Key == Profile.Income);
                    SelectedLanguage = Lookups.Language.FirstOrDefault(x => x.Key == Profile.Language);
                    SelectedProvince = Lookups.Province.FirstOrDefault(x => x.Key == Profile.Province);
                    SelectedMobile = Lookups.Mobile.FirstOrDefault(x => x.Key == Profile.MobileNetwork);
                }
                else
                {
                    pullToRefresh.IsRefreshing = false;
                    IsBusy = false;

                    await Application.Current.MainPage.DisplayAlert("Error", "Technical error fetching profile data", "Ok");
                    return false;
                }
            }
            catch (Exception ex)
            {
                pullToRefresh.IsRefreshing = false;
                IsBusy = false;
                // Clearing Profile here lets the change notice in finally empty the bound fields
                // instead of leaving earlier data shown.
                Profile = null;

                await Application.Current.MainPage.DisplayAlert("Error", ex.Message, "Ok");
                Crashes.TrackError(ex, new Dictionary<string, string>() { { "Page", "ProfileView" }, { "Method", "pullToRefresh_Refreshing" } });
                return false;
            }
            finally
            {
                OnPropertyChanged(nameof(Profile));
                pullToRefresh.IsRefreshing = false;
                IsBusy = false;
            }

            // Reached only when a non-null profile was fetched.
            return true;
        }

        private async void Save_Clicked(object sender, EventArgs e)
        {
            try
            {
                IsBusy = true;

                Profile = await new ExpandService().SetProfile(_userProfile);
                OnPropertyChanged(nameof(Profile));
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Error", ex.Message, "Ok");
                Crashes.TrackError(ex, new Dictionary<string, string>() { { "Page", "ProfileView" }, { "Method", "Save_Clicked" } });
            }

            // Runs after success and after a caught failure alike.
            IsBusy = false;

        }
    }
}
