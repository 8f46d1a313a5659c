/*
 * Modifier and state bits carried by an input event, held in a ulong and combined with OR. Test a
 * single modifier with (flags & FlagMaskShift) != 0, because several bits can be set at once.
 */
using System;

namespace GalroLio.MacOsApi.CoreGraphics
{
    [Flags]
    public enum CGEventFlags : ulong
    {
        /// <summary>
        /// FlagWheel sits apart from the modifier mask bits.
        /// </summary>
        FlagWheel				= 0x20000000,
		FlagMaskAlphaShift	    = 0x00010000,		
		FlagMaskShift			= 0x00020000,		
		FlagMaskControl		    = 0x00040000,
		FlagMaskAlternate		= 0x00080000,
		FlagMaskCommand		    = 0x00100000,
		FlagMaskHelp		 	= 0x00400000,		
		FlagMaskSecondaryFn	    = 0x00800000,		
		FlagMaskNumericPad		= 0x00200000,		
		FlagMaskNonCoalesced	= 0x00000100,		
    }
}
