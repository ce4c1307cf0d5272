/*
 * Collects device, application and security details on Windows, wraps them in timestamped
 * `Event<T>` envelopes and sends them through one shared event hub client held by a process-wide
 * singleton. Callers must obtain the instance through `Instance`, passing the assembly only on the
 * first call. They then open a session with `SendApplicationSessionStartEventAsync` before sending
 * interaction, log or module events, and close it with `SendApplicationSessionEndEventAsync`.
 * Every typed send goes through the protected `SendEventAsync<T>(T)`, which stamps the data with
 * cached device and application identifiers before handing it to the client.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Lleap.EventHub.Handler.Constants;
using Lleap.EventHub.Handler.Exceptions;
using Lleap.EventHub.Handler.FromUpdateService.Wlan;
using Lleap.EventHub.Handler.Model;
using System.Runtime.CompilerServices;

using Zalrevel.Events.Models;
using Zalrevel.Events.Models.Base;
using Zalrevel.Events.Models.Common;
using Zalrevel.Events.Models.Enums;
using Zalrevel.EventHub.Manager;
using Zalrevel.EventHub.Manager.Services.ZalrevelEventHubClientService;

using Lleap.EventHub.Handler.Services.SecurityData;
using Lleap.EventHub.Handler.Services.SecurityData.Windows;

using Serilog;

namespace Lleap.EventHub.Handler.Services.LleapEventHubHandler
{
    public class LleapEventHubHandlerService : ILleapEventHubHandlerService
    {
        protected ILogger _logger;

        /// <summary>
        /// Static and assigned by the constructor, so it holds the metadata of the assembly given
        /// when the singleton was built. `ConnectionString` and event generation read it.
        /// </summary>
        protected static ApplicationMetadata _applicationMetadata;

        protected readonly ISecurityDataService securityDataService;

        protected static LleapEventHubHandlerService _instance;

        protected static readonly object syncRoot = new object();

        protected IZalrevelEventHubClient _zalrevelEventHubClient;

        /// <summary>
        /// Replacing the client changes which client every send method in this class uses, because
        /// they all read `_zalrevelEventHubClient` at call time.
        /// </summary>
        internal IZalrevelEventHubClient EventHubClient
        {
            get =>_zalrevelEventHubClient;
            set => _zalrevelEventHubClient = value;
        }

        /// <summary>
        /// Returns one of two fixed connection strings. The first is used when the metadata reports
        /// a debug build or when the build number equals `BUILD_NUM_FOR_NON_RELEASE_BUILD`; the
        /// second is used otherwise. It reads the static `_applicationMetadata`, so it must not be
        /// read before the constructor has set it.
        /// </summary>
        public string ConnectionString {
            get {
                if (_applicationMetadata.IsDebug || _applicationMetadata.Version.Build == CommonConstants.BUILD_NUM_FOR_NON_RELEASE_BUILD) //debug build or fake version
                    return "Endpoint=sb://events-debug.example/;SharedAccessKeyName=send;SharedAccessKey=<SHARED_ACCESS_KEY>;EntityPath=analyticsiot-dev-lleap-allevents";
                else
                    return "Endpoint=sb://events-release.example/;SharedAccessKeyName=send;SharedAccessKey=<SHARED_ACCESS_KEY>;EntityPath=analytics-dev-lleap-events";  //PROD SB
            }
        }

        public string ApplicationSessionId { get; }

        public string ApplicationUid { get; }

        public string DeviceUid { get; }

        public string DeviceSerialNumber { get; }

        /// <summary>
        /// Non-null only between a session start and a session end. The session-scoped send methods
        /// check it and throw `ObjectNotProvidedException` when it is null.
        /// </summary>
        public ApplicationSessionStart ApplicationSession { get; private set; }

        /// <summary>
        /// The order of steps matters. The metadata must exist before `ConnectionString` is read by
        /// the client builder. The logger must exist before the security service and the BIOS
        /// lookups, because both log errors through it. The BIOS values are read once here and
        /// reused by every event.
        /// </summary>
        protected LleapEventHubHandlerService(Assembly assembly)
        {
            if (assembly == null)
                throw new ArgumentNullException(nameof(assembly));

            _applicationMetadata = new ApplicationMetadata(assembly); // in a real build it would be better to provide the app version at build-time rather than assembly-file version

            _logger = new LoggerConfiguration()
            .WriteTo.Console().CreateLogger();
            securityDataService = new WindowsSecurityDataService(_logger);
            _zalrevelEventHubClient = new ZalrevelEventHubClientBuilder().UseCaching(true).SetConnectionString(ConnectionString).DisableEventHubClienConnectionTest().Build();
            ApplicationSessionId = Guid.NewGuid().ToString();
            ApplicationUid = "TBI";
            DeviceUid = GetBiosUuid();
            DeviceSerialNumber = GetBiosSerialNumber();
        }

        /// <summary>
        /// Singleton access with two rules. The first call must pass an assembly, otherwise
        /// `ObjectNotProvidedException` is thrown. Any later call must pass null, otherwise
        /// `ObjectAlreadyProvidedException` is thrown. Creation uses a check, a lock on `syncRoot`
        /// and a second check inside the lock, so concurrent first callers end up with one
        /// instance.
        /// </summary>
        public static LleapEventHubHandlerService Instance(Assembly assembly = null)
        {
            // ReSharper disable once ConvertIfStatementToSwitchStatement
            if (assembly == null && _instance == null) // assembly not supplied
                throw new ObjectNotProvidedException(TextConstants.MissingAssemblyExceptionText);

            if (assembly != null && _instance != null)
                throw new ObjectAlreadyProvidedException(TextConstants.AssemblyAlreadyProvidedExceptionText);

            if (_instance == null)
            {
                lock (syncRoot)
                {
                    if(_instance == null)
                        _instance = new LleapEventHubHandlerService(assembly);
                }
            }

            return _instance;
        }

        /// <summary>
        /// Sends events the caller has already built as complete envelopes. It adds no session
        /// check and no identifiers.
        /// </summary>
        public async Task SendEventAsync<T>(Event<T> first, params Event<T>[] events) where T : class
        {
            await _zalrevelEventHubClient.SendEventsAsync(first,events);
        }

        /// <summary>
        /// Throws if a session is already open. `ApplicationSession` is assigned before the send is
        /// awaited, so it stays set even if the send throws.
        /// </summary>
        public async Task SendApplicationSessionStartEventAsync() {
            if (ApplicationSession != null)
                throw new ObjectAlreadyProvidedException(TextConstants.ApplicationSessionAlreadyRegisteredText);

            ApplicationSession = GenerateApplicationSessionStart();

            await SendEventAsync(ApplicationSession).ConfigureAwait(false);
        }

        /// <summary>
        /// Clears `ApplicationSession` before sending. After this call the session-scoped methods
        /// throw until a new start is sent, and this method would throw on a second call.
        /// </summary>
        public async Task SendApplicationSessionEndEventAsync(AppEndCause appEndCause, Context context = null)
        {
            if (ApplicationSession == null)
                throw new ObjectNotProvidedException(TextConstants.ApplicationSessionStartNotRegisteredText);

            ApplicationSession = null;

            var appSessionEnd = new ApplicationSessionEnd()
            {
                AppEndCause = appEndCause,
                Context = context
            };

            await SendEventAsync(appSessionEnd);
        }

        /// <summary>
        /// Runs its checks in this order: the open session first, then the argument, then
        /// `PageContext` (null or empty), then `TransitionData`.
        /// </summary>
        public async Task SendUserInteractionEventAsync(UserInteraction userInteraction) 
        {
            if (ApplicationSession == null)
                throw new ObjectNotProvidedException(TextConstants.ApplicationSessionStartNotRegisteredText);

            if (userInteraction == null)
                throw new ArgumentNullException(nameof(userInteraction));

            if (string.IsNullOrEmpty(userInteraction.PageContext))
                throw new ArgumentNullException("PageContext", TextConstants.StringIsNullOrEmptyExceptionText);

            if (userInteraction.TransitionData == null)
                throw new ArgumentNullException("TransitionData");

            await SendEventAsync(userInteraction).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds a `UserInteraction` from the three values and delegates, so every validation of
        /// the object overload applies.
        /// </summary>
        public async Task SendUserInteractionEventAsync( // click | navigate | custom of sorts
            string                         pageContext,
            string                         pageElementName,
            UserInteractionTransitionData userInteractionTransitionData)
        {
            await SendUserInteractionEventAsync(new UserInteraction()
            {
                PageContext    = pageContext,
                PageElementName = pageElementName,
                TransitionData = userInteractionTransitionData
            });
        }

        /// <summary>
        /// Every exception is caught and logged at Information level, including failed validation
        /// and a missing session. A caller therefore never sees a failure from this method.
        /// `PageContext` falls back to the short type name when `FullName` is null.
        /// </summary>
        public async Task SendClickUserInteractionEventAsync(dynamic uiElement, Type callerType)
        {
            try
            {
                var userInteraction = new UserInteraction
                {
                    PageContext = callerType.FullName ?? callerType.Name,

                    PageElementName = uiElement.GetType().Name,
                    TransitionData = new UserInteractionTransitionData
                    {
                        InteractionType = InteractionType.Click,
                        Value = ExtractValueFromUiElement(uiElement),
                    }
                };

                await SendUserInteractionEventAsync(userInteraction).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _logger.Information(e, TextConstants.GlobalClickEventHandlingExceptionText);
            }
        }

        /// <summary>
        /// The three caller parameters are filled in by the compiler from the call site. A caller
        /// that passes a null value, or a line number of 0, gets an `ArgumentNullException`. The
        /// caller information and `additionalObject` are sent only when an exception is supplied,
        /// because they exist only inside `ExceptionData`.
        /// </summary>
        public async Task SendGenericLogEventAsync(
            LogLevel logLevel,
            string   message,
            Exception exception = null,
            object   additionalObject = null,
            [CallerMemberName] string callerMemberName = null,
            [CallerFilePath] string  callerFilePath = null,
            [CallerLineNumber] int callerLineNumber = 0)
        {
            if (ApplicationSession == null)
                throw new ObjectNotProvidedException(TextConstants.ApplicationSessionStartNotRegisteredText);

            if (string.IsNullOrEmpty(message))
                throw new ArgumentNullException(TextConstants.StringIsNullOrEmptyExceptionText + ": message");

            if (callerMemberName == null || callerFilePath == null || callerLineNumber == 0)
                throw new ArgumentNullException(TextConstants.DiagnosticDataNullExceptionText);

            ExceptionData exceptionData = null;

            if (exception != null)
            {
                var exceptionContext = new ExceptionContext(callerMemberName, callerFilePath, callerLineNumber, additionalObject);

                exceptionData = new ExceptionData(exception, exceptionContext);
            }

            var generalLogEvent = new GeneralLog(logLevel, message, exceptionData);

            await SendEventAsync(generalLogEvent).ConfigureAwait(false);
        }

        public async Task SendModuleLifetimeEventAync<T>(T moduleLifetime) where T : ModuleLifetime
        {
            // The null check runs before the session check, so a null argument is reported even
            // when no session is open.
            moduleLifetime = moduleLifetime ?? throw new ArgumentNullException(nameof(moduleLifetime));

            if (ApplicationSession == null)
                throw new ObjectNotProvidedException(TextConstants.ApplicationSessionStartNotRegisteredText);

            await SendEventAsync(moduleLifetime).ConfigureAwait(false);
        }

        /// <summary>
        /// Unlike the protected overload, this one runs both WMI queries on every call, takes the
        /// name and version from the caller, and leaves `ApplicationUid` unset.
        /// </summary>
        public Event<T> GenerateNewEvent<T>(string appName, string appVersion, T data) where T : class
        {
            return new Event<T>
            {
                EventUid = Guid.NewGuid().ToString(),
                EventTimestampMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),

                DeviceUid = GetBiosUuid(),
                DeviceSerialNumber = GetBiosSerialNumber(),

                ApplicationName = appName,
                ApplicationNamespace = CommonConstants.MAIN_APPLICATION_NAMESPACE,
                ApplicationSessionId = ApplicationSessionId,
                ApplicationVersion = appVersion,
                ApplicationOnline = true,

                Data = data,
            };
        }

        /// <summary>
        /// Fills the envelope from values cached by the constructor and from
        /// `_applicationMetadata`. Each event gets a fresh GUID and the current UTC time in Unix
        /// milliseconds.
        /// </summary>
        protected Event<T> GenerateNewEvent<T>(T data) where T : class
        {
            return new Event<T>
            {
                EventUid = Guid.NewGuid().ToString(),
                EventTimestampMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),

                DeviceUid = DeviceUid,
                DeviceSerialNumber = DeviceSerialNumber,

                ApplicationUid = ApplicationUid,
                ApplicationName = _applicationMetadata.Name,
                ApplicationNamespace = CommonConstants.MAIN_APPLICATION_NAMESPACE,
                ApplicationSessionId = ApplicationSessionId,
                ApplicationVersion = _applicationMetadata.Version.ToString(),
                ApplicationOnline = true,

                Data = data
            };
        }

        protected async Task SendEventAsync<T>(T data) where T : class
        {
            var newEvent = GenerateNewEvent(data);

            await _zalrevelEventHubClient.SendEventsAsync(newEvent).ConfigureAwait(false);
        }

        #region api / devices-data-retrieval methods

        /// <summary>
        /// A new object is built on each access. The locale comes from the current thread's UI
        /// culture. The start time is the process start converted to UTC and then to Unix
        /// milliseconds; a start at 1970-01-01 00:00:01 UTC gives 1000.
        /// </summary>
        private Application Application => new Application
        {
            Locale = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName,
            ApplicationStartTimestamp =
                ((DateTimeOffset)Process.GetCurrentProcess().StartTime
                    .ToUniversalTime()).ToUnixTimeMilliseconds()
        };

        /// <summary>
        /// The architecture reflects the operating system's bitness, not the bitness of the
        /// process. The screen size comes from WPF `SystemParameters` and is truncated by the int
        /// cast, so 1919.5 becomes 1919. The locale here is the installed UI culture, not the
        /// thread culture used by `Application`.
        /// </summary>
        private Device Device => new Device {
            Type = DeviceType.PC,
            Architecture = Environment.Is64BitOperatingSystem
                ? Architecture.X64.ToString()
                : Architecture.X86.ToString(),
            Manufacturer = CommonConstants.NOT_APPLICABLE_TEXT,
            Model = CommonConstants.NOT_APPLICABLE_TEXT,
            Os = Environment.OSVersion.VersionString,

            ScreenSize = new ScreenSize
            {
                Width = (int) System.Windows.SystemParameters.FullPrimaryScreenWidth,
                Height = (int) System.Windows.SystemParameters.FullPrimaryScreenHeight,
            },

            Locale = CultureInfo.InstalledUICulture.TwoLetterISOLanguageName,
        };

        /// <summary>
        /// Each access queries the security service again. `FirewallAntivirus` is the first
        /// reported entry, or null when none is reported. `WifiAutoconnect` is null when the WLAN
        /// factory returns null.
        /// </summary>
        private SecuritySettings SecuritySettings => new SecuritySettings
        {
            AntivirusList = securityDataService.GetInstalledAntiViruses().ToList(),
            DisableUac = securityDataService.IsUacDisabled(),
            FirewallAntivirus = securityDataService.GetFirewallAntiviruses().FirstOrDefault(),
            FirewallEnabled = securityDataService.IsFirewallEnabled(),
            WifiAutoconnect = GetWifiAutoConnectNames(),
        };

        /// <summary>
        /// Returns the first non-empty UUID, lowercased. `NOT_APPLICABLE_TEXT` is returned when WMI
        /// yields nothing usable, and also when any exception is thrown, which is logged.
        /// </summary>
        private string GetBiosUuid()
        {
            using (ManagementObjectSearcher searcher =
                            new ManagementObjectSearcher(
                                           "Select UUID From Win32_ComputerSystemProduct"))
            try
            {
                using (var collection = searcher.Get())
                foreach (var o in collection.Cast<ManagementObject>())
                {
                    string uuid = o["UUID"].ToString().ToLower();
                    if(!string.IsNullOrEmpty(uuid))
                        return uuid;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, TextConstants.BiosNotFoundText);
            }

            return CommonConstants.NOT_APPLICABLE_TEXT;
        }

        /// <summary>
        /// Returns the first non-empty BIOS serial number. Any exception is logged and leads to
        /// `NOT_APPLICABLE_TEXT`, as in `GetBiosUuid`.
        /// </summary>
        private string GetBiosSerialNumber()
        {
            using (var searcher = new ManagementObjectSearcher("Select * FROM Win32_BIOS"))
            try
            {
                using (var collection = searcher.Get())
                foreach (var o in collection)
                {
                    var serialNumber = o["SerialNumber"].ToString();

                    if (!string.IsNullOrEmpty(serialNumber)) 
                        return serialNumber;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, TextConstants.BiosSerialNumberNotFound);
            }

            return CommonConstants.NOT_APPLICABLE_TEXT;
        }
        #endregion

        /// <summary>
        /// Builds the session start event. Each of the three properties gathers fresh data at this
        /// moment.
        /// </summary>
        private ApplicationSessionStart GenerateApplicationSessionStart()
        {
            return new ApplicationSessionStart
            {
                Application = Application,
                Device = Device,
                SecuritySettings = SecuritySettings
            };
        }

        private static List<string> GetWifiAutoConnectNames()
        {
            // The null-conditional makes the result null rather than throwing when no WLAN list
            // can be created.
            return WlanFactory.CreateWlanNetworkList()?.GetAutoConnectProfiles().ToList();
        }

        /// <summary>
        /// Builds a semicolon-separated summary from whichever of `Name`, `Tag`, `Content` and
        /// `Text` the element actually has. Each property is first checked through reflection,
        /// because a dynamic access to a missing member would throw at runtime. For example, a
        /// button named "ok" whose `Content` is "OK" gives "Name:ok;Content:OK;".
        /// </summary>
        private string ExtractValueFromUiElement(dynamic uiElement)
        {
            var extractedUiValueStringBuilder = new StringBuilder();

            if (uiElement.GetType().GetProperty("Name") != null && uiElement.Name != null &&
                !string.IsNullOrEmpty(uiElement.Name))
                extractedUiValueStringBuilder.Append($"Name:{uiElement.Name}").Append(";");

            // `Tag` is included only when it holds a non-empty string. Other tag objects are
            // skipped.
            if (uiElement.GetType().GetProperty("Tag") != null && uiElement.Tag != null &&
                uiElement.Tag.GetType() == typeof(string) &&
                !string.IsNullOrEmpty(uiElement.Tag as string))
                extractedUiValueStringBuilder.Append($"Tag:{uiElement.Tag}").Append(";");

            if (uiElement.GetType().GetProperty("Content") != null && uiElement.Content != null &&
                uiElement.Content.GetType() == typeof(string) &&
                !string.IsNullOrEmpty(uiElement.Content as string))
                extractedUiValueStringBuilder.Append($"Content:{uiElement.Content}").Append(";");

            // `Text` is the last part and gets no trailing semicolon.
            if (uiElement.GetType().GetProperty("Text") != null && uiElement.Text != null &&
                !string.IsNullOrEmpty(uiElement.Text))
                extractedUiValueStringBuilder.Append($"Text:{uiElement.Text}");

            return extractedUiValueStringBuilder.ToString();
        }
    }
}
