namespace JalvaTor.Brivaria_certificate.util.settings
{
    /// <summary>
    /// The workstation settings are read through util.helper.ArmSettingsHelper; nothing of its
    /// own lives here yet.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}
