using System.Collections.Generic;

namespace JalvaTor.Framework.util {

    /// <summary>
    /// One page of a list: where it starts, how many rows it holds, and the rows found.
    /// </summary>
    public class Scroller<T> {

        public Scroller() {
            GetAllRowCount = true;
        }

        public IList<T> RetList { get; set; }

        /// <summary>
        /// AllRowCount is refreshed only when this is set; otherwise the count from an earlier
        /// call is used for clamping.
        /// </summary>
        public bool GetAllRowCount { get; set; }

        public int AllRowCount { get; set; }

        public int StartPos { get; set; }

        /// <summary>
        /// A non-positive RowCount means all rows.
        /// </summary>
        public int RowCount { get; set; }

        /// <summary>
        /// StartPos is clamped so the last page stays full: with 95 rows, page size 20 and start
        /// 90, start becomes 75. When there are fewer rows than the page size, start becomes 0.
        /// </summary>
        public void clampStartPos() {
            int rowCount = RowCount <= 0 ? AllRowCount : RowCount;
            if (StartPos > AllRowCount - rowCount)
                StartPos = AllRowCount - rowCount;
            if (StartPos < 0)
                StartPos = 0;
        }
    }
}
