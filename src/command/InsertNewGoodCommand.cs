using JalvaTor.Brivaria_certificate.action;

namespace JalvaTor.Brivaria_certificate.command
{
    /// <summary>
    /// Adds a title to the goods reference list. Like GoodsListAction.InsertNew it reports both
    /// outcomes, already there and added, as AppAddNewReferenceElement.
    /// </summary>
    public class InsertNewGoodCommand
    {
        private readonly string title;

        public InsertNewGoodCommand(string title)
        {
            this.title = title;
        }

        public void Execute()
        {
            new GoodsListAction().InsertNew(title);
        }
    }
}
