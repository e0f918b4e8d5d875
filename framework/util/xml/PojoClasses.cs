using System;

namespace JalvaTor.Framework.util.xml {
    /// <summary>
    /// Plain data classes exchanged with files and the central office; the application derives
    /// its own set from this class.
    /// </summary>
    public class PojoClasses {

        /// <summary>
        /// The contents of the workstation's key file.
        /// </summary>
        public class IcodInfo {
            public string sertType;
            public int belmevelNr;
            public string belmevelName;
            public int armNr;
            public DateTime keyExpiration;
        }

        /// <summary>
        /// A reference file name with its version; the version is an integer written as text.
        /// </summary>
        public class FileVersion {
            public string name;
            public string version;
        }
    }
}
