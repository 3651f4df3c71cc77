// Stand-in for the phone platform's start, modal navigation, page appearing and dialogs, with helpers that use the shown page as a person would.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Host
{
    public static class AppHost
    {
        public static readonly MainLoop Main = new MainLoop();
        public static readonly ConcurrentQueue<string> Alerts = new ConcurrentQueue<string>();
        public static readonly ConcurrentQueue<Exception> Errors = new ConcurrentQueue<Exception>();
        public static Action<string> Log = Console.WriteLine;
        static readonly ConditionalWeakTable<Page, object> Hooked = new ConditionalWeakTable<Page, object>();
        static List<Page> _shown = new List<Page>();
        static ModalNavigation _modals;
        static bool _initialized;

        public static Application App { get; private set; }

        public static string DataDir => Environment.GetEnvironmentVariable("ESSENTIALS_APPDATA_DIR") is string d && d.Length > 0
            ? d : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "Expand");

        public static void Report(Exception e)
        {
            Errors.Enqueue(e);
            Log("[error] " + e);
        }

        static void Init()
        {
            if (_initialized)
                return;
            _initialized = true;
            Device.PlatformServices = new PlatformServices();
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            var seen = new HashSet<string>();
            void Load(System.Reflection.Assembly a)
            {
                foreach (var name in a.GetReferencedAssemblies().Where(n => !n.Name.StartsWith("System") && seen.Add(n.Name)))
                {
                    try
                    {
                        Load(System.Reflection.Assembly.Load(name));
                    }
                    catch (IOException)
                    {
                    }
                }
            }
            Load(typeof(AppHost).Assembly);
            Load(typeof(Xamarin.Forms.Xaml.Extensions).Assembly);
            Registrar.RegisterAll(new Type[0]);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
            DependencyService.Register<Expand.Services.ICrossAutofillManager, Autofill>();
            MessagingCenter.Subscribe<Page, AlertArguments>(Main, Page.AlertSignalName,
                (p, a) =>
                {
                    Alerts.Enqueue(a.Title + ": " + a.Message);
                    Log($"[alert] {a.Title}: {a.Message}");
                    // Each alert is answered with true as soon as it is logged, so a two-button
                    // DisplayAlert resolves as if accept were tapped and nobody has to dismiss it;
                    // on the phone the task waits for the user's choice.
                    Main.Post(() => a.SetResult(true));
                });
        }

        public static Task<Application> Start(Func<Application> createApp) => Main.Invoke(() =>
        {
            Init();
            if (App != null)
                App.PropertyChanged -= OnAppChanged;
            App = null;
            Refresh();
            var app = createApp();
            app.NavigationProxy.Inner = _modals = new ModalNavigation();
            app.PropertyChanged += OnAppChanged;
            App = app;
            app.SendStart();
            Refresh();
            return app;
        });

        static void OnAppChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Application.MainPage) && sender == App)
                Main.Invoke(() => _modals.Change(_modals.Stack.Clear));
        }

        static List<Page> Chain()
        {
            var chain = new List<Page>();
            for (var page = App == null ? null : _modals.Stack.LastOrDefault() ?? App.MainPage; page != null;)
            {
                chain.Add(page);
                if (page is FlyoutPage f && f.Flyout != null)
                    chain.Add(f.Flyout);
                page = page is FlyoutPage flyout ? flyout.Detail : (page as IPageContainer<Page>)?.CurrentPage;
            }
            return chain;
        }

        internal static void Refresh()
        {
            if (!Main.IsCurrent)
            {
                Main.Post(Refresh);
                return;
            }
            var now = Chain();
            var gone = _shown.Where(p => !now.Contains(p)).Reverse().ToList();
            var leaf = _shown.LastOrDefault();
            _shown = now;
            foreach (var page in gone)
                page.SendDisappearing();
            foreach (var page in now)
            {
                if (_shown != now)
                    return;
                Hook(page);
                page.IsPlatformEnabled = true;
                page.SendAppearing();
                // The renderer draws a shown share card to a bitmap when the app asks.
                foreach (var card in Walk(page, page).OfType<Expand.ShareScoreView>())
                    card.OnDrawBitmap ??= (s, e) => Log("[draw] ShareScoreView");
            }
            if (now.LastOrDefault() is Page shown && shown != leaf)
                Log($"[page] {shown.GetType().Name} \"{shown.Title}\"");
        }

        static void Hook(Page page)
        {
            if (!Hooked.TryAdd(page, null))
                return;
            EventHandler<NavigationEventArgs> changed = (s, e) => Refresh();
            if (page is NavigationPage n)
            {
                n.Pushed += changed;
                n.Popped += changed;
                n.PoppedToRoot += changed;
            }
            else if (page is MultiPage<Page> m)
                m.CurrentPageChanged += (s, e) => Refresh();
            else if (page is FlyoutPage)
                page.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == nameof(FlyoutPage.Detail) || e.PropertyName == nameof(FlyoutPage.Flyout))
                        Refresh();
                };
        }

        public static Task Run(Action action) => Main.Invoke(() =>
        {
            action();
            return 0;
        });

        public static Task<T> Run<T>(Func<T> func) => Main.Invoke(func);
        public static Task Run(Func<Task> func) => Main.Invoke(func).Unwrap();
        public static Task<T> Run<T>(Func<Task<T>> func) => Main.Invoke(func).Unwrap();

        public static Page CurrentPage => Chain().LastOrDefault();

        public static IEnumerable<Element> Elements() => Chain().AsEnumerable().Reverse().SelectMany(p => Walk(p, p));

        static IEnumerable<Element> Walk(Element element, Page root)
        {
            if (element is Page && element != root || element is VisualElement v && !v.IsVisible)
                yield break;
            yield return element;
            var children = element.LogicalChildren.ToList();
            if (element is Page page && page.Parent is NavigationPage && NavigationPage.GetTitleView(page) is View title)
                children.Add(title);
            foreach (var e in children.SelectMany(c => Walk(c, root)))
                yield return e;
        }

        public static string TextOf(Element e) => e switch
        {
            Label l => l.Text ?? l.FormattedText?.ToString(),
            Button b => b.Text,
            InputView i => i.Text,
            _ => null,
        };

        public static string PlaceholderOf(Element e) => (e as Entry)?.Placeholder ?? (e as Editor)?.Placeholder;

        // What a list or carousel shows: for each item, the texts of its template's content bound to the item.
        public static IEnumerable<(object Item, List<string> Texts)> Items(Element e)
        {
            var (source, template) = e switch
            {
                ListView l => (l.ItemsSource, l.ItemTemplate),
                ItemsView v => (v.ItemsSource, v.ItemTemplate),
                _ => (null, null),
            };
            foreach (var item in source?.Cast<object>() ?? new object[0])
            {
                var content = (template is DataTemplateSelector selector ? selector.SelectTemplate(item, e) : template)?.CreateContent();
                if (content is BindableObject bindable)
                    bindable.BindingContext = item;
                var texts = content switch
                {
                    TextCell cell => new[] { cell.Text, cell.Detail },
                    ViewCell cell => Walk(cell.View, null).OfType<Label>().Select(TextOf),
                    View view => Walk(view, null).OfType<Label>().Select(TextOf),
                    _ => new[] { item?.ToString() },
                };
                yield return (item, texts.Where(t => !string.IsNullOrWhiteSpace(t)).ToList());
            }
        }

        static bool Same(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);

        public static List<Element> Find(string key) => Elements()
            .Where(e => Same(TextOf(e), key) || Same(PlaceholderOf(e), key) || Same(e.AutomationId, key) || Same(e.StyleId, key)).ToList();

        public static View Tappable(Element e)
        {
            for (; e != null && !(e is Page); e = e.Parent)
                if (e is Button || e is ImageButton || e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                    return (View)e;
            return null;
        }

        public static Task Type(string key, string text) => Run(() =>
        {
            var input = Find(key).OfType<InputView>().FirstOrDefault() ?? throw Missing("entry", key);
            input.Text = text;
        });

        public static Task Tap(string key) => Run(() =>
        {
            var view = Find(key).Select(Tappable).FirstOrDefault(v => v != null);
            if (view != null && !view.IsEnabled)
                Log($"[tap] '{key}' is disabled");
            else if (view is Button b)
            {
                b.SendClicked();
                foreach (var tap in b.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                    tap.SendTapped(b);
            }
            else if (view is ImageButton ib)
                ib.SendClicked();
            else if (view != null)
                foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                    tap.SendTapped(view);
            else if (!Select(key))
                throw Missing("button, tap or item", key);
        });

        static bool Select(string key)
        {
            foreach (var e in Elements())
            {
                if (e is ListView list && Items(list).FirstOrDefault(i => i.Texts.Any(t => Same(t, key))).Item is object item)
                    list.SelectedItem = item;
                else if (e is Picker picker && picker.Items.FirstOrDefault(i => Same(i, key)) is string choice)
                    picker.SelectedIndex = picker.Items.IndexOf(choice);
                else
                    continue;
                return true;
            }
            return false;
        }

        // The pull gesture on the shown pull-to-refresh, and the phone bringing the app back.
        public static Task Pull() => Run(() => (Elements().OfType<Syncfusion.SfPullToRefresh.XForms.SfPullToRefresh>().FirstOrDefault()
            ?? throw new InvalidOperationException($"nothing to pull on {CurrentPage?.GetType().Name}")).Pull());
        public static Task Resume() => Run(() => App.SendResume());

        public static Task<bool> Back() => Run(() => Chain().FirstOrDefault()?.SendBackButtonPressed() == true);

        static Exception Missing(string what, string key) => new InvalidOperationException($"no {what} '{key}' on {CurrentPage?.GetType().Name}");

        public static async Task WaitUntil(Func<bool> condition, int timeoutMs = 15000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (!await Run(condition))
            {
                if (DateTime.UtcNow > end)
                    throw new TimeoutException($"condition not met in {timeoutMs} ms on {await Run(() => CurrentPage?.GetType().Name)}");
                await Task.Delay(50);
            }
        }

        public static Task WaitForAlert(string text, int timeoutMs = 15000) => WaitUntil(() => Alerts.Any(a => a.Contains(text)), timeoutMs);
    }

    class ModalNavigation : INavigation
    {
        public readonly List<Page> Stack = new List<Page>();
        public IReadOnlyList<Page> ModalStack => Stack;
        public IReadOnlyList<Page> NavigationStack => new Page[0];
        public Task PushModalAsync(Page page) => PushModalAsync(page, true);
        /// <summary>
        /// The modal stack changes at once and animated is ignored, so no transition runs before
        /// the appearing events.
        /// </summary>
        public Task PushModalAsync(Page page, bool animated) => AppHost.Main.Invoke(() => Change(() => Stack.Add(page)));
        public Task<Page> PopModalAsync() => PopModalAsync(true);
        public Task<Page> PopModalAsync(bool animated) => AppHost.Main.Invoke(() => Change(() => Stack.RemoveAt(Stack.Count - 1)));

        public Page Change(Action change)
        {
            var top = Stack.LastOrDefault();
            change();
            AppHost.Refresh();
            return top;
        }

        static Exception NoStack => new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
        public void InsertPageBefore(Page page, Page before) => throw NoStack;
        public void RemovePage(Page page) => throw NoStack;
        public Task<Page> PopAsync() => Task.FromException<Page>(NoStack);
        public Task<Page> PopAsync(bool animated) => Task.FromException<Page>(NoStack);
        public Task PopToRootAsync() => Task.FromException(NoStack);
        public Task PopToRootAsync(bool animated) => Task.FromException(NoStack);
        public Task PushAsync(Page page) => Task.FromException(NoStack);
        public Task PushAsync(Page page, bool animated) => Task.FromException(NoStack);
    }
}
