/*
 * A plain exception that carries only a message, kept as its own type for scale errors.
 */
using System;

namespace Telrino.Client.Scale
{
    class ScaleException : Exception
    {
        public ScaleException(string message) : base(message) { }
    }
}
