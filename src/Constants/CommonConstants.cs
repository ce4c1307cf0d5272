/*
 * Holds internal constants shared by the handler: a placeholder text, an application namespace
 * name, a fixed build number and two event hub connection strings, each made of an endpoint, a
 * send key name and an entity path.
 */
namespace Lleap.EventHub.Handler.Constants
{
    public static class CommonConstants
    {
        internal const string NOT_APPLICABLE_TEXT = "N/A";

        internal const string MAIN_APPLICATION_NAMESPACE = "LLEAP";

        internal const int BUILD_NUM_FOR_NON_RELEASE_BUILD = 999;

        internal const string PROD_EVENTHUB_CONNECTION_STRING = "Endpoint=sb://analytics-events.example/;SharedAccessKeyName=send;SharedAccessKey=<shared-access-key>;EntityPath=analytics-dev-lleap-events";

        internal const string DEV_EVENTHUB_CONNECTION_STRING = "Endpoint=sb://analytics-dev-events.example/;SharedAccessKeyName=send;SharedAccessKey=<shared-access-key>;EntityPath=analyticsiot-dev-lleap-allevents";
    }
}
