using System.Collections.Generic;
using System.IO;

namespace App.Logging;

/// <summary>A simple log manager.</summary>
public class LogFileRegistry
{
    /// <summary>
    /// Keyed by the lower-cased file name, so names differing only in case share one log.
    /// </summary>
    private readonly Dictionary<string, TraceLog> logs = new();
    private static LogFileRegistry instance;
    private LogFileRegistry() { }
    ///<summary>Create new instance.</summary>
    public static LogFileRegistry GetInstance()
    {
        if (instance == null)
            instance = new();
        return instance;
    }
    /// <summary>Adds a new log to the manager.</summary>
    /// <param name="folder">Where to store the log file.</param>
    /// <param name="fileName">Name of log file.</param>
    /// <param name="header">Optional row to add when log file created.</param>
    /// <returns>Key to log in the manager.</returns>
    public string Register(string folder, string fileName, string header = null)
    {
        string key = fileName.ToLower();
        // Registering again returns the existing key; the folder and header passed the second time
        // are ignored.
        if (!logs.ContainsKey(key))
            logs.Add(key, new(Path.Combine(folder, fileName), header));
        return key;
    }
    /// <summary>Get an existing log from the manager.</summary>
    public TraceLog Get(string key) => logs[key];
    /// <summary>Clean up all logs.</summary>
    public void Clear()
    {
        // Closes every log before the dictionary is emptied, so no file is left open.
        foreach (TraceLog log in logs.Values)
        {
            log.Close();
        }
        logs.Clear();
    }
}
