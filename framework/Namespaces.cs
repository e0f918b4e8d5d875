// Namespaces the application imports that hold nothing it uses; one internal type each keeps
// them in existence.
namespace JalvaTor.Framework.security {
    internal static class NamespaceHolder { }
}

namespace JalvaTor.Framework.util.hibernate {
    internal static class NamespaceHolder { }
}

namespace JalvaTor.Framework.util.logging {
    internal static class NamespaceHolder { }
}

namespace JalvaTor.Framework.dao.hibernate {
    internal static class NamespaceHolder { }
}

namespace JalvaTor.Framework.model.impl {
    internal static class NamespaceHolder { }
}
