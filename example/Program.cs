/*
 * Runs the handler's public calls in the order a host application makes them, printing the outcome
 * of each. Main creates the process's one handler from this assembly, reads the endpoint entity
 * from its connection string and sends a ready event. The session-bound calls run only if session
 * start succeeds, because each of them needs a started session. Call wraps every send so that an
 * exception is printed and becomes false instead of ending the program.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Lleap.EventHub.Handler.Services.LleapSimulationEventHubHandler;
using Zalrevel.Events.Models;
using Zalrevel.Events.Models.Base;
using Zalrevel.Events.Models.Common;
using Zalrevel.Events.Models.Enums;

namespace Example
{
    /// <summary>
    /// Does the host application's part: creates the handler and calls it in the order an
    /// application does, printing what each call did.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// A plain object for the clicked control, passed with typeof(Program) to the click send.
        /// </summary>
        public class Button
        {
            public string Name { get; set; }
            public object Content { get; set; }
        }

        public static async Task Main()
        {
            // The first Instance call must pass an assembly, and it creates the handler; the tests
            // show that a later call with another assembly throws.
            var handler = LleapSimulationEventHubHandlerService.Instance(Assembly.GetExecutingAssembly());
            // Single throws unless exactly one part of the connection string starts with
            // EntityPath=. For a part EntityPath=abc the entity is abc, and the closing message
            // builds the output file name from it.
            var entityPath = handler.ConnectionString.Split(';').Single(part => part.StartsWith("EntityPath=")).Substring("EntityPath=".Length);
            Console.WriteLine($"Endpoint entity: {entityPath}");
            Console.WriteLine($"Device: DeviceUid {handler.DeviceUid}, DeviceSerialNumber {handler.DeviceSerialNumber}");

            var ready = handler.GenerateNewEvent("Example", "1.0.0", "The example started");
            await Call("a ready event", () => handler.SendEventAsync(ready));

            // If session start throws, no session exists and every later send would throw too, so
            // they are skipped; the else branch's message gives the reason.
            if (await Call("session start", () => handler.SendApplicationSessionStartEventAsync()))
            {
                await Call("a click on OkButton", () => handler.SendClickUserInteractionEventAsync(new Button { Name = "OkButton", Content = "OK" }, typeof(Program)));
                await Call("a user interaction", () => handler.SendUserInteractionEventAsync("MainPage", "StartButton",
                    new UserInteractionTransitionData { InteractionType = InteractionType.Click, Value = "Start" }));
                await Call("a log with an exception", () => handler.SendGenericLogEventAsync(LogLevel.Error, "The scenario could not be loaded",
                    new FileNotFoundException("The scenario file is missing", "scenario.xml")));
                await Call("a module lifetime", () => handler.SendModuleLifetimeEventAync(new ModuleLifetime()));
                await Call("manikin connected", () => handler.SendManikinConnectedEventAsync(new ManikinConnected()));
                await Call("training session start", () => handler.SendTrainingSessionStartEventAsync(new TrainingSession()));
                await Call("training session end", () => handler.SendTrainingSessionEndEventAsync(new CprScoringGuidelines(), new CprSettings(), new CprScore(), new CprTrainingStatistics()));
                await Call("manikin lifetime", () => handler.SendManikinLifetimeEventAsync(new ManikinLifetimeMetrics()));
                // true marks the disconnect as made by the user; the parameter defaults to false.
                await Call("manikin disconnected by the user", () => handler.SendManikinDisconnectEventAsync(true));
                await Call("session end", () => handler.SendApplicationSessionEndEventAsync(AppEndCause.Normal, new Context()));
            }
            else
            {
                Console.WriteLine("Session start needs WPF (System.Windows.SystemParameters), which does not run here; every later call needs a session, so the example stops here.");
            }

            // Printed whether or not session start succeeded, resolved against the current
            // directory.
            Console.WriteLine($"Events written to: {Path.GetFullPath(entityPath + ".jsonl")}");
        }

        /// <summary>
        /// Returns true only when the awaited send finishes without throwing. Any exception is
        /// caught and printed with its type name and message, and false lets Main skip the calls
        /// that depend on this one.
        /// </summary>
        private static async Task<bool> Call(string what, Func<Task> call)
        {
            try
            {
                await call();
                Console.WriteLine($"Sent {what}.");
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Sending {what} threw {ex.GetType().Name}: {ex.Message}");
                return false;
            }
        }
    }
}
