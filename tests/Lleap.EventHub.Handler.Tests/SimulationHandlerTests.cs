using System;
using System.Threading.Tasks;
using Lleap.EventHub.Handler.Exceptions;
using Xunit;
using Zalrevel.Events.Models;
using Zalrevel.Events.Models.Common;

namespace Lleap.EventHub.Handler.Tests
{
    [Collection(HandlerCollection.Name)]
    public class SimulationHandlerTests
    {
        private readonly HandlerFixture _fixture;

        public SimulationHandlerTests(HandlerFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public async Task WithoutAStartedSessionSimulationSendsAreRefused()
        {
            var handler = _fixture.Handler;
            var before = _fixture.Client.Events.Count;
            var sends = new Func<Task>[]
            {
                () => handler.SendManikinConnectedEventAsync(new ManikinConnected()),
                () => handler.SendManikinDisconnectEventAsync(),
                () => handler.SendTrainingSessionStartEventAsync(new TrainingSession()),
                () => handler.SendTrainingSessionEndEventAsync(new CprScoringGuidelines(), new CprSettings(), new CprScore(), new CprTrainingStatistics()),
                () => handler.SendManikinLifetimeEventAsync(new ManikinLifetimeMetrics())
            };

            foreach (var send in sends)
                await Assert.ThrowsAsync<ObjectNotProvidedException>(send);

            Assert.Equal(before, _fixture.Client.Events.Count);
        }
    }
}
