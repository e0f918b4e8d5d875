namespace JalvaTor.Framework.util {
    /// <summary>
    /// Gives the localized text for a resource key; the application registers its implementation
    /// in GlobalContextService.
    /// </summary>
    public interface IGlobalResourceManager {
        string GetString(string alias);
    }
}
