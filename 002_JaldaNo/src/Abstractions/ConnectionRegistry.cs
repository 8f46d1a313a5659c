/*
 * Tracks one SessionConnection per ordered pair of ids, keyed by a "first-second" string. Register
 * ignores pairs it already holds, Unregister disposes and drops a pair, and Dispose disposes every
 * connection that remains.
 */
using System;
using System.Collections.Generic;

namespace Abstractions;

[System.Runtime.Versioning.SupportedOSPlatform("windows")]
public class ConnectionRegistry : IDisposable /* Windows service only. */ {
    private readonly Dictionary<string, SessionConnection> connections = new Dictionary<string, SessionConnection>();

    public void Register(int firstId, int secondId)  {
        var key = this.GetKey(firstId, secondId);
        // A duplicate registration is ignored, so the existing connection is kept.
        if (this.connections.ContainsKey(key)) {
            return;
        }
        
        this.connections.Add(key, new SessionConnection(firstId, secondId));
    }

    public void Unregister(int firstId, int secondId)  {
        var key = this.GetKey(firstId, secondId);
        // Unregistering a pair that is not present does nothing.
        if (!this.connections.TryGetValue(key, out SessionConnection connection)) {
            return;
        }
        
        connection.Dispose();
        this.connections.Remove(key);
    }

    /// <summary>
    /// Order matters: (1, 2) gives "1-2" and (2, 1) gives "2-1", which are separate entries.
    /// </summary>
    private string GetKey(int firstId, int secondId)  => $"{firstId}-{secondId}";

    private bool disposed;

    public void Dispose()  {
        this.Dispose2(true);
        // Suppress finalization.
        GC.SuppressFinalize(this);
    }

    protected void Dispose2(bool disposing) {
        // Repeated Dispose calls return here, so connections are disposed only once.
        if (disposed)
            return;

        disposed = true;

        if (disposing) {
            foreach (SessionConnection connection in this.connections.Values) {
                connection.Dispose();
            }
            this.connections.Clear();
        }
    }
}  // ConnectionRegistry
