using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JalvaTor.Framework.manager;
using JalvaTor.Framework.util;
using JalvaTor.Framework.util.attribute;

namespace JalvaTor.Framework.action {

    /// <summary>
    /// A list of models with its search expressions, sort and current model. The expressions come
    /// from the model's CriterionElement attributes and keep their values between searches.
    /// </summary>
    public abstract class AbstractModelListAction<T> {

        protected T model;
        protected IList<T> list;
        protected Scroller<T> scroller = new Scroller<T>();
        protected IDictionary<string, Expression> expressions = new Dictionary<string, Expression>();
        protected ICollection<SortField> sortFields = new List<SortField>();

        protected AbstractModelListAction() {
            model = getNewModel();
            setDefaultExpressions();
        }

        public abstract T getNewModel();

        protected abstract IModelManager<T> getModelManager();

        /// <summary>
        /// One expression per CriterionElement attribute, keyed by its expressionName or the
        /// property name, on the property, with no value.
        /// </summary>
        protected virtual void setDefaultExpressions() {
            expressions.Clear();
            foreach (PropertyInfo property in typeof(T).GetProperties()) {
                foreach (CriterionElementAttribute criterion in property.GetCustomAttributes(typeof(CriterionElementAttribute), true)) {
                    expressions[criterion.expressionName ?? property.Name] =
                        new Expression(criterion.value, property.Name, false, false, null, null);
                }
            }
        }

        public Expression getExpression(string name) {
            return expressions[name];
        }

        /// <summary>
        /// clear drops the other sort entries first; add puts the field in with the given order
        /// (without it the field is only taken out).
        /// </summary>
        protected void setSort(string fieldName, bool clear, bool add, SortField.Order order) {
            if (clear)
                sortFields.Clear();
            else
                sortFields.Remove(getSortField(fieldName));
            if (add)
                sortFields.Add(new SortField(fieldName, order));
        }

        /// <summary>
        /// Null when the list is not sorted by this field.
        /// </summary>
        public SortField getSortField(string fieldName) {
            return sortFields.FirstOrDefault(s => s.FieldName == fieldName);
        }

        /// <summary>
        /// Sorts by this field alone, ascending first and then turning the direction on each
        /// call, and reloads the list.
        /// </summary>
        public void sort(string fieldName) {
            SortField current = getSortField(fieldName);
            setSort(fieldName, true, true, current != null && current.isAsc() ? SortField.Order.DESC : SortField.Order.Asc);
            updateList();
        }

        public void find() {
            updateList();
        }

        /// <summary>
        /// Loads the page of the scroller with the current expressions and sort.
        /// </summary>
        protected virtual IList<T> updateList() {
            scroller = getModelManager().getList(scroller, expressions.Values, sortFields);
            list = scroller.RetList;
            return list;
        }

        public IList<T> List {
            get { return list; }
        }

        public T getModel() {
            return model;
        }

        public void setModel(T model) {
            this.model = model;
        }

        /// <summary>
        /// The current model becomes the one stored under this id, or null when there is none.
        /// </summary>
        public void setModelById(object id) {
            model = getModelManager().findModelById(id);
        }

        public void createModel() {
            model = getModelManager().createModel(model);
        }

        public void updateModel() {
            model = getModelManager().updateModel(model);
        }

        public void eraseModel() {
            getModelManager().eraseModel(model);
        }
    }
}
