/*
 * Supplies the About screen's data: a fixed list of three player testimonials made in the
 * constructor, and a command that opens a tapped link in the phone's browser. The command hands
 * its string parameter to OpenUrl, which turns any failure into an alert for the user and an error
 * report to App Center Crashes rather than letting it escape the tap.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Expand.ViewModels
{
    public class RichAboutViewModel
    {
        public RichAboutViewModel()
        {
            // A plain List raises no change events, so items added after a view binds to it will
            // not show.
            Testimonials = new List<TestimonialItem>
            {
                new TestimonialItem
                {
                    Name = "Thandi M",
                    Title = "Player since the first event",
                    Rating = 5,
                    Testimonial = "I spotted the brand in two seconds and the airtime was on my phone before the results page closed.",
                    CompanyLogo = "https://cdn.example/v3.0/testimonial_logo_1.png"
                },
                new TestimonialItem
                {
                    Name = "Pieter V",
                    Title = "Weekly player",
                    Rating = 4,
                    Testimonial = "The clips are short and fun, and the live results keep the whole family watching.",
                    CompanyLogo = "https://cdn.example/v3.0/testimonial_logo_2.png"
                },
                new TestimonialItem
                {
                    Name = "Lerato K",
                    Title = "Top 5 finisher",
                    Rating = 4.5,
                    Testimonial = "Fast fingers win: I finished third and the prize came straight through.",
                    CompanyLogo = "https://cdn.example/v3.0/testimonial_logo_3.png"
                }
            };
            TapCommand = new Command<string>(async url => await OpenUrl(url));
        }

        public List<TestimonialItem> Testimonials { get; }

        public ICommand TapCommand { get; }

        // A bad or empty URL shows an error rather than crashing the tap.
        private static async Task OpenUrl(string url)
        {
            try
            {
                // SystemPreferred asks Xamarin.Essentials for the platform's in-app browser view
                // where one exists.
                await Browser.OpenAsync(new Uri(url), BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception ex)
            {
                // The alert is awaited first, so the error is tracked only after the user
                // dismisses it.
                await Application.Current.MainPage.DisplayAlert("Error", "Error opening the link in your browser.", "Ok");
                Crashes.TrackError(ex, new Dictionary<string, string>
                    {
                        { "Page", "RichAboutPage" },
                        { "Method", "OpenUrl" }
                    });
            }
        }
    }

    public class TestimonialItem
    {
        public string Name { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// A double, so half ratings such as 4.5 fit.
        /// </summary>
        public double Rating { get; set; }
        public string Testimonial { get; set; }
        public string CompanyLogo { get; set; }
    }
}
