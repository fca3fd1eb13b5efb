/*
 * Modifier keys as bit flags, combined with OR, e.g. Control | Shift = 6.
 */
using System;

namespace DesktopManager.Utilities
{
    [Flags]
    public enum CustomModifierKeys : uint
    {
        Alt = 1,
        Control = 2,
        Shift = 4,
        Win = 8
    }
}
