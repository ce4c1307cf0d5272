/*
 * Adds simulation events to the base handler: manikin connect and disconnect, training session
 * start and end, and manikin lifetime. Instance creates the process's handler as this subclass
 * when it is given an assembly before any handler exists. Each send goes through
 * SendSimulationEventAsync, which refuses to send until an application session has been started
 * and then hands the payload to the base SendEventAsync.
 */
using System.Reflection;
using System.Threading.Tasks;
using Lleap.EventHub.Handler.Constants;
using Lleap.EventHub.Handler.Exceptions;
using Lleap.EventHub.Handler.Services.LleapEventHubHandler;

using Zalrevel.Events.Models;
using Zalrevel.Events.Models.Common;

namespace Lleap.EventHub.Handler.Services.LleapSimulationEventHubHandler
{
    public class LleapSimulationEventHubHandlerService : LleapEventHubHandlerService, ILleapSimulationEventHubHandlerService
    {
        protected LleapSimulationEventHubHandlerService(Assembly assembly) : base(assembly)
        {
        }

        /// <summary>
        /// Creates the process's one handler as a simulation handler; every other call goes through
        /// the base's rules and returns the handler that exists.
        /// </summary>
        public new static LleapSimulationEventHubHandlerService Instance(Assembly assembly = null)
        {
            // This is a double check. The test outside the lock skips locking once a handler
            // exists, and the test inside stops two racing first calls from both creating one.
            if (assembly != null && _instance == null)
            {
                lock (syncRoot)
                {
                    if (_instance == null)
                        return (LleapSimulationEventHubHandlerService)(_instance = new LleapSimulationEventHubHandlerService(assembly));
                }
            }

            // Reached when no assembly is given, a handler already exists, or another thread
            // created it first. Per the tests, calling with no assembly before any handler exists
            // throws ObjectNotProvidedException, and passing an assembly after creation throws
            // ObjectAlreadyProvidedException.
            return (LleapSimulationEventHubHandlerService)LleapEventHubHandlerService.Instance(assembly);
        }

        public async Task SendManikinConnectedEventAsync(ManikinConnected manikinConnected)
        {
            await SendSimulationEventAsync(manikinConnected).ConfigureAwait(false);
        }

        /// <summary>
        /// null or false is stored as given; the default false means the user did not make the
        /// disconnect.
        /// </summary>
        public async Task SendManikinDisconnectEventAsync(bool? isDisconnectedFromUser = false)
        {
            await SendSimulationEventAsync(new ManikinDisconnected
            {
                IsDisconnectedFromUser = isDisconnectedFromUser
            }).ConfigureAwait(false);
        }

        public async Task SendTrainingSessionStartEventAsync(TrainingSession trainingSession)
        {
            await SendSimulationEventAsync(trainingSession).ConfigureAwait(false);
        }

        public async Task SendTrainingSessionEndEventAsync(CprScoringGuidelines cprScoringGuidelines, CprSettings cprSettings, CprScore cprScore, CprTrainingStatistics cprTrainingStatistics)
        {
            var trainingSessionEnd = new TrainingSessionEnd()
            {
                CprScoringGuidelines = cprScoringGuidelines,
                CprSettings = cprSettings,
                CprScore = cprScore,
                CprTrainingStatistics = cprTrainingStatistics
            };

            await SendSimulationEventAsync(trainingSessionEnd).ConfigureAwait(false);
        }

        public async Task SendManikinLifetimeEventAsync(ManikinLifetimeMetrics manikinLifetimeMetrics)
        {
            await SendSimulationEventAsync(manikinLifetimeMetrics).ConfigureAwait(false);
        }

        /// <summary>
        /// The session check comes first, so without a started session nothing is passed on to
        /// SendEventAsync.
        /// </summary>
        private async Task SendSimulationEventAsync<T>(T data) where T : class
        {
            if (ApplicationSession == null)
                throw new ObjectNotProvidedException(TextConstants.ApplicationSessionStartNotRegisteredText);

            await SendEventAsync(data).ConfigureAwait(false);
        }
    }
}
