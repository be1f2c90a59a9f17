// Stand-in for the Firebase app core (namespace Firebase): the exception that the failed tasks of the Auth and
// Storage stand-ins carry.
using System;

namespace Firebase
{
    public class FirebaseException : Exception
    {
        public int ErrorCode { get; private set; }

        public FirebaseException(int errorCode, string message) : base(message) { ErrorCode = errorCode; }
    }
}
