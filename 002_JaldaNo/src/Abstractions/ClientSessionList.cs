/*
 * Keeps client sessions in insertion order and looks them up first by name, then by hardware id.
 * GetOrAddSession reuses a matching session or appends a new one, and in both cases it
 * re-initializes the session.
 */
using System.Collections.Generic;
using System.Linq;

namespace Abstractions;





public class ClientSessionList
{
    private readonly List<ClientSession> sessions = new List<ClientSession>();

    public ClientSession GetOrAddSession(string name, string hardwareId)
    {
        // The name is checked first. For example, with a session "A" that has hardware id "X",
        // GetOrAddSession("B", "X") finds no name match, matches on "X", and Initialize renames
        // that session to "B".
        var session = this.FindByName(name) ?? this.FindByHardwareId(hardwareId);
        if (session == null)
        {
            session = new ClientSession();
            this.sessions.Add(session);
        }

        session.Initialize(name, hardwareId);

        return session;
    }



    public ClientSession FindByName(string name)
    {
        // The == comparison is ordinal and case-sensitive. A null name matches a session whose
        // ClientName is null.
        return this.sessions.FirstOrDefault(session => session.ClientName == name);
    }

    private ClientSession FindByHardwareId(string hardwareId)
    {
        // An empty or null id returns null, so sessions without a hardware id are never matched on
        // it.
        if (string.IsNullOrEmpty(hardwareId))
        {
            return null;
        }

        return this.sessions.FirstOrDefault(session => (
            (session.Identity != null) &&
            (session.Identity.CbLabUserIdentity != null) &&
            (!string.IsNullOrEmpty(session.Identity.CbLabUserIdentity.HardwareId)) &&
            (session.Identity.CbLabUserIdentity.HardwareId == hardwareId)
        ));
    }

    public ClientSession FindActive()
    {
        return sessions.FirstOrDefault(session => session.IsActive);
    }


    public List<ClientSession> GetSessions()
    {
        // This returns the internal list itself, so any change a caller makes changes this
        // collection.
        return this.sessions;
    }


    public void Remove(ClientSession session)
    {
        // A null argument, for example an unmatched name passed on from RemoveByName, is ignored.
        if (session != null)
        {
            this.sessions.Remove(session);
        }
    }


    public bool HasSessions()
    {
        return this.sessions.Count > 0;
    }


    /// <summary>
    /// If the name is empty, removes all records.
    /// </summary>		
    public void RemoveByName(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            this.sessions.Clear();
        }
        else
        {
            this.Remove(this.FindByName(name));
        }
    }
}  // ClientSessionList
