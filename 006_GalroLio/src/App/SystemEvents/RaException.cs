/*
 * Exception subclass that carries only a message string.
 */
using System;

namespace App.SystemEvents
{
    public class RaException : Exception
    {
        public RaException(string msg) : base(msg) {}
    }
}
