namespace EvviNo.IntelligentHub.Modules.Notifications.Contract.Enums
{
    /// <summary>
    /// User actions that intelligenthub may be required to perform.
    /// </summary>
    public enum UserActionKey
    {
        /// <summary>
        /// Declaration order sets the values: OPEN_IN 0, DIRECT 1, USER_INPUT 2.
        /// </summary>
        OPEN_IN,
        DIRECT,
        USER_INPUT
    }
}
