using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Lleap.EventHub.Handler.Services.LleapSimulationEventHubHandler;
using Xunit;
using Zalrevel.EventHub.Manager.Services.ZalrevelEventHubClientService;
using Zalrevel.Events.Models.Base;

namespace Lleap.EventHub.Handler.Tests
{
    /// <summary>
    /// The process's one handler, created as the application creates it, with a recording client.
    /// The first call, made before it exists, passes no assembly.
    /// </summary>
    public class HandlerFixture
    {
        public HandlerFixture()
        {
            FirstCallWithoutAssembly = Record.Exception(() => LleapSimulationEventHubHandlerService.Instance());
            Handler = LleapSimulationEventHubHandlerService.Instance(typeof(HandlerFixture).Assembly);
            Handler.EventHubClient = Client;
        }

        public Exception FirstCallWithoutAssembly { get; }

        public LleapSimulationEventHubHandlerService Handler { get; }

        public RecordingClient Client { get; } = new RecordingClient();
    }

    public class RecordingClient : IZalrevelEventHubClient
    {
        public List<object> Events { get; } = new List<object>();

        public Task SendEventsAsync<T>(Event<T> first, params Event<T>[] events) where T : class
        {
            Events.Add(first);
            Events.AddRange(events);
            return Task.CompletedTask;
        }
    }
}
