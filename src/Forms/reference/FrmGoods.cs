using JalvaTor.Brivaria_certificate.action;
using JalvaTor.Brivaria_certificate.models;

namespace JalvaTor.Brivaria_certificate.Forms.reference
{
    /// <summary>
    /// The goods list. In formMode 0 it is only shown; any other value makes it a picker.
    /// </summary>
    public class FrmGoods : FrmChoose<Goods>
    {
        public FrmGoods(uint formMode) : base(formMode != 0u)
        {
            this.Text = "Справочник товаров";
            AddColumn("Title", "Наименование", 480);

            GoodsListAction action = new GoodsListAction();
            action.sort("Title");
            SetList(action.List, g => g.Title);
        }
    }
}
