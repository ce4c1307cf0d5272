// Stand-in for the maker's event models (not served by any registry): the parts that events
// carry, with only the members the library uses.
using System;
using System.Collections.Generic;
using Zalrevel.Events.Models.Enums;

namespace Zalrevel.Events.Models.Common
{
    public class Application
    {
        public string Locale { get; set; }
        public long ApplicationStartTimestamp { get; set; }
    }

    public class Device
    {
        public DeviceType Type { get; set; }
        public string Architecture { get; set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string Os { get; set; }
        public ScreenSize ScreenSize { get; set; }
        public string Locale { get; set; }
    }

    public class ScreenSize
    {
        public int Width { get; set; }
        public int Height { get; set; }
    }

    public class SecuritySettings
    {
        public List<string> AntivirusList { get; set; }
        public bool? DisableUac { get; set; }
        public string FirewallAntivirus { get; set; }
        public bool? FirewallEnabled { get; set; }
        public List<string> WifiAutoconnect { get; set; }
    }

    public class Context
    {
    }

    public class UserInteractionTransitionData
    {
        public InteractionType InteractionType { get; set; }
        public string Value { get; set; }
    }

    public class ExceptionData
    {
        public ExceptionData(Exception exception, ExceptionContext exceptionContext)
        {
            Exception = exception;
            ExceptionContext = exceptionContext;
        }

        public Exception Exception { get; }
        public ExceptionContext ExceptionContext { get; }
    }

    public class ExceptionContext
    {
        public ExceptionContext(string callerMemberName, string callerFilePath, int callerLineNumber, object additionalObject)
        {
            CallerMemberName = callerMemberName;
            CallerFilePath = callerFilePath;
            CallerLineNumber = callerLineNumber;
            AdditionalObject = additionalObject;
        }

        public string CallerMemberName { get; }
        public string CallerFilePath { get; }
        public int CallerLineNumber { get; }
        public object AdditionalObject { get; }
    }

    public class CprScoringGuidelines
    {
    }

    public class CprSettings
    {
    }

    public class CprScore
    {
    }

    public class CprTrainingStatistics
    {
    }
}
