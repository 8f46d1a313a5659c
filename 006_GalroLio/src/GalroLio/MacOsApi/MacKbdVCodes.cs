/*
 * Named integer key codes for macOS keyboard keys, covering letters, digits, punctuation,
 * modifiers, keypad, function, media and navigation keys, plus predicates that tell whether a code
 * is a particular modifier. The predicates compare only against these constants, so a code with no
 * constant here, such as 0x0A, matches none of them.
 */
namespace GalroLio.MacOsApi;

/// <summary>
/// See macOS keyboard codes here: https://eastmanreference.com/complete-list-of-applescript-key-codes
/// </summary>
[System.Reflection.Obfuscation]
public class MacKbdVCodes
{
    /// <summary>
    /// A special nearly impossible to match by mac vcode
    /// </summary>
    public const int Unknown = -1;
    /// <summary>
    /// Letter codes are not in alphabetical order, so look keys up by name rather than computing
    /// them from a base; for example, LetterB is 0x0B while LetterC is 0x08.
    /// </summary>
    public const int LetterA = 0x00;
    public const int LetterS = 0x01;
    public const int LetterD = 0x02;
    public const int LetterF = 0x03;
    public const int LetterH = 0x04;
    public const int LetterG = 0x05;
    public const int LetterZ = 0x06;
    public const int LetterX = 0x07;
    public const int LetterC = 0x08;
    public const int LetterV = 0x09;
    public const int LetterB = 0x0B;
    public const int LetterQ = 0x0C;
    public const int LetterW = 0x0D;
    public const int LetterE = 0x0E;
    public const int LetterR = 0x0F;
    public const int LetterY = 0x10;
    public const int LetterT = 0x11;
    /// <summary>
    /// Digit codes are not contiguous either: Key5 is 0x17 but Key6 is 0x16, and Key0 is 0x1D.
    /// </summary>
    public const int Key1 = 0x12;
    public const int Key2 = 0x13;
    public const int Key3 = 0x14;
    public const int Key4 = 0x15;
    public const int Key6 = 0x16;
    public const int Key5 = 0x17;
    public const int Equals = 0x18;
    public const int Key9 = 0x19;
    public const int Key7 = 0x1A;
    public const int Minus = 0x1B;
    public const int Key8 = 0x1C;
    public const int Key0 = 0x1D;
    public const int RightBracket = 0x1E;
    public const int LetterO = 0x1F;
    public const int LetterU = 0x20;
    public const int LeftBracket = 0x21;
    public const int LetterI = 0x22;
    public const int LetterP = 0x23;
    /// <summary>
    /// Return (0x24) and Enter (0x4C) are separate keys with separate codes.
    /// </summary>
    public const int Return = 0x24;
    public const int LetterL = 0x25;
    public const int LetterJ = 0x26;
    public const int Quote = 0x27;
    public const int LetterK = 0x28;
    public const int Semicolon = 0x29;
    public const int Backslash = 0x2A;
    public const int Comma = 0x2B;
    public const int Slash = 0x2C;
    public const int LetterN = 0x2D;
    public const int LetterM = 0x2E;
    public const int Period = 0x2F;
    public const int Tab = 0x30;
    public const int Space = 0x31;
    public const int Grave = 0x32;
    /// <summary>
    /// Back (0x33) and Delete (0x75) are distinct codes, and 0x34 has no constant.
    /// </summary>
    public const int Back = 0x33;
    public const int Escape = 0x35;
    /// <summary>
    /// Left and right modifiers have separate codes from 0x36 to 0x3E, which is why the predicates
    /// below test both codes of each pair.
    /// </summary>
    public const int RCommand = 0x36;
    public const int Command = 0x37;
    public const int Shift = 0x38;
    public const int Capital = 0x39;
    public const int Option = 0x3A;
    public const int Control = 0x3B;
    public const int RShift = 0x3C;
    public const int ROption = 0x3D;
    public const int RControl = 0x3E;
    public const int Function = 0x3F;
    /// <summary>
    /// Keypad codes are interleaved with F17 to F20 and the volume keys, so no numeric range maps
    /// to the keypad alone.
    /// </summary>
    public const int F17 = 0x40;
    public const int Decimal = 0x41;
    public const int Multiply = 0x43;
    public const int Add = 0x45;
    public const int Clear = 0x47;
    public const int VolumeUp = 0x48;
    public const int VolumeDown = 0x49;
    public const int VolumeMute = 0x4A;
    public const int Divide = 0x4B;
    public const int Enter = 0x4C;
    public const int Subtract = 0x4E;
    public const int F18 = 0x4F;
    public const int F19 = 0x50;
    public const int NumpadEquals = 0x51;
    /// <summary>
    /// Numpad0 to Numpad7 run contiguously from 0x52 to 0x59, then F20 takes 0x5A before Numpad8 at
    /// 0x5B.
    /// </summary>
    public const int Numpad0 = 0x52;
    public const int Numpad1 = 0x53;
    public const int Numpad2 = 0x54;
    public const int Numpad3 = 0x55;
    public const int Numpad4 = 0x56;
    public const int Numpad5 = 0x57;
    public const int Numpad6 = 0x58;
    public const int Numpad7 = 0x59;
    public const int F20 = 0x5A;
    public const int Numpad8 = 0x5B;
    public const int Numpad9 = 0x5C;
    /// <summary>
    /// Function keys are not in numeric order: F5 is 0x60 while F1 is 0x7A and F2 is 0x78.
    /// </summary>
    public const int F5 = 0x60;
    public const int F6 = 0x61;
    public const int F7 = 0x62;
    public const int F3 = 0x63;
    public const int F8 = 0x64;
    public const int F9 = 0x65;
    public const int F11 = 0x67;
    public const int F13 = 0x69;
    public const int F16 = 0x6A;
    public const int F14 = 0x6B;
    public const int F10 = 0x6D;
    public const int F12 = 0x6F;
    public const int F15 = 0x71;
    public const int Help = 0x72;
    public const int Home = 0x73;
    public const int Prior = 0x74;
    public const int Delete = 0x75;
    public const int F4 = 0x76;
    public const int End = 0x77;
    public const int F2 = 0x78;
    public const int Next = 0x79;
    public const int F1 = 0x7A;
    /// <summary>
    /// The four arrow keys are contiguous from 0x7B to 0x7E.
    /// </summary>
    public const int Left = 0x7B;
    public const int Right = 0x7C;
    public const int Down = 0x7D;
    public const int Up = 0x7E;

    /// <summary>
    /// Only Capital (0x39) counts as the caps lock key.
    /// </summary>
    public static bool IsCapsLockCode(int keyCode)
    {
        return keyCode == MacKbdVCodes.Capital;
    }

    /// <summary>
    /// Either shift key matches, so both 0x38 and 0x3C return true.
    /// </summary>
    public static bool IsShiftCode(int keyCode)
    {
        return keyCode == MacKbdVCodes.Shift || keyCode == MacKbdVCodes.RShift;
    }

    public static bool IsCtrlCode(int keyCode)
    {
        return keyCode == MacKbdVCodes.Control || keyCode == MacKbdVCodes.RControl;
    }

    public static bool IsAltCode(int keyCode)
    {
        return keyCode == MacKbdVCodes.Option || keyCode == MacKbdVCodes.ROption;
    }

    /// <summary>
    /// The pattern is the same as comparing against RCommand (0x36) and Command (0x37) in turn.
    /// </summary>
    public static bool IsCommandCode(int keyCode)
    {
        return keyCode is MacKbdVCodes.RCommand or MacKbdVCodes.Command;
    }

    /// <summary>
    /// Only Function (0x3F) matches; keys with no constant here never do.
    /// </summary>
    public static bool IsFnCode(int keyCode)
    {
        return keyCode == MacKbdVCodes.Function;
    }
}
