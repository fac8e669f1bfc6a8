namespace MIBImport_WPFUI
{
    /// <summary>
    /// The level of a status bar message; the views pass it as an int.
    /// </summary>
    public enum Status
    {
        none = -1,
        normal = 0,
        info = 1,
        warning = 2,
        error = 3
    }

    /// <summary>
    /// The state of an import or change, passed to the status bar as its Status level.
    /// </summary>
    public enum ImportEventStatus
    {
        None = Status.none,
        Successfull = Status.normal,
        Running = Status.info
    }
}
