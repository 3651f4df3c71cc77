/*
 * Drives the home page: LoadData fetches notices, headers and the next event, and when an event
 * exists binds the page's button to a countdown. RegisterTick refreshes that countdown once a
 * second until registration opens, then shows REGISTER and sets TimerButtonIsEnabled. Register
 * then downloads the event's clip and ad into the app data folder. The page must set Button before
 * LoadData, and Dispose stops the timer at its next tick.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Expand.Helpers;
using Expand.Models.Api.Response;
using Expand.Services;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Expand
{
    public class NavigationItemDataWithCommand
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Image { get; set; }
        public string Link { get; set; }
        public string Kind { get; set; }

        // Home's Square_Tapped switches on this.
        public override string ToString() => Kind;
    }

    public class DashboardCarouselViewModel : ObservableObject
    {
        List<NavigationItemDataWithCommand> _notices;
        List<HeaderItem> _headers;
        bool _isVisible, _isBusy, _timerButtonIsEnabled, _hackRegIsEnabled = true, _hackStartIsEnabled, _disposed;
        TimeSpan _remainingTimeRegister;

        /// <summary>
        /// Set by the page; LoadData and RegisterTick write to it directly, so it must not be null
        /// once an event loads.
        /// </summary>
        public Button Button;
        /// <summary>
        /// Internal so other code in the app, such as the page's REG handler, can read and move
        /// these values.
        /// </summary>
        internal NextEvent _nextEvent;
        internal DateTime _dtRegister;
        internal DateTime _dtStart;
        internal int remainingRegisterSeconds;
        internal int remainingGameSeconds;
        internal Stopwatch counter;
        internal bool timerRunning;
        internal bool _registerEnabled;

        public List<NavigationItemDataWithCommand> Notices { get => _notices; set => SetProperty(ref _notices, value); }
        public List<HeaderItem> Headers { get => _headers; set => SetProperty(ref _headers, value); }
        public bool IsVisible { get => _isVisible; set => SetProperty(ref _isVisible, value); }
        public bool IsBusy { get => _isBusy; set => SetProperty(ref _isBusy, value); }
        public bool TimerButtonIsEnabled { get => _timerButtonIsEnabled; set => SetProperty(ref _timerButtonIsEnabled, value); }
        public bool HackIsVisible { get; set; } = true;
        public bool HackRegIsEnabled { get => _hackRegIsEnabled; set => SetProperty(ref _hackRegIsEnabled, value); }
        public bool HackStartIsEnabled { get => _hackStartIsEnabled; set => SetProperty(ref _hackStartIsEnabled, value); }
        public TimeSpan RemainingTimeRegister { get => _remainingTimeRegister; set => SetProperty(ref _remainingTimeRegister, value); }

        public async Task LoadData()
        {
            IsBusy = true;
            try
            {
                var service = new ExpandService();
                // Awaited one after another, so a failing call skips the rest and throws to the
                // caller, while finally still clears IsBusy.
                Notices = await service.GetNotices();
                Headers = await service.GetHeaders();
                _nextEvent = await service.GetNextEvent();
                // With no event the event area is hidden and no countdown starts.
                IsVisible = _nextEvent != null;
                if (_nextEvent == null)
                    return;

                _dtRegister = _nextEvent.RegisterTime;
                _dtStart = _nextEvent.StartTime;
                // The path resolves against the button's binding context, which must be this view
                // model. One day, 2 hours, 3 minutes and 4 seconds shows as "01:02:03:04".
                Button.SetBinding(Button.TextProperty, new Binding(nameof(RemainingTimeRegister), stringFormat: "{0:dd}:{0:hh}:{0:mm}:{0:ss}"));
                // One tick runs at once so the text is filled before the first second passes, and
                // the timer starts only while registration is still ahead. Device.StartTimer
                // repeats for as long as the callback returns true.
                if (RegisterTick())
                    Device.StartTimer(TimeSpan.FromSeconds(1), RegisterTick);
            }
            finally
            {
                IsBusy = false;
            }
        }

        // Counts down to the registration time; REG on the page moves _dtRegister ahead.
        bool RegisterTick()
        {
            if (_disposed)
                return false;

            // Compares against UtcNow, so RegisterTime is taken as UTC. Ceiling rounds up: 2.3
            // seconds left shows 3, and 0.4 seconds still shows 1, so the switch comes only at 0
            // or below.
            remainingRegisterSeconds = (int)Math.Ceiling(_dtRegister.Subtract(DateTime.UtcNow).TotalSeconds);
            if (remainingRegisterSeconds > 0)
            {
                RemainingTimeRegister = TimeSpan.FromSeconds(remainingRegisterSeconds);
                return true;
            }

            _registerEnabled = true;
            // The binding is removed so the countdown cannot replace the fixed text.
            Button.RemoveBinding(Button.TextProperty);
            Button.Text = "REGISTER";
            TimerButtonIsEnabled = true;
            // Returning false stops Device.StartTimer from calling again.
            return false;
        }

        // The step after a successful registration: the event's encrypted clip and ad are kept for
        // GamePage and AdPage, which decrypt them with the hash of the start message.
        public async Task Register()
        {
            try
            {
                // Stored before the downloads, so it is kept even if one of them fails.
                Settings.CurrentEventAdDuration = _nextEvent.AdDuration;
                var service = new ExpandService();
                // Fixed file names make each registration overwrite the files of the previous
                // event.
                File.WriteAllBytes(Path.Combine(FileSystem.AppDataDirectory, "expand.mp4"), await service.GetEventFile(_nextEvent.id, "clip"));
                File.WriteAllBytes(Path.Combine(FileSystem.AppDataDirectory, "expandad.mp4"), await service.GetEventFile(_nextEvent.id, "ad"));
            }
            catch (Exception ex)
            {
                // The error is sent to App Center and swallowed, so the caller sees Register
                // complete normally.
                Crashes.TrackError(ex, new Dictionary<string, string> { { "Page", "HomePage" }, { "Method", "Register" } });
            }
        }

        public void Dispose()
        {
            // Only raises a flag; the running timer reads it and stops at its next tick.
            _disposed = true;
        }
    }
}
