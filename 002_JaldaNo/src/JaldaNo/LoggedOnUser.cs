/*
 * Mutable holder for a logged-on user's name and session id.
 */
namespace JaldaNo;

public struct LoggedOnUser
{
    public string Name;
    public int SessionId;

    public void Update(string name, int sessionId)
    {
        Name = name;
        SessionId = sessionId;
    }

    public void Clear()
    {
        Name = null;
        SessionId = 0;
    }

    /// <summary>
    /// Depends on Name alone; SessionId is ignored.
    /// </summary>
    public bool IsSet => !string.IsNullOrEmpty(Name);
}
