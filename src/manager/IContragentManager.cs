namespace JalvaTor.Brivaria_certificate.manager
{
    /// <summary>
    /// Counterparty reference list, rebuilt from the senders of issued certificates.
    /// </summary>
    public interface IContragentManager
    {
        void FillContragentList();
        void Clear();
        bool IsElementByTitleExists(string title);
    }
}
