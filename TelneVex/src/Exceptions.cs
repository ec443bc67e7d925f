/*
 * Defines two exceptions: one for an invalid solid, with a default or caller-supplied message, and
 * one for a geometrically closed wire that is not marked closed.
 */
using System;

namespace TelneVex
{
    public class InvalidSolidException : Exception
    {
        public InvalidSolidException()
            : base("Solid is not valid!")
        {
        }

        public InvalidSolidException(string msg)
            : base(msg)
        {
        }
    }

    public class WireNotMarkedAsClosedException : Exception
    {
        public WireNotMarkedAsClosedException()
            : base("Wire is geometrically closed, but not marked as closed!")
        {
        }
    }
}
