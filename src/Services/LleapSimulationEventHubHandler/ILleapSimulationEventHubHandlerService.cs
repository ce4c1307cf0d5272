/*
 * Extends the base handler interface with asynchronous sends for manikin connect and disconnect,
 * training-session start and end, and manikin lifetime metrics.
 */
using System.Threading.Tasks;
using Lleap.EventHub.Handler.Services.LleapEventHubHandler;
using Zalrevel.Events.Models;
using Zalrevel.Events.Models.Common;

namespace Lleap.EventHub.Handler.Services.LleapSimulationEventHubHandler
{
    public interface ILleapSimulationEventHubHandlerService : ILleapEventHubHandlerService
    {
        Task SendManikinConnectedEventAsync(ManikinConnected manikinConnected);
        /// <summary>
        /// Omitting the nullable flag passes false; null can still be passed explicitly as a
        /// separate value.
        /// </summary>
        Task SendManikinDisconnectEventAsync(bool? isDisconnectedFromUser = false);        
        Task SendTrainingSessionStartEventAsync(TrainingSession trainingSession);
        Task SendTrainingSessionEndEventAsync(CprScoringGuidelines cprScoringGuidelines, CprSettings cprSettings, CprScore cprScore, CprTrainingStatistics cprTrainingStatistics);
        Task SendManikinLifetimeEventAsync(ManikinLifetimeMetrics manikinLifetimeMetrics);
    }
}
