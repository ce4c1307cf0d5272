/*
 * Internal enum naming twelve antivirus products.
 */
namespace Lleap.EventHub.Handler.Services.SecurityData
{
    internal enum WellKnownAntiViruses
    {
        /// <summary>
        /// Members take values from zero in declared order, so reordering them changes their
        /// numbers.
        /// </summary>
        TotalAV,
        McAfee,
        Bitdefender,
        Norton,
        TrendMicro,
        Webroot,
        Malwarebytes,
        AvastAntivirus,
        AVGAntivirus,
        Kaspersky,
        PandaSecurity,
        PCProtect
    }
}
