/*
 * Changes permission bits on a path in two ways. SetSymbolicMode builds a chmod symbolic string
 * from the flag enums and runs it through /bin/bash. SetNumericMode turns the same flags into a
 * mode number and passes it to NativeFileLock.A. Audience and Permission are bit flags, so any
 * combination can be requested.
 */
using System;
using App.Interop;

namespace App.SystemEvents 
{
    public class FilePermissions {
        private const string ClassName = "FilePermissions";
        
                
        public enum ChangeOp {
            Add,
            Remove,
            Set
        }

        [Flags]
        public enum Audience {
            User = 1 << 0,
            Group = 1 << 1,
            Other = 1 << 2,
            All = User | Group | Other
        }

        [Flags]
        public enum Permission {
            Read = 1 << 0,
            Write = 1 << 1,
            Execute = 1 << 2
        }

        private static readonly TerminalCommand Bash = new TerminalCommand("/bin/bash");
        
        /// <summary>
        /// Example: Add with Read|Execute for User|Group gives "ug+rx", and Audience.All gives "a"
        /// instead of "ugo". With no audience bits the string starts with the operator, and with no
        /// permission bits it ends at the operator.
        /// </summary>
        public static void SetSymbolicMode(ChangeOp op, Permission permissions, Audience audience, string path) {
            var scope = "";

            if (audience == Audience.All) {
                scope = "a";
            }
            else {
                if ((audience & Audience.User) > 0) {
                    scope = "u";
                }

                if ((audience & Audience.Group) > 0) {
                    scope += "g";
                }

                if ((audience & Audience.Other) > 0) {
                    scope += "o";
                }
            }

            if (op == ChangeOp.Add) {
                scope += "+";
            }

            if (op == ChangeOp.Remove) {
                scope += "-";
            }

            if (op == ChangeOp.Set) {
                scope += "=";
            }

            if ((permissions & Permission.Read) > 0) {
                scope += "r";
            }

            if ((permissions & Permission.Write) > 0) {
                scope += "w";
            }

            if ((permissions & Permission.Execute) > 0) {
                scope += "x";
            }
            
            // Each single quote becomes '\'' so the path can sit inside single quotes in the bash
            // command; a null path becomes an empty quoted argument.
            var quotedPath = path?.Replace("'", "'\\''");
            var command = $"-c \"chmod {scope} '{quotedPath}'\"";
            ErrorLogger.Debug("FilePermissions.Modify", command);
            Bash.Run(command, false, true);
        }
        
        /// <summary>
        /// Read, write and execute add 4, 2 and 1, and that sum is shifted by 6 for user, 3 for
        /// group and 0 for other. Example: Read|Write for User|Group gives
        /// (6&lt;&lt;6)+(6&lt;&lt;3) = 384+48 = 432, octal 660. Audiences not named get no bits in
        /// mode.
        /// </summary>
        public static void SetNumericMode(Permission permissions, Audience audience, string path) {
            ushort mode = 0;
            ushort bits = 0;

            if ((permissions & Permission.Read) > 0) {
                bits += 4;
            }

            if ((permissions & Permission.Write) > 0) {
                bits += 2;
            }

            if ((permissions & Permission.Execute) > 0) {
                bits += 1;
            }

            if ((audience & Audience.Other) > 0) {
                mode += bits;
            }

            if ((audience & Audience.Group) > 0) {
                mode += (ushort) (bits << 3);
            }

            if ((audience & Audience.User) > 0) {
                mode += (ushort)(bits << 6);
            }

            NativeFileLock.A(path, mode);
        }
    }
}
