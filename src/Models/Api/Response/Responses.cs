/*
 * Response shapes that ExpandService deserializes with Json.NET: the next event with its
 * registration and start times, home headers, the results leaderboard with the player's own row
 * and airtime outcome, and notifications.
 */
using System;
using System.Collections.Generic;

namespace Expand.Models.Api.Response
{
    public class NextEvent
    {
        public string id { get; set; }
        public DateTime RegisterTime { get; set; }
        public DateTime StartTime { get; set; }
        /// <summary>
        /// Copied into Settings.CurrentEventAdDuration when the player registers for the event.
        /// </summary>
        public int AdDuration { get; set; }
    }

    public class HeaderItem
    {
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public string Image { get; set; }
    }

    public class ScoreItem
    {
        public int Position { get; set; }
        public string Name { get; set; }
        public TimeSpan Duration { get; set; }
        public decimal RandValue { get; set; }
    }

    public class AirtimeResult
    {
        public bool Hooray { get; set; }
    }

    public class ResultsResponse
    {
        public List<ScoreItem> Scores { get; set; }
        /// <summary>
        /// Null when the reply has no row for the player; the results page's header then shrinks to
        /// zero.
        /// </summary>
        public ScoreItem You { get; set; }
        public AirtimeResult Airtime { get; set; }
    }

    public class NotificationItem
    {
        public string Title { get; set; }
        public string Message { get; set; }
    }
}
