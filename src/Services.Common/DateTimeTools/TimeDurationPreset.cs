/*
 * Serializable duration presets whose values start at 2, so the default 0 matches no member.
 */
using System;

namespace Services.Common.DateTimeTools
{
    [Serializable]
    public enum TimeDurationPreset
    {
        Day = 2,
        Week = 3,
        Month = 4
    }
}
