/*
 * Changes Unix permission bits on a path in two ways: Modify builds a chmod symbolic mode string
 * and runs chmod through bash, while Set computes a numeric mode and calls chmod directly. Both
 * use the Permission and Reference flag enums, and only Modify uses Operation. For Add and Remove,
 * Modify changes only the named bits, whereas Set writes the whole permission value.
 */
#region

using System;
using System.Text;

#endregion

namespace GalroLio.MacOsApi;

public class FilePermissions
{
    #region Public Api

    [Flags]
    public enum Permission
    {
        Read = 1 << 0,
        Write = 1 << 1,
        Execute = 1 << 2
    }

    [Flags]
    public enum Reference
    {
        Owner = 1 << 0,
        Group = 1 << 1,
        Others = 1 << 2,
        All = Owner | Group | Others
    }

    public enum Operation
    {
        Add,
        Remove,
        Set
    }

    public static void Modify(Operation operation, Permission permission, Reference reference, string path)
    {
        var symbolicMode = string.Empty;

        // The single-pass loop exists so that the All case can skip the per-class letters with
        // break.
        do //for break
        {
            if (reference == Reference.All)
            {
                symbolicMode = "a";
                break;
            }

            // Example: Add with Read|Execute for Owner|Group yields "ug+rx"; a zero reference adds
            // no letters, giving for example "+r".
            if ((((int)reference) & (int)Reference.Owner) > 0)
            {
                symbolicMode = "u";
            }

            if ((((int)reference) & (int)Reference.Group) > 0)
            {
                symbolicMode += "g";
            }

            if ((((int)reference) & (int)Reference.Others) > 0)
            {
                symbolicMode += "o";
            }
        } while (false);

        if (operation == Operation.Add)
        {
            symbolicMode += "+";
        }

        if (operation == Operation.Remove)
        {
            symbolicMode += "-";
        }

        if (operation == Operation.Set)
        {
            symbolicMode += "=";
        }

        if ((((int)permission) & (int)(Permission.Read)) > 0)
        {
            symbolicMode += "r";
        }

        if ((((int)permission) & (int)(Permission.Write)) > 0)
        {
            symbolicMode += "w";
        }

        if ((((int)permission) & (int)(Permission.Execute)) > 0)
        {
            symbolicMode += "x";
        }

        var quotedPath = QuoteForBash(path);
        var terminalCommand = $"-c \"chmod {symbolicMode} {quotedPath}\"";
        ExHelper.HandleDebug("FilePermissions.Modify", terminalCommand);
        _terminalCommand.Run(terminalCommand, false, true);
    }


    /// <summary>
    /// Read 4, write 2 and execute 1 are summed into one octal digit, which is placed at bit 0, 3
    /// or 6 for others, group and owner. Example: Read|Write for Owner gives acl 6 and mode 6
    /// &lt;&lt; 6 = 384, octal 600, and classes that are not selected get 0.
    /// </summary>
    public static void Set(Permission permission, Reference reference, string path)
    {
        ushort mode = 0;
        ushort acl = 0;

        if ((((int)permission) & (int)Permission.Read) > 0)
        {
            acl += 4;
        }

        if ((((int)permission) & (int)Permission.Write) > 0)
        {
            acl += 2;
        }

        if ((((int)permission) & (int)Permission.Execute) > 0)
        {
            acl += 1;
        }

        if ((((int)reference) & (int)Reference.Others) > 0)
        {
            mode += acl;
        }

        if ((((int)reference) & (int)Reference.Group) > 0)
        {
            mode += (ushort)(acl << 3);
        }

        if ((((int)reference) & (int)Reference.Owner) > 0)
        {
            mode += (ushort)(acl << 6);
        }

        LibC.PosixFile.chmod(path, mode);
    }

    #endregion

    #region Auxiliary functions

    private const string ClsName = "FilePermissions";

    private static readonly TerminalCommand _terminalCommand = new("/bin/bash");

    /// <summary>
    /// Each UTF-8 byte becomes a \xNN escape inside bash $'...' quoting, so spaces or quotes in the
    /// path cannot split or end the word. Example: "a b" becomes $'\x61\x20\x62', and null gives
    /// $''.
    /// </summary>
    private static string QuoteForBash(string value)
    {
        var sb = new StringBuilder("$'");
        foreach (var b in Encoding.UTF8.GetBytes(value ?? string.Empty))
        {
            sb.Append("\\x").Append(b.ToString("x2"));
        }

        return sb.Append('\'').ToString();
    }

    #endregion
}
