/*
 * Checks the handler through the shared HandlerFixture: one handler, created once, with a
 * recording client that collects what is sent. The tests cover the singleton rules of Instance,
 * the debug build check, what generated events carry, and the refusal of sends before a session
 * exists. The handler and its event list are shared, so tests count the events before a step and
 * compare afterwards instead of expecting an empty list.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Lleap.EventHub.Handler.Exceptions;
using Lleap.EventHub.Handler.Model;
using Lleap.EventHub.Handler.Services.LleapEventHubHandler;
using Lleap.EventHub.Handler.Services.LleapSimulationEventHubHandler;
using Xunit;
using Zalrevel.Events.Models;
using Zalrevel.Events.Models.Base;
using Zalrevel.Events.Models.Common;
using Zalrevel.Events.Models.Enums;

namespace Lleap.EventHub.Handler.Tests
{
    public class HandlerTests : IClassFixture<HandlerFixture>
    {
        private readonly HandlerFixture _fixture;

        public HandlerTests(HandlerFixture fixture)
        {
            _fixture = fixture;
        }

        public class Button
        {
            public string Name { get; set; }
            public object Content { get; set; }
        }

        [Fact]
        public void InstanceIsCreatedOnceFromTheFirstAssembly()
        {
            Assert.IsType<ObjectNotProvidedException>(_fixture.FirstCallWithoutAssembly);
            Assert.NotNull(_fixture.Handler);
            // Once the handler exists, any assembly is refused, even one from another library.
            // Calls with no assembly return the same object through either class's Instance.
            Assert.Throws<ObjectAlreadyProvidedException>(() => LleapSimulationEventHubHandlerService.Instance(typeof(object).Assembly));
            Assert.Same(_fixture.Handler, LleapSimulationEventHubHandlerService.Instance());
            Assert.Same(_fixture.Handler, LleapEventHubHandlerService.Instance());
        }

        [Fact]
        public void DebugBuildsChooseTheDebugEndpoint()
        {
            // The test assembly is a debug build, so the handler's connection string must name the
            // entity expected for one.
            Assert.Contains("EntityPath=analyticsiot-dev-lleap-allevents", _fixture.Handler.ConnectionString);

            var testAssembly = new ApplicationMetadata(typeof(HandlerTests).Assembly);
            // IsDebug comes from the JIT tracking flag of DebuggableAttribute. The framework
            // assembly of typeof(object) is expected to read false, and Version is taken from the
            // file version attribute.
            Assert.True(testAssembly.IsDebug);
            Assert.Equal(typeof(HandlerTests).Assembly.GetCustomAttribute<AssemblyFileVersionAttribute>().Version, testAssembly.Version.ToString());
            Assert.False(new ApplicationMetadata(typeof(object).Assembly).IsDebug);
        }

        [Fact]
        public async Task GeneratedEventsCarryTheApplicationAndDeviceAndReachTheClient()
        {
            // ManagementObjectSearcher here answers a query from wmi/<Class>.txt under the base
            // directory, so this file supplies the product UUID. It is deleted in finally, so
            // other tests see no product.
            var wmiFolder = Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "wmi")).FullName;
            var productFile = Path.Combine(wmiFolder, "Win32_ComputerSystemProduct.txt");
            File.WriteAllText(productFile, "Name=Test PC\nUUID=4C4C4544-0042-3510\n");
            Event<string> first, second;
            try
            {
                first = _fixture.Handler.GenerateNewEvent("Trainer", "2.1.0", "first");
                second = _fixture.Handler.GenerateNewEvent("Trainer", "2.1.0", "second");
            }
            finally
            {
                File.Delete(productFile);
            }

            Assert.Equal("Trainer", first.ApplicationName);
            Assert.Equal("2.1.0", first.ApplicationVersion);
            Assert.Equal("LLEAP", first.ApplicationNamespace);
            Assert.Equal(_fixture.Handler.ApplicationSessionId, first.ApplicationSessionId);
            // DeviceUid is the file's UUID in lowercase: 4C4C4544-0042-3510 becomes
            // 4c4c4544-0042-3510.
            Assert.Equal("4c4c4544-0042-3510", first.DeviceUid);
            Assert.Equal("N/A", first.DeviceSerialNumber);
            // Each generated event gets its own EventUid.
            Assert.NotEqual(first.EventUid, second.EventUid);

            // Only the events this send adds are compared, in the order they were passed.
            var before = _fixture.Client.Events.Count;
            await _fixture.Handler.SendEventAsync(first, second);
            Assert.Equal(new object[] { first, second }, _fixture.Client.Events.Skip(before));
        }

        [Fact]
        public async Task WithoutAStartedSessionSendsAreRefusedAndAClickIsOnlyLogged()
        {
            var handler = _fixture.Handler;
            var before = _fixture.Client.Events.Count;

            // No test starts a session, so each session-bound send throws
            // ObjectNotProvidedException.
            await Assert.ThrowsAsync<ObjectNotProvidedException>(() => handler.SendApplicationSessionEndEventAsync(AppEndCause.Normal));
            await Assert.ThrowsAsync<ObjectNotProvidedException>(() => handler.SendUserInteractionEventAsync("Page", "Button", new UserInteractionTransitionData()));
            await Assert.ThrowsAsync<ObjectNotProvidedException>(() => handler.SendGenericLogEventAsync(LogLevel.Error, "failed", new InvalidOperationException()));
            await Assert.ThrowsAsync<ObjectNotProvidedException>(() => handler.SendModuleLifetimeEventAync(new ModuleLifetime()));

            // A click without a session does not throw. Console.Out is redirected to capture the
            // message the click writes, and finally restores it even if the send fails.
            var console = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try
            {
                await handler.SendClickUserInteractionEventAsync(new Button { Name = "Ok", Content = "OK" }, GetType());
            }
            finally
            {
                Console.SetOut(console);
            }

            Assert.Contains("No application session has been started.", log.ToString());
            // Neither the refused sends nor the click added an event to the client.
            Assert.Equal(before, _fixture.Client.Events.Count);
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

            // Each simulation send, including a disconnect with its default argument, is refused
            // by the session check before anything reaches the client.
            foreach (var send in sends)
                await Assert.ThrowsAsync<ObjectNotProvidedException>(send);

            Assert.Equal(before, _fixture.Client.Events.Count);
        }
    }
}
