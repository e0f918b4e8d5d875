namespace JalvaTor.Framework.util {

    /// <summary>
    /// One sort entry of a list: the property name and its direction.
    /// </summary>
    public class SortField {

        /// <summary>
        /// The names are also written into SQL ORDER BY clauses as they stand.
        /// </summary>
        public enum Order {
            Asc,
            DESC
        }

        public SortField(string fieldName, Order orders) {
            FieldName = fieldName;
            Orders = orders;
        }

        public string FieldName { get; private set; }

        public Order Orders { get; private set; }

        public bool isAsc() {
            return Orders == Order.Asc;
        }
    }
}
