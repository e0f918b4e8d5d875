namespace JalvaTor.Brivaria_certificate.manager
{
    /// <summary>
    /// Goods reference list, rebuilt from the item titles of issued certificates.
    /// </summary>
    public interface IGoodsManager
    {
        void FillGoods();
        void Clear();
        bool IsElementByTitleExists(string title);
    }
}
