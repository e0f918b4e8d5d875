using JalvaTor.Brivaria_certificate.action;
using JalvaTor.Brivaria_certificate.models;

namespace JalvaTor.Brivaria_certificate.Forms.reference
{
    /// <summary>
    /// The package-type list. In formMode 0 it is only shown; any other value makes it a picker.
    /// </summary>
    public class FrmEcod : FrmChoose<Ecod>
    {
        public FrmEcod(uint formMode) : base(formMode != 0u)
        {
            this.Text = "Справочник видов упаковки";
            AddColumn("Code", "Код", 80);
            AddColumn("Title", "Наименование", 400);

            CodEListAction action = new CodEListAction();
            action.sort("Title");
            SetList(action.List, p => p.Title);
        }
    }
}
