using System;
using JalvaTor.Framework.util.enumeration;

namespace JalvaTor.Framework.util.attribute {

    /// <summary>
    /// Marks a model property as a search criterion. Each attribute gives one expression of the
    /// list action, keyed by expressionName or, when that is omitted, by the property name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class CriterionElementAttribute : Attribute {
        public Condition value;
        public string expressionName;
    }
}
