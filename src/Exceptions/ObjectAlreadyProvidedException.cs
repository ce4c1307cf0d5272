/*
 * Defines an exception type with only a parameterless and a message constructor, adding no fields
 * of its own.
 */
using System;

namespace Lleap.EventHub.Handler.Exceptions
{
    public class ObjectAlreadyProvidedException : Exception
    {
        public ObjectAlreadyProvidedException() { }
        public ObjectAlreadyProvidedException(string message) : base(message) { }
    }
}
