namespace App.Interop;

public class DisplayFlagMasks
{
    /// <summary>
    /// Sets the bit whose position is the numeric value of flag.
    /// </summary>
    public static void SetFlag(ref ulong mask, AuthorizationCommands flag)
    {
        // The shift is done on a 32-bit int, so a flag value of 31 gives a sign-extended mask and
        // values of 32 or more wrap around to lower bits.
        ulong num = (ulong)(1 << (int)(uint)flag);
        mask |= num;
    }

    /// <summary>
    /// Builds a mask with only the rn and rO bits set.
    /// </summary>
    public static ulong CreateDefaultMask()
    {
        ulong num = 0uL;
        SetFlag(ref num, AuthorizationCommands.rn);
        SetFlag(ref num, AuthorizationCommands.rO);
        return num;
    }

    /// <summary>
    /// Builds a mask with eleven bits set, one for each command listed below.
    /// </summary>
    public static ulong CreateFullMask()
    {
        ulong num = 0uL;
        SetFlag(ref num, AuthorizationCommands.rM);
        SetFlag(ref num, AuthorizationCommands.rK);
        SetFlag(ref num, AuthorizationCommands.rk);
        SetFlag(ref num, AuthorizationCommands.rm);
        SetFlag(ref num, AuthorizationCommands.rL);
        SetFlag(ref num, AuthorizationCommands.rl);
        SetFlag(ref num, AuthorizationCommands.rN);
        SetFlag(ref num, AuthorizationCommands.rq);
        SetFlag(ref num, AuthorizationCommands.rR);
        SetFlag(ref num, AuthorizationCommands.rr);
        SetFlag(ref num, AuthorizationCommands.rP);
        return num;
    }
}
