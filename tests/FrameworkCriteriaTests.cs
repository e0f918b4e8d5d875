/*
 * Checks that GoodsManager.getList turns each Expression condition into a row filter and clamps
 * the start row of a Scroller it is given. Exp builds an expression with a single condition.
 * Titles gives the matching titles sorted ascending and joined with commas, so each assertion
 * compares one plain string.
 */
using System.Collections.Generic;
using System.Linq;
using JalvaTor.Brivaria_certificate.manager;
using JalvaTor.Brivaria_certificate.models;
using JalvaTor.Framework.util;
using JalvaTor.Framework.util.enumeration;
using Xunit;

namespace JalvaTor.Brivaria_certificate.Tests {

    /// <summary>
    /// Tests in the "Db" collection share one DbFixture, and xUnit does not run them in parallel
    /// with each other.
    /// </summary>
    [Collection("Db")]
    public class FrameworkCriteriaTests {

        public FrameworkCriteriaTests(DbFixture db) {
            // Every test starts from empty tables, so only the rows it adds itself are counted.
            db.ClearAllTables();
        }

        private static int AddGoods(string title) {
            return GoodsManager.Instance.createModel(new Goods(title)).Id;
        }

        private static string Titles(params Expression[] expressions) {
            var sort = new List<SortField> { new SortField("Title", SortField.Order.Asc) };
            // A null scroller lists every match without paging, and the Title sort makes the
            // joined string independent of insertion order.
            return string.Join(",", GoodsManager.Instance.getList(null, expressions, sort).RetList.Select(g => g.Title));
        }

        private static Expression Exp(Condition condition, string field, object value) {
            return new Expression(condition, field, false, false, null, value);
        }

        [Fact]
        public void EachConditionFiltersAndNullValuesAreSkipped() {
            int apple = AddGoods("apple");
            int apricot = AddGoods("apricot");
            int pineapple = AddGoods("pineapple");

            Assert.Equal("apple", Titles(Exp(Condition.EQUAL_TO, "Title", "apple")));
            Assert.Equal("apricot,pineapple", Titles(Exp(Condition.NOT_EQUAL_TO, "Title", "apple")));
            // LIKE matches anywhere in the value: "ppl" is inside apple and pineapple but not
            // apricot.
            Assert.Equal("apple,pineapple", Titles(Exp(Condition.LIKE, "Title", "ppl")));
            Assert.Equal("apple,apricot", Titles(Exp(Condition.LIKE_START, "Title", "ap")));
            Assert.Equal("apricot", Titles(Exp(Condition.LIKE_END, "Title", "cot")));
            // A value holding % or _ is the pattern as it stands.
            Assert.Equal("apple", Titles(Exp(Condition.LIKE_END, "Title", "_pple")));
            // Ids here grow in insertion order. GE on apricot's Id keeps apricot and pineapple,
            // and LE keeps apple and apricot, so both bounds include the value itself.
            Assert.Equal("apricot,pineapple", Titles(Exp(Condition.GE, "Id", apricot)));
            Assert.Equal("apple,apricot", Titles(Exp(Condition.LE, "Id", apricot)));
            Assert.Equal("apple,pineapple",
                Titles(Exp(Condition.CONTAIN_IN_INTEGER_LIST, "Id", new List<int> { apple, pineapple })));
            Assert.Equal("apple,apricot", Titles(Exp(Condition.CONTAIN_IN_STRING_LIST, "Title", new List<string> { "apple", "apricot", "kiwi" })));
            // A null value drops the expression, so all three rows come back instead of none.
            Assert.Equal("apple,apricot,pineapple", Titles(Exp(Condition.EQUAL_TO, "Title", null)));
        }

        [Fact]
        public void PageStartIsClampedSoTheLastPageStaysFull() {
            for (int i = 0; i < 5; i++)
                AddGoods("g" + i);
            // Five rows, two per page and a start of 4 would leave a page of one. The start is
            // pulled back to 5 - 2 = 3, so the page holds g3 and g4.
            var scroller = new Scroller<Goods> { RowCount = 2, StartPos = 4 };
            var sort = new List<SortField> { new SortField("Title", SortField.Order.Asc) };
            GoodsManager.Instance.getList(scroller, new List<Expression>(), sort);
            Assert.Equal(5, scroller.AllRowCount);
            Assert.Equal(3, scroller.StartPos);
            Assert.Equal(new[] { "g3", "g4" }, scroller.RetList.Select(g => g.Title));

            // With more rows per page than rows in all, the start falls to 0 and all five rows are
            // on the page.
            scroller = new Scroller<Goods> { RowCount = 20, StartPos = 4 };
            GoodsManager.Instance.getList(scroller, new List<Expression>(), sort);
            Assert.Equal(0, scroller.StartPos);
            Assert.Equal(5, scroller.RetList.Count);
        }
    }
}
