namespace JalvaTor.Framework.model {

    /// <summary>
    /// Base of every stored model.
    /// </summary>
    public class AbstractModel {

        /// <summary>
        /// A short text naming the model; models override it.
        /// </summary>
        public virtual string getDescription() {
            return ToString();
        }

        /// <summary>
        /// A shallow copy of the model: scalar fields are copied, references are shared.
        /// </summary>
        public virtual AbstractModel Clone() {
            return (AbstractModel)MemberwiseClone();
        }
    }
}
