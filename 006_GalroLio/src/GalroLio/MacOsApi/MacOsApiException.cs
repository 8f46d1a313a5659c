/*
 * Message-only exception; NamedSemaphore.TryWait throws it for unexpected errors.
 */
using System;

namespace GalroLio.MacOsApi;

public class MacOsApiException : Exception
{
    public MacOsApiException(string message) : base(message)
    {
    }
}
