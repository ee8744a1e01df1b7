namespace EvviNo.IntelligentHub.App.WinUI.Helper
{
    /// <summary>
    /// Values 0 to 10 equal the Win32 ShowWindow show-command constants, so casting to int yields
    /// the native value. Renumbering these members changes the command sent.
    /// </summary>
    internal enum WindowMode
    {
        /// <summary>
        /// Hides the window and activates another window.
        /// </summary>
        SW_HIDE = 0,

        /// <summary>
        /// Activates and displays a window. If the window is minimized, maximized, or arranged,
        /// the system restores it to its original size and position. An application should specify this flag when displaying the window for the first time.
        /// </summary>
        SW_NORMAL = 1,

        /// <summary>
        /// Activates the window and displays it as a minimized window.
        /// </summary>
        SW_SHOWMINIMIZED = 2,

        /// <summary>
        /// Activates the window and displays it as a maximized window.
        /// </summary>
        SW_MAXIMIZED = 3,

        /// <summary>
        /// Displays a window in its most recent size and position. This value is similar to
        /// the SW_SHOW mode, except that the window is not activated.
        /// </summary>
        SW_SHOWNOACTIVATE = 4,

        /// <summary>
        /// Activates the window and displays it in its current size and position.
        /// </summary>
        SW_SHOW = 5,

        /// <summary>
        /// Minimizes the specified window and activates the next top-level window in the Z order.
        /// </summary>
        SW_MINIMIZE = 6,

        /// <summary>
        /// Displays the window as a minimized window. This value is similar to the
        /// SW_SHOWMINIMIZED value, except the window is not activated.
        /// </summary>
        SW_SHOWMINNOACTIVE = 7,

        /// <summary>
        /// Displays the window in its current size and position. This value is similar to the
        /// SW_SHOW value, except that the window is not activated.
        /// </summary>
        SW_SHOWNA = 8,

        /// <summary>
        /// Activates and displays the window. If the window is minimized, maximized, or arranged,
        /// the system restores it to its original size and position. An application should specify this flag when restoring a minimized window.
        /// </summary>
        SW_RESTORE = 9,

        /// <summary>
        /// Sets the show state based on the value specified by the program that started the application.
        /// </summary>
        SW_SHOWDEFAULT = 10,
    }
}
