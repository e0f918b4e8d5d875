using JalvaTor.Brivaria_certificate.models;

namespace JalvaTor.Brivaria_certificate.Forms.WysiwygEditor
{
    /// <summary>
    /// A following sheet of the blank: the goods table alone.
    /// </summary>
    public class Page2 : Page
    {
        public Page2(uint formMode, Certificate certificate, int pageNr, FrmWysiwygEditor editor)
            : base(formMode, certificate, pageNr, editor, PAGE_MARGIN)
        {
        }
    }
}
