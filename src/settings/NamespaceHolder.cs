namespace JalvaTor.Brivaria_certificate.settings
{
    /// <summary>
    /// The program's settings are the framework's AppSettings and the workstation's ArmSettings;
    /// nothing of its own lives here yet.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}
