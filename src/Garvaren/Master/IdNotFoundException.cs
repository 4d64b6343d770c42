/*
 * Thrown by MasterData.Find for an id with no entry; MmFlag.GetFlagPatterns catches it and returns
 * 0 instead.
 */
using System;

using UnityEngine;

namespace Garvaren.Master
{
    public class IdNotFoundException : Exception
    {
        public IdNotFoundException()
        {
        }

        public IdNotFoundException(string message) : base(message)
        {
        }

        public IdNotFoundException(string message, IdNotFoundException innerException) : base(message, innerException)
        {
        }
    }
}
