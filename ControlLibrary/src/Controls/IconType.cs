namespace ControlLibrary.Controls
{
    /// <summary>
    /// The icon that a dialog, message box or information panel shows.
    /// </summary>
    public enum IconType
    {
        None,
        Warning,
        Information,
        Failure
    }
}
