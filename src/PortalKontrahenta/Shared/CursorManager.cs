using System;

using System.Linq;
using System.Timers;
using PortalKontrahenta.Shared;

namespace PortalKontrahenta.Shared
{
    /// <summary>
    /// A timed cursor reverts to unset on a one-shot timer. An untimed cursor stays until the next
    /// SetCursor call.
    /// </summary>
    public class CursorManager : ICursorManager
    {
        /// <summary>
        /// Manages the cursor for an html page
        /// </summary>
        /// <remarks>Holds the cursor string to apply to the style.cursor attribute of the body html tag of a page.  Informs the layout component and individual pages of cursor changes via the StateHasChanged event of Blazor so the page can be updated</remarks>


        private string _CurrentCursor = null;

        public event EventHandler StateHasChanged;

        /// <summary>
        /// AutoReset false makes each Start fire Elapsed once, so a timed cursor is cleared once
        /// rather than repeatedly.
        /// </summary>
        private System.Timers.Timer _timeoutTimer = new System.Timers.Timer() { AutoReset = false, Enabled = false };

        public CursorManager()
        {
            _timeoutTimer.Elapsed += new ElapsedEventHandler(_timer_Elapsed);
        }

        /// <summary>
        /// Elapsed is raised on a thread-pool thread, not the renderer's, so subscribers must
        /// marshal before rendering.
        /// </summary>
        private void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _CurrentCursor = null;
            _timeoutTimer.Stop();
            StateHasChanged?.Invoke(this, EventArgs.Empty);

        }


        /// <summary>
        /// The currently set cursor
        /// </summary>
        /// <returns>Style.cursor string</returns>
        public string CurrentCursor { get { return _CurrentCursor; } }


        /// <summary>
        /// Set the cursor to use with automatic time out after a certain amount of time
        /// </summary>
        /// <param name="cursorType">Type of cursor to use from the available list</param>
        /// <param name="millisTimeout">Timeout in milliseconds</param>
        public void SetCursor(CursorType cursorType, int millisTimeout)
        {
            // This cancels a countdown from an earlier call, so only the latest timeout clears the
            // cursor.
            if (_timeoutTimer.Enabled == true)
            {
                _timeoutTimer.Stop();
            }

            // Interval must be greater than zero. Timer throws ArgumentException for zero or
            // negative values.
            _timeoutTimer.Interval = millisTimeout;
            setCurrentCursorString(cursorType);
            StateHasChanged?.Invoke(this, EventArgs.Empty);
            _timeoutTimer.Start();
        }


        /// <summary>
        /// Set the cursor to use with no timeout
        /// </summary>
        /// <param name="cursorType">Type of cursor to use from the available list</param>
        public void SetCursor(CursorType cursorType)
        {
            // Stopping cancels a pending timeout from a timed call, so it cannot clear this cursor
            // later.
            _timeoutTimer.Stop();
            setCurrentCursorString(cursorType);
            StateHasChanged?.Invoke(this, EventArgs.Empty);
        }


        /// <summary>
        /// Values map to CSS cursor keywords. Null means no inline cursor, and unrecognised enum
        /// values fall back to null.
        /// </summary>
        private void setCurrentCursorString(CursorType type)
        {
            switch (type)
            {
                case CursorType.Unset:
                    _CurrentCursor = null;
                    break;
                case CursorType.Wait:
                    _CurrentCursor = "wait";
                    break;
                case CursorType.Progress:
                    _CurrentCursor = "progress";
                    break;
                default:
                    _CurrentCursor = null;
                    break;
            }
        }
    }
}
