using System.Collections.Generic;
using JalvaTor.Framework.util;

namespace JalvaTor.Framework.manager {

    /// <summary>
    /// What a list action needs from the manager of its model.
    /// </summary>
    public interface IModelManager<T> {

        T findModelById(object id);

        T createModel(T model);

        T updateModel(T model);

        void eraseModel(T model);

        Scroller<T> getList(Scroller<T> scroller, ICollection<Expression> expressions, ICollection<SortField> sortFields);
    }
}
