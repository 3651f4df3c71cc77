/*
 * Bindable state for the game, ad and question screens; their settable properties raise
 * PropertyChanged through SetProperty so the views update. QuestionViewModel alone loads data
 * itself, reading the question text and its options from Settings when it is constructed.
 */
using System;
using System.Collections.Generic;
using Expand.Helpers;
using Expand.ViewModels.Api;
using LibVLCSharp.Shared;
using Newtonsoft.Json;

namespace Expand.ViewModels
{
    public class GameViewModel : ObservableObject
    {
        DateTime _eventDate;
        TimeSpan _remainingTime;
        bool _isBusy;
        MediaPlayer _mediaPlayer;

        public DateTime EventDate { get => _eventDate; set => SetProperty(ref _eventDate, value); }
        public TimeSpan RemainingTime { get => _remainingTime; set => SetProperty(ref _remainingTime, value); }
        public bool IsBusy { get => _isBusy; set => SetProperty(ref _isBusy, value); }
        /// <summary>
        /// The LibVLCSharp player the view binds to; assigning a different instance raises
        /// PropertyChanged, and assigning the same one does not.
        /// </summary>
        public MediaPlayer MediaPlayer { get => _mediaPlayer; set => SetProperty(ref _mediaPlayer, value); }
    }

    public class AdViewModel : ObservableObject
    {
        double _progress;
        TimeSpan _remainingTime;
        MediaPlayer _mediaPlayer;

        public double Progress { get => _progress; set => SetProperty(ref _progress, value); }
        public TimeSpan RemainingTime { get => _remainingTime; set => SetProperty(ref _remainingTime, value); }
        public MediaPlayer MediaPlayer { get => _mediaPlayer; set => SetProperty(ref _mediaPlayer, value); }
    }

    public class QuestionViewModel : ObservableObject
    {
        DateTime _eventDate;
        TimeSpan _remainingTime;
        bool _isBusy;
        MultipleChoice _selectedOption;

        // The start message of the event stored the question and its options as JSON text.
        public string Question { get; } = Settings.Question;
        /// <summary>
        /// Both values are read once at construction, so later changes in Settings need a new
        /// instance. A missing key reads as "" from Settings, which Json.NET turns into null, so
        /// the options fall back to an empty list.
        /// </summary>
        public List<MultipleChoice> Questions { get; } = JsonConvert.DeserializeObject<List<MultipleChoice>>(Settings.QuestionsConfig ?? "") ?? new List<MultipleChoice>();

        public MultipleChoice SelectedOption { get => _selectedOption; set => SetProperty(ref _selectedOption, value); }
        public DateTime EventDate { get => _eventDate; set => SetProperty(ref _eventDate, value); }
        public TimeSpan RemainingTime { get => _remainingTime; set => SetProperty(ref _remainingTime, value); }
        public bool IsBusy { get => _isBusy; set => SetProperty(ref _isBusy, value); }
    }
}
