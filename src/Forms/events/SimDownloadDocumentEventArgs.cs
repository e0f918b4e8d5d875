using System;

namespace JalvaTor.Brivaria_certificate.Forms.events
{
    /// <summary>
    /// Carries the document downloaded from SIM: the XML text of one certificate.
    /// </summary>
    public class SimDownloadDocumentEventArgs : EventArgs
    {
        private string document;

        public string Document
        {
            get { return document; }
        }

        public SimDownloadDocumentEventArgs(string document)
        {
            this.document = document;
        }
    }
}
