/*
 * Fills the shared list form with Fcod rows whose Type equals the given type, sorted by code. The
 * filter searches the code and the description together.
 */
using System.Collections.Generic;
using JalvaTor.Brivaria_certificate.manager;
using JalvaTor.Brivaria_certificate.models;
using JalvaTor.Framework.util;
using JalvaTor.Framework.util.enumeration;

namespace JalvaTor.Brivaria_certificate.Forms.reference
{
    /// <summary>
    /// Picks a row of one Fcod type: 2 lists the service marks, 3 the origin criteria.
    /// </summary>
    public class FrmChooseFcod : FrmChoose<Fcod>
    {
        public FrmChooseFcod(uint type) : base(true)
        {
            this.Text = type == 2u ? "Служебные отметки" : "Критерии происхождения";
            AddColumn("Code", "Код", 100);
            AddColumn("Description", "Описание", 380);

            // The rows are read once here and are not refreshed while the form is open.
            IList<Fcod> list = CodFManager.Instance.getList(null,
                new List<Expression>() { new Expression(Condition.EQUALS, "Type", false, false, null, type) },
                new List<SortField>() { new SortField("Code", SortField.Order.Asc) }).RetList;
            // Joining code and description lets a typed code or a word of the description match
            // the same row.
            SetList(list, f => f.Code + " " + f.Description);
        }
    }
}
