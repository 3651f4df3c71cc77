/*
 * Shows and edits the current user's profile on a page that binds to itself. Lookup lists come
 * from Settings.Config when the page is built, and each appearance or pull-to-refresh runs
 * GetProfile. GetProfile fetches the profile, replaces Profile, then finds the lookup entry for
 * each stored code. Each Selected* setter writes its entry's Key back into Profile, so picker
 * changes edit the profile in place. The save button sends that same object to the service and
 * shows the reply.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Expand.ViewModels.Api;
using Expand.Services;
using Xamarin.Forms;
using Expand.ViewModels;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using Expand.Util;
using System.Net.Http;
using Expand.Helpers;
using System.Runtime.CompilerServices;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace Expand.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePage : ContentPage
    {

        #region Picker Properties
        Lookup _SelectedAge;
        Lookup _SelectedCache;
        Lookup _SelectedGender;
        Lookup _SelectedProvince;
        Lookup _SelectedMobile;
        Lookup _SelectedLanguage;
        Lookup _SelectedIncome;
        Lookups _Lookups;



        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

        }

        /// <summary>
        /// Starts non-null so a Selected* setter called before the first load has an object to
        /// write into.
        /// </summary>
        UserProfile _userProfile = new UserProfile();

        public ProfilePage()
        {
            InitializeComponent();
            // Lets the XAML bindings reach Profile, Lookups, the Selected* properties and IsBusy
            // on this page.
            BindingContext = this;
            // If Config is null, Lookups stays null and the lookup matching in GetProfile throws;
            // its catch then shows the error alert.
            if(Settings.Config != null)
			{
                Lookups = Settings.Config.Lookups;
            }
                
            Analytics.TrackEvent("Profile");
        }

        /// <summary>
        /// Runs GetProfile on every appearance, so the profile is reloaded whenever the user
        /// returns to this page.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();

            await GetProfile();
        }

		#endregion

        public Lookup SelectedAge
        {
            get { return _SelectedAge; }
            set
            {
                _SelectedAge = value;
                // A null Lookup stores 0, and an entry with Key 3 stores 3; this line throws if
                // Profile has become null after a failed load.
                Profile.Age = value == null ? 0 : value.Key;
                OnPropertyChanged("SelectedAge");
            }
        }

        public Lookup SelectedCache
        {
            get { return _SelectedCache; }
            set
            {
                _SelectedCache = value;
                Profile.EventCacheDays = value == null ? 0 : value.Key;
                OnPropertyChanged("SelectedCache");
            }
        }

        public Lookup SelectedGender
        {
            get { return _SelectedGender; }
            set
            {
                _SelectedGender = value;
                Profile.Gender = value == null ? 0 : value.Key;
                OnPropertyChanged("SelectedGender");
            }
        }

        public Lookup SelectedProvince
        {
            get { return _SelectedProvince; }
            set
            {
                _SelectedProvince = value;
                Profile.Province = value == null ? 0 : value.Key;
                OnPropertyChanged("SelectedProvince");
            }
        }

        public Lookup SelectedMobile
        {
            get { return _SelectedMobile; }
            set
            {
                _SelectedMobile = value;
                Profile.MobileNetwork = value == null ? 0 : value.Key;
                OnPropertyChanged("SelectedMobile");
            }
        }

        public Lookup SelectedLanguage
        {
            get { return _SelectedLanguage; }
            set
            {
                _SelectedLanguage = value;
                Profile.Language = value == null ? 0 : value.Key;
                OnPropertyChanged("SelectedLanguage");
            }
        }

        public Lookup SelectedIncome
        {
            get { return _SelectedIncome; }
            set
            {
                _SelectedIncome = value;
                Profile.Income = value == null ? 0 : value.Key;
                OnPropertyChanged("SelectedIncome");
            }
        }

        public Lookups Lookups
        {
            get { return _Lookups; }
            set
            {
                _Lookups = value;
                OnPropertyChanged("Lookups");
            }
        }

        public UserProfile Profile
        {
            get { return _userProfile; }
            set
            {
                _userProfile = value;
                OnPropertyChanged("Profile");
            }
        }

        bool isBusy = false;
        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }



        async void pullToRefresh_Refreshing(System.Object sender, System.EventArgs args)
        {
            // Clears the stored Settings.Profile string before the fresh fetch.
            Settings.Profile = String.Empty;
            await GetProfile();
        }

        /// <summary>
        /// Returns true only when a profile was fetched and matched to lookups. It returns false
        /// when there is no user id, when the reply is null, or when an exception is thrown, and
        /// the finally block still resets the refresh state.
        /// </summary>
        async Task<bool> GetProfile()
        {
            IsBusy = true;

            // Start pull refresh
            pullToRefresh.IsRefreshing = true;
            try
            {
                if (String.IsNullOrEmpty(Settings.UserId))
                    return false;

                var service = new ExpandService();

                var save = await service.GetProfile(Settings.UserId);

                // Assigned before the null check, so a null reply leaves Profile null.
                Profile = save;

                if (save == null)
                {
                    // Stops the spinner before the alert is awaited, so it does not keep spinning
                    // while the alert is open.
                    pullToRefresh.IsRefreshing = false;
                    IsBusy = false;
                    await Application.Current.MainPage.DisplayAlert("Error", "Technical error fetching profile data", "Ok");

                    return false;
                }

                // FirstOrDefault gives null when no entry matches, and the setter then stores 0.
                // For example, a saved Age of 99 missing from Lookups.Age becomes 0 in Profile.
                SelectedAge = Lookups.Age.FirstOrDefault(x => x.Key == Profile.Age);
                SelectedCache = Lookups.Cache.FirstOrDefault(x => x.Key == Profile.EventCacheDays);
                SelectedGender = Lookups.Gender.FirstOrDefault(x => x.Key == Profile.Gender);
                SelectedIncome = Lookups.Income.FirstOrDefault(x => x.Key == Profile.Income);
                SelectedLanguage = Lookups.Language.FirstOrDefault(x => x.Key == Profile.Language);
                SelectedProvince = Lookups.Province.FirstOrDefault(x => x.Key == Profile.Province);
                SelectedMobile = Lookups.Mobile.FirstOrDefault(x => x.Key == Profile.MobileNetwork);

            }
            catch (Exception ex)
            {
                pullToRefresh.IsRefreshing = false;
                IsBusy = false;

                // Clears the shown profile so no partly loaded data stays on screen after a
                // failure.
                Profile = null;

                await Application.Current.MainPage.DisplayAlert("Error", ex.Message, "Ok");

                // Tags the report with page and method names so errors can be grouped.
                Crashes.TrackError(ex, new Dictionary<string, string>() {
                    { "Page", "ProfileView" },
                    { "Method", "pullToRefresh_Refreshing" },
                });

                return false;
            }
            finally
            {
                // Runs on every exit path, so the bindings re-read Profile even after an early
                // return.
                OnPropertyChanged("Profile");

                pullToRefresh.IsRefreshing = false;
                IsBusy = false;

            }

            return true;
        }


        /// <summary>
        /// Sends the profile being edited and shows the service's reply in its place. The Selected*
        /// pickers keep their current entries and are not matched again against the reply.
        /// </summary>
        async void Button_Clicked(System.Object sender, System.EventArgs e)
        {
            IsBusy = true;

            try
            {                
                var service = new ExpandService();

                var save = await service.SetProfile(_userProfile);

                // A null reply sets Profile to null.
                Profile = save;

                OnPropertyChanged("Profile");
            }
            catch (Exception ex)
            {                
                await Application.Current.MainPage.DisplayAlert("Error", ex.Message, "Ok");

                Crashes.TrackError(ex, new Dictionary<string, string>() {
                    { "Page", "ProfileView" },
                    { "Method", "Save_Clicked" },
                });                
            }

            // Reached after both success and a handled error, so the busy state always ends.
            IsBusy = false;
        }
    }
}
