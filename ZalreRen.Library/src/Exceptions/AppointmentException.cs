/*
 * Exception type that carries only a message, which is passed straight to Exception.
 */
using System;

namespace ZalreRen.Library.Exceptions
{
    public class AppointmentException : Exception
    {
        public AppointmentException(string message) : base(message) { }
    }
}
