/*
 * Holds the exception and log messages the handler raises or prints, as internal constants, so
 * only this assembly reads them.
 */
namespace Lleap.EventHub.Handler.Constants
{
    public static class TextConstants
    {
        internal const string MissingAssemblyExceptionText = "The application assembly must be provided on the first call.";

        internal const string AssemblyAlreadyProvidedExceptionText = "The application assembly has already been provided.";

        internal const string ApplicationSessionAlreadyRegisteredText = "An application session has already been started.";

        /// <summary>
        /// The tests look for this exact text in console output after a click without a session, so
        /// changing it breaks that check.
        /// </summary>
        internal const string ApplicationSessionStartNotRegisteredText = "No application session has been started.";

        internal const string StringIsNullOrEmptyExceptionText = "The string is null or empty";

        internal const string GlobalClickEventHandlingExceptionText = "The click event could not be sent.";

        internal const string DiagnosticDataNullExceptionText = "The caller member name, file path and line number must be provided.";

        internal const string BiosNotFoundText = "The BIOS UUID could not be read.";

        internal const string BiosSerialNumberNotFound = "The BIOS serial number could not be read.";
    }
}
