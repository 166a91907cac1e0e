// Stand-in for UnityEngine's UnassignedReferenceException: thrown for a reference that was never set.
using System;

namespace UnityEngine
{
    public class UnassignedReferenceException : Exception
    {
        public UnassignedReferenceException(string message) : base(message) { }
    }
}
