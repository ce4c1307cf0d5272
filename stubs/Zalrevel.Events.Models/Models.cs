// Stand-in for the maker's event models (not served by any registry): the event payloads, with
// only the members the library sets or reads.
using Zalrevel.Events.Models.Common;
using Zalrevel.Events.Models.Enums;

namespace Zalrevel.Events.Models
{
    public class ApplicationSessionStart
    {
        public Application Application { get; set; }
        public Device Device { get; set; }
        public SecuritySettings SecuritySettings { get; set; }
    }

    public class ApplicationSessionEnd
    {
        public AppEndCause AppEndCause { get; set; }
        public Context Context { get; set; }
    }

    public class UserInteraction
    {
        public string PageContext { get; set; }
        public string PageElementName { get; set; }
        public UserInteractionTransitionData TransitionData { get; set; }
    }

    public class GeneralLog
    {
        public GeneralLog(LogLevel logLevel, string message, ExceptionData exceptionData)
        {
            LogLevel = logLevel;
            Message = message;
            ExceptionData = exceptionData;
        }

        public LogLevel LogLevel { get; }
        public string Message { get; }
        public ExceptionData ExceptionData { get; }
    }

    public class ManikinConnected
    {
    }

    public class ManikinDisconnected
    {
        public bool? IsDisconnectedFromUser { get; set; }
    }

    public class TrainingSession
    {
    }

    public class TrainingSessionEnd
    {
        public CprScoringGuidelines CprScoringGuidelines { get; set; }
        public CprSettings CprSettings { get; set; }
        public CprScore CprScore { get; set; }
        public CprTrainingStatistics CprTrainingStatistics { get; set; }
    }

    public class ManikinLifetimeMetrics
    {
    }
}
