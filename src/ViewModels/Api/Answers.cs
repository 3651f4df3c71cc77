/*
 * Request bodies for ExpandService.SaveAnswer and SaveAdAnswer, identical in shape, plus the
 * multiple-choice option that QuestionViewModel reads from the stored question config.
 */
using System;

namespace Expand.ViewModels.Api
{
    public class AnswerGame
    {
        public string Answer { get; set; }
        public int AnswerDuration { get; set; }
        public Guid EventId { get; set; }
        public Guid UserId { get; set; }
    }

    public class AnswerAd
    {
        public string Answer { get; set; }
        public int AnswerDuration { get; set; }
        public Guid EventId { get; set; }
        public Guid UserId { get; set; }
    }

    public class MultipleChoice
    {
        public string Value { get; set; }
        public string Description { get; set; }
    }
}
