using JalvaTor.Framework.util.enumeration;

namespace JalvaTor.Framework.util {

    /// <summary>
    /// One search criterion: a property, how it is compared, and the value. A null value adds no
    /// condition.
    /// </summary>
    public class Expression {

        /// <summary>
        /// The two flags and the fifth argument are kept for the callers' signature (they pass
        /// false, false, null); the criteria are built from the condition, field and value only.
        /// </summary>
        public Expression(Condition fieldCondition, string fieldName, bool flag1, bool flag2, object arg, object expValue) {
            FieldCondition = fieldCondition;
            FieldName = fieldName;
            ExpValue = expValue;
        }

        public Condition FieldCondition { get; private set; }

        public string FieldName { get; private set; }

        public object ExpValue { get; set; }
    }
}
