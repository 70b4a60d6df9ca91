/*
 * Contract for a shared cursor state: callers set a CursorType, with or without a timeout, and
 * listeners of StateHasChanged read CurrentCursor to redraw.
 */
using System;

namespace PortalKontrahenta.Shared
{
    public enum CursorType
    {
        Unset,
        Wait,
        Progress
    }

    public interface ICursorManager
    {
        string CurrentCursor { get; }
        event EventHandler StateHasChanged;
        void SetCursor(CursorType cursorType, int timeout);
        void SetCursor(CursorType cursorType);
    }
}
