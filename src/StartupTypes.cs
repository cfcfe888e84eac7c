namespace RenroVik
{
    /// <summary>
    /// How the server starts: None turns the start-up entry off, Normal asks for the connection,
    /// Minimized skips the connection dialog and starts the main window minimized.
    /// </summary>
    public enum StartupTypes
    {
        None = 0,
        Normal = 1,
        Minimized = 2
    }
}
