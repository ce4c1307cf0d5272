/*
 * Declares the service that builds and sends events to the event hub: generic event creation and
 * batch sending, session start and end, user interactions, click tracking, log entries and module
 * lifetime events. Each send method returns a Task for the caller to await.
 */
using System;
using System.Threading.Tasks;

using Zalrevel.Events.Models.Base;
using Zalrevel.Events.Models.Common;
using Zalrevel.Events.Models.Enums;

namespace Lleap.EventHub.Handler.Services.LleapEventHubHandler
{
    public interface ILleapEventHubHandlerService
    {
        /// <summary>
        /// A required first event plus a params array means at least one event is always passed.
        /// </summary>
        Task SendEventAsync<T>(Event<T> first, params Event<T>[] events) where T : class;

        Event<T> GenerateNewEvent<T>(string appName, string appVersion, T data) where T : class;

        Task SendApplicationSessionStartEventAsync();

        Task SendApplicationSessionEndEventAsync(AppEndCause appEndCause, Context context = null);

        Task SendUserInteractionEventAsync(Zalrevel.Events.Models.UserInteraction userInteraction);

        Task SendUserInteractionEventAsync(string pageContext, string pageElementName, UserInteractionTransitionData userInteractionTransitionData);

        Task SendClickUserInteractionEventAsync(object uiElement, Type callerType);

        /// <summary>
        /// Through this interface the compiler fills in no caller fields, so they must be passed;
        /// a null or 0 is refused.
        /// </summary>
        Task SendGenericLogEventAsync(LogLevel logLevel, string message, Exception exception = null, object additionalObject = null, string callerMemberName = null, string callerFilePath = null, int callerLineNumber = 0);

        Task SendModuleLifetimeEventAync<T>(T moduleLifetime) where T : ModuleLifetime;
    }
}
