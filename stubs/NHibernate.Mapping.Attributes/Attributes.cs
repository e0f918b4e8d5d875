// Stand-in for the NHibernate.Mapping.Attributes library, which no registry serves: the mapping
// attributes the models use, each writing its hbm.xml element (read by HbmSerializer).
using System;
using System.Xml.Linq;

namespace NHibernate.Mapping.Attributes
{
    /// <summary>
    /// Only Extra exists in this stub, while the library's CollectionLazy also has True and False.
    /// Because Extra is the only value, every bag here writes lazy="extra", whether or not Lazy is
    /// set.
    /// </summary>
    public enum CollectionLazy { Extra }

    /// <summary>
    /// Only Join exists in this stub; the library's FetchMode also offers Select.
    /// </summary>
    public enum FetchMode { Join }

    /// <summary>
    /// Maps a class (NameType) to a table.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ClassAttribute : Attribute
    {
        public string Table { get; set; }
        public Type NameType { get; set; }
        public bool Lazy { get; set; }
    }

    /// <summary>
    /// Base of the member attributes. Position orders the attributes of one member: the first
    /// gives the member's element, the others become its child elements.
    /// </summary>
    public abstract class BaseAttribute : Attribute
    {
        internal static readonly XNamespace Ns = "urn:nhibernate-mapping-2.2";

        protected BaseAttribute(int position)
        {
            Position = position;
        }

        public int Position { get; }

        internal abstract XElement ToXml(string memberName);

        // A null value writes no attribute (XElement skips null content).
        internal static XAttribute Attr(string name, object value)
        {
            return value == null ? null : new XAttribute(name, value);
        }

        // Full assembly-qualified names, so that classes of several assemblies map.
        internal static string TypeName(Type type)
        {
            return type.AssemblyQualifiedName;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class IdAttribute : BaseAttribute
    {
        public IdAttribute(int position) : base(position) { }

        public string Name { get; set; }
        public string Column { get; set; }
        public Type TypeType { get; set; }

        internal override XElement ToXml(string memberName)
        {
            return new XElement(Ns + "id", Attr("name", Name), Attr("column", Column), Attr("type", TypeName(TypeType)));
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class GeneratorAttribute : BaseAttribute
    {
        public GeneratorAttribute(int position) : base(position) { }

        public string Class { get; set; }

        internal override XElement ToXml(string memberName)
        {
            return new XElement(Ns + "generator", Attr("class", Class));
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyAttribute : BaseAttribute
    {
        public PropertyAttribute() : base(0) { }
        public PropertyAttribute(int position) : base(position) { }

        public string Column { get; set; }
        public int Length { get; set; }

        internal override XElement ToXml(string memberName)
        {
            return new XElement(Ns + "property", Attr("name", memberName), Attr("column", Column),
                Attr("length", Length > 0 ? (object)Length : null));
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class ManyToOneAttribute : BaseAttribute
    {
        private FetchMode? fetch;

        public ManyToOneAttribute() : base(0) { }

        public Type ClassType { get; set; }
        public string Column { get; set; }
        public bool NotNull { get; set; }
        public FetchMode Fetch { get { return fetch.GetValueOrDefault(); } set { fetch = value; } }

        internal override XElement ToXml(string memberName)
        {
            return new XElement(Ns + "many-to-one", Attr("name", memberName), Attr("class", TypeName(ClassType)),
                Attr("column", Column), Attr("not-null", NotNull ? (object)true : null),
                Attr("fetch", fetch == null ? null : fetch.ToString().ToLowerInvariant()));
        }
    }

    /// <summary>
    /// A bag; its Key and OneToMany come as children, ordered by their positions.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class BagAttribute : BaseAttribute
    {
        public BagAttribute() : base(0) { }

        public bool Generic { get; set; }
        public string Cascade { get; set; }
        public bool Inverse { get; set; }
        public CollectionLazy Lazy { get; set; }
        public string OrderBy { get; set; }

        internal override XElement ToXml(string memberName)
        {
            return new XElement(Ns + "bag", Attr("name", memberName), Attr("generic", Generic ? (object)true : null),
                Attr("cascade", Cascade), Attr("inverse", Inverse ? (object)true : null),
                Attr("lazy", Lazy.ToString().ToLowerInvariant()), Attr("order-by", OrderBy));
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class KeyAttribute : BaseAttribute
    {
        public KeyAttribute(int position) : base(position) { }

        public string Column { get; set; }

        internal override XElement ToXml(string memberName)
        {
            return new XElement(Ns + "key", Attr("column", Column));
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class OneToManyAttribute : BaseAttribute
    {
        public OneToManyAttribute(int position) : base(position) { }

        public Type ClassType { get; set; }

        internal override XElement ToXml(string memberName)
        {
            return new XElement(Ns + "one-to-many", Attr("class", TypeName(ClassType)));
        }
    }
}
