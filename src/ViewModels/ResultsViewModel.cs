/*
 * Loads the results on each LoadData call and splits them for the page: the first three scores
 * fill the podium slots, the full list and the player's own row are kept, and HasResults decides
 * whether the round is shown.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Expand.Models.Api.Response;
using Expand.Services;

namespace Expand.ViewModels
{
    public class ResultsViewModel : ObservableObject
    {
        ScoreItem _score1, _score2, _score3, _you;
        /// <summary>
        /// Starts empty so bindings see a list before the first load.
        /// </summary>
        List<ScoreItem> _scores = new List<ScoreItem>();
        bool _hasResults, _isBusy;
        AirtimeResult _airtime;

        public ScoreItem Score1 { get => _score1; set => SetProperty(ref _score1, value); }
        public ScoreItem Score2 { get => _score2; set => SetProperty(ref _score2, value); }
        public ScoreItem Score3 { get => _score3; set => SetProperty(ref _score3, value); }
        public List<ScoreItem> Scores { get => _scores; set => SetProperty(ref _scores, value); }
        public ScoreItem You { get => _you; set => SetProperty(ref _you, value); }
        public bool HasResults { get => _hasResults; set => SetProperty(ref _hasResults, value); }
        public AirtimeResult Airtime { get => _airtime; set => SetProperty(ref _airtime, value); }
        public bool IsBusy { get => _isBusy; set => SetProperty(ref _isBusy, value); }

        public async Task LoadData()
        {
            // A failing request throws out of LoadData and leaves the previous values in place.
            var results = await new ExpandService().GetResults();
            // A null reply or a missing score list becomes an empty list. ElementAtOrDefault then
            // gives null for any slot past the end: with two scores, Score3 is null.
            var scores = results?.Scores ?? new List<ScoreItem>();

            // The podium shows the three fastest right answers.
            Score1 = scores.ElementAtOrDefault(0);
            Score2 = scores.ElementAtOrDefault(1);
            Score3 = scores.ElementAtOrDefault(2);
            Scores = scores;
            You = results?.You;
            // No ad answer wins no airtime.
            Airtime = results?.Airtime ?? new AirtimeResult();
            // The player's round shows when anyone scored or the player answered the ad.
            HasResults = scores.Count > 0 || results?.Airtime != null;
        }
    }
}
