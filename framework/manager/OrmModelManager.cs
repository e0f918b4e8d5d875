using System;
using System.Collections;
using System.Collections.Generic;
using NHibernate;
using NHibernate.Criterion;
using JalvaTor.Framework.util;
using JalvaTor.Framework.util.enumeration;
using Expression = JalvaTor.Framework.util.Expression;

namespace JalvaTor.Framework.manager {

    /// <summary>
    /// Stores and finds models of one mapped class through the shared NHibernate session.
    /// </summary>
    public abstract class OrmModelManager<T> : IModelManager<T> {

        /// <summary>
        /// Every manager works on the one shared session of NHibernateSessionManager.
        /// </summary>
        protected NHibernateSessionManager SessionManager {
            get { return NHibernateSessionManager.Instance; }
        }

        public abstract Type getModelClass();

        /// <summary>
        /// Returns null when the id is not found.
        /// </summary>
        public T findModelById(object id) {
            return (T)SessionManager.GetSession().Get(getModelClass(), id);
        }

        /// <summary>
        /// Validates, then saves the model as a new row in its own transaction.
        /// </summary>
        public virtual T createModel(T model) {
            validateModel(model, true);
            return runInTransaction(s => s.Save(model), model);
        }

        /// <summary>
        /// The model is attached first and validated inside the transaction: the validation's
        /// queries then see the model itself (not a second copy of its row, which would clash
        /// with a detached model), and a failed validation is rolled back.
        /// </summary>
        public virtual T updateModel(T model) {
            return runInTransaction(s => { s.Update(model); validateModel(model, false); }, model);
        }

        public virtual T updateModelWithoutValidate(T model) {
            return runInTransaction(s => s.Update(model), model);
        }

        public void eraseModel(T model) {
            runInTransaction(s => s.Delete(model), model);
        }

        /// <summary>
        /// Runs one change in its own transaction; the commit flushes it. On failure it is rolled
        /// back and the session closed, because NHibernate cannot go on with a session that
        /// failed.
        /// </summary>
        private T runInTransaction(Action<ISession> change, T model) {
            try {
                SessionManager.BeginTransaction();
                change(SessionManager.GetSession());
                SessionManager.CommitTransaction();
                return model;
            } catch (Exception) {
                SessionManager.RollbackTransaction();
                SessionManager.CloseSession();
                throw;
            }
        }

        /// <summary>
        /// The *InTransaction variants work inside the caller's transaction on the given session
        /// and neither commit nor close it.
        /// </summary>
        public T createModelInTransaction(ISession session, T model) {
            validateModel(model, true);
            session.Save(model);
            return model;
        }

        public T updateModelInTransaction(ISession session, T model) {
            session.Update(model);
            validateModel(model, false);
            return model;
        }

        /// <summary>
        /// Saves without validation.
        /// </summary>
        public T createModelInTransactionQuiet(ISession session, T model) {
            session.Save(model);
            return model;
        }

        /// <summary>
        /// The base has no rules; managers override it and throw AppValidateException.
        /// </summary>
        protected virtual T validateModel(T model, bool isNew) {
            return model;
        }

        /// <summary>
        /// Rows matching every expression, in the order of sortFields. Without a scroller, or with
        /// a non-positive RowCount, all rows are returned; otherwise one page, its start clamped
        /// by the scroller.
        /// </summary>
        public virtual Scroller<T> getList(Scroller<T> scroller, ICollection<Expression> expressions, ICollection<SortField> sortFields) {
            if (scroller == null)
                scroller = new Scroller<T>();
            ICriteria criteria = createCriteria(expressions);
            if (scroller.RowCount > 0) {
                if (scroller.GetAllRowCount)
                    scroller.AllRowCount = createCriteria(expressions).SetProjection(Projections.RowCount()).UniqueResult<int>();
                scroller.clampStartPos();
                criteria.SetFirstResult(scroller.StartPos).SetMaxResults(scroller.RowCount);
            }
            if (sortFields != null) {
                foreach (SortField sort in sortFields)
                    criteria.AddOrder(new Order(sort.FieldName, sort.isAsc()));
            }
            scroller.RetList = criteria.List<T>();
            return scroller;
        }

        private ICriteria createCriteria(ICollection<Expression> expressions) {
            ICriteria criteria = SessionManager.GetSession().CreateCriteria(getModelClass());
            foreach (Expression exp in expressions) {
                if (exp.ExpValue != null)
                    criteria.Add(createCriterion(exp));
            }
            return criteria;
        }

        private static ICriterion createCriterion(Expression exp) {
            string name = exp.FieldName;
            object value = exp.ExpValue;
            switch (exp.FieldCondition) {
                case Condition.NOT_EQUAL_TO:
                    return Restrictions.Not(Restrictions.Eq(name, value));
                case Condition.LIKE:
                    return like(name, value.ToString(), MatchMode.Anywhere);
                case Condition.LIKE_START:
                    return like(name, value.ToString(), MatchMode.Start);
                case Condition.LIKE_END:
                    return like(name, value.ToString(), MatchMode.End);
                case Condition.GE:
                    return Restrictions.Ge(name, value);
                case Condition.LE:
                    return Restrictions.Le(name, value);
                case Condition.CONTAIN_IN_INTEGER_LIST:
                case Condition.CONTAIN_IN_STRING_LIST:
                    return Restrictions.In(name, (ICollection)value);
                default:
                    return Restrictions.Eq(name, value);
            }
        }

        /// <summary>
        /// A value that already holds % or _ is the pattern as it stands.
        /// </summary>
        private static ICriterion like(string name, string value, MatchMode mode) {
            return Restrictions.Like(name, value, value.IndexOfAny(new[] { '%', '_' }) >= 0 ? MatchMode.Exact : mode);
        }
    }
}
