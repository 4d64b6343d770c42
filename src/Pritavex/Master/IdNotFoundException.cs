/*
 * Defines the exception that MasterData.Find throws when asked for an id it does not hold.
 */
using System;

namespace Pritavex.Master
{
    public class IdNotFoundException : Exception
    {
        public IdNotFoundException() { }
        public IdNotFoundException(string message) : base(message) { }
        public IdNotFoundException(string message, IdNotFoundException innerException) : base(message, innerException) { }
    }
}
