/*
 * Defines an exception type that adds no fields, offering just a parameterless and a message
 * constructor.
 */
using System;

namespace Lleap.EventHub.Handler.Exceptions
{
    public class ObjectNotProvidedException : Exception
    {
        public ObjectNotProvidedException() { }
        public ObjectNotProvidedException(string message) : base(message) { }
    }
}
