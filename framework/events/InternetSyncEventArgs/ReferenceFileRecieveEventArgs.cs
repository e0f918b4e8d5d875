using System;
using System.IO;
using JalvaTor.Framework.util.xml;

namespace JalvaTor.Framework.events.InternetSyncEventArgs {
    /// <summary>
    /// A reference file received from the central office: its name and version, and its content
    /// as a UTF-8 stream.
    /// </summary>
    public class ReferenceFileRecieveEventArgs : EventArgs {
        public ReferenceFileRecieveEventArgs(PojoClasses.FileVersion fileVersion, Stream content) {
            FileVersion = fileVersion;
            Content = content;
        }

        public PojoClasses.FileVersion FileVersion { get; private set; }

        public Stream Content { get; private set; }
    }
}
