using System;
using System.Diagnostics;
using System.Reflection;

namespace Lleap.EventHub.Handler.Model
{
    /// <summary>
    /// Name, file version and build kind of the application's assembly.
    /// </summary>
    public class ApplicationMetadata
    {
        public ApplicationMetadata(Assembly assembly)
        {
            Name = assembly.GetName().Name;
            Version = new Version(assembly.GetCustomAttribute<AssemblyFileVersionAttribute>()?.Version
                                  ?? assembly.GetName().Version.ToString());
            IsDebug = assembly.GetCustomAttribute<DebuggableAttribute>()?.IsJITTrackingEnabled == true;
        }

        public string Name { get; }

        public Version Version { get; }

        /// <summary>
        /// True when the assembly was built for debugging (JIT tracking on).
        /// </summary>
        public bool IsDebug { get; }
    }
}
