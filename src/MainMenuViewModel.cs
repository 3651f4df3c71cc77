/*
 * Builds the app's side menu as a fixed list of entries and navigates when one is selected.
 * Setting MainMenuSelectedItem creates the entry's page, wraps it in a NavigationPage, and either
 * pushes it modally or passes it to the openPageAsRoot callback, then clears the selection. The
 * log-out command clears stored credentials and replaces the application's main page with the
 * login page. A culture change rebuilds the entry list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Expand.Helpers;
using Xamarin.Forms;

namespace Expand
{
	public class MainMenuViewModel : ObservableObject
	{
		#region Fields

		INavigation _navigation;
		Action<Page> _openPageAsRoot;
		List<MenuEntry> _mainMenuEntries;
		MenuEntry _selectedMainMenuEntry;

		XamAuth.Services.OidcIdentityService _oidcIdentityService;

		private bool _isBusy;
		#endregion

		#region Constructors

		/// <summary>
		/// A non-null page argument only switches the preselected entry from index 0 to index 1.
		/// Both of those entries are non-modal, so the else branch runs and navigation happens
		/// during construction.
		/// </summary>
		public MainMenuViewModel(INavigation navigation, Action<Page> openPageAsRoot, Page page = null) : base(true)
		{
			_navigation = navigation;
			_openPageAsRoot = openPageAsRoot;
			   
			// The command must exist before IsBusy is ever set, because the IsBusy setter calls
			// ChangeCanExecute on it.
			LogOutCommand = new Command(async () => await ExecuteLogOutCommand(), () => !IsBusy);

			// This must run before the indexing below, because _mainMenuEntries stays null until
			// LoadData assigns it.
			LoadData();

			_oidcIdentityService = new XamAuth.Services.OidcIdentityService();

			var selected = _mainMenuEntries[0];

			if (page != null)
				selected = _mainMenuEntries[1];

			if (selected.IsModal)
			{
				openPageAsRoot.Invoke(new NavigationPage(CreateDetailDefaultBackgroundPage()));
			}
			else
			{
				MainMenuSelectedItem = selected;
			}
		}

		#endregion

		#region Properties
		public Command LogOutCommand { get; }

		public bool IsBusy
		{
			get { return _isBusy; }
			set
			{
				// Command availability is refreshed only on an actual change, so repeated writes
				// of the same value do nothing.
				if (_isBusy != value)
				{
					_isBusy = value;
					LogOutCommand.ChangeCanExecute();
				}
			}
		}

		/// <summary>
		/// Credentials are cleared only when a user id is stored, but the login page is shown
		/// either way. Exceptions are caught and not rethrown, so a failure leaves the current page
		/// in place.
		/// </summary>
		async Task ExecuteLogOutCommand()
        {
			try
			{
				if (!string.IsNullOrEmpty(Settings.UserId))
				{
					await Settings.AccessTokenSet(String.Empty);
					Settings.AccessTokenExpiration = DateTime.MinValue;
					Settings.RefreshToken = String.Empty;
					Settings.UserId = String.Empty;
				}

				Application.Current.MainPage = new FullBackgroundLoginPage();
			}
			catch (Exception ex)
            {
				string m = ex.Message;
            }
		}

		public List<MenuEntry> MainMenuEntries
		{
			get { return _mainMenuEntries; }
			set { SetProperty(ref _mainMenuEntries, value); }
		}

		public MenuEntry MainMenuSelectedItem
		{
			get { return _selectedMainMenuEntry; }
			set
			{
				// SetProperty returns true only when the value differs. The selection is reset to
				// null after each navigation, so picking the same entry again still counts as a
				// change.
				if (SetProperty(ref _selectedMainMenuEntry, value))
				{
					if (value != null)
					{
						Page page;
						// PageType takes precedence over the CreatePage factory. Every entry built
						// in LoadData sets only CreatePage.
						if (value.PageType != null)
						{
							page = CreatePage(value.PageType);
						}
						else
						{
							page = value.CreatePage();
						}

						NavigationPage navigationPage;
						if (value.NavigationPageType == null)
						{
							navigationPage = new NavigationPage(page);
						}
						else
						{
							// NavigationPageType needs a constructor that takes a Page and must
							// derive from NavigationPage, or this creation or the cast throws.
							navigationPage = (NavigationPage)Activator.CreateInstance(value.NavigationPageType, page);
						}

						if (value.UseTransparentNavBar)
						{
							UXDivers.Grial.GrialNavigationPage.SetIsBarTransparent(navigationPage, true);
						}

						if (_selectedMainMenuEntry.IsModal)
						{
							// The push is not awaited, so the selection is cleared before the
							// modal page appears.
							_navigation.PushModalAsync(navigationPage);
						}
						else
						{
							_openPageAsRoot(navigationPage);
						}

						// The backing field is written directly, which avoids re-entering this
						// setter, and then change notification is raised by hand.
						_selectedMainMenuEntry = null;
						NotifyPropertyChanged();
					}
				}
			}
		}

		#endregion

		protected override void OnCultureChanged(System.Globalization.CultureInfo culture)
		{
			LoadData();
		}

		/// <summary>
		/// Builds the placeholder shown when the preselected entry is modal. It depends on a
		/// "FontIcon" style in the application resources.
		/// </summary>
		static ContentPage CreateDetailDefaultBackgroundPage()
		{
			var grid = new Grid();

			var label11 = new Label
			{
				Text = "\uE99A",
				FontSize = 100,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center
			};
			label11.Style = (Style)Application.Current.Resources["FontIcon"];
			label11.SetDynamicResource(Label.TextColorProperty, "ComplementColor");
			grid.Children.Add(label11);

			return new ContentPage
			{
				Content = grid
			};
		}

		/// <summary>
		/// Entry order matters because the constructor selects entries by index 0 and 1.
		/// </summary>
		void LoadData()
		{
			var mainMenuEntries = new List<MenuEntry>();

			mainMenuEntries.Add(new MenuEntry
			{
				Name = "Home",
				Icon = "\uE97F",
				CreatePage = () => new Expand.Views.HomePage()
			});

			mainMenuEntries.Add(new MenuEntry
			{
				Name = "Results",
				Icon = "\uE978",
				CreatePage = () => new Expand.Views.ResultsPage()
			});

			mainMenuEntries.Add(new MenuEntry
			{
				Name = "Profile",
				Icon = "\uE900",
				CreatePage = () => new Expand.Views.ProfilePage()
			});

			mainMenuEntries.Add(new MenuEntry
			{
				Name = "How to play",
				Icon = "\uE97E",
				CreatePage = () => new Expand.Views.HowToPage(),
				IsModal = true
			});

			mainMenuEntries.Add(new MenuEntry
			{
				Name = "FAQ",
				Icon = "\uE97E",
				CreatePage = () => new Expand.Views.FaqPage(),
				IsModal = true
			});

			mainMenuEntries.Add(new MenuEntry
			{
				Name = "Privacy Policy",
				Icon = "\uE969",
				CreatePage = () => new Expand.Views.PrivacyPage(),
				IsModal = true
			});

			mainMenuEntries.Add(new MenuEntry
			{
				Name = "Terms and Conditions",
				Icon = "\uE969",
				CreatePage = () => new Expand.Views.TermsPage(),
				IsModal = true
			});

			MainMenuEntries = mainMenuEntries;
		}

		Page CreatePage(Type pageType)
		{
			// Returns null when pageType does not derive from Page.
			return Activator.CreateInstance(pageType) as Page;
		}

		/// <summary>
		/// Menu entry
		/// </summary>
		public class MenuEntry
		{
			#region Properties

			/// <summary>
			/// Name
			/// </summary>
			public String Name { get; set; }

			/// <summary>
			/// Icon
			/// </summary>
			public String Icon { get; set; }

			/// <summary>
			/// True to use transparent navigation bar
			/// </summary>
			public bool UseTransparentNavBar { get; set; }

			/// <summary>
			/// Page type
			/// </summary>
			public Type PageType { get; set; }

			/// <summary>
			/// Create page function
			/// </summary>
			public Func<Page> CreatePage { get; set; }

			/// <summary>
			/// Navigation page type
			/// </summary>
			public Type NavigationPageType { get; set; }

			/// <summary>
			/// True if is in a modal page
			/// </summary>
			public bool IsModal { get; set; }
			#endregion
		}
	}
}
