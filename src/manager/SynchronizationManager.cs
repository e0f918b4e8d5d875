using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using JalvaTor.Brivaria_certificate.models;
using JalvaTor.Brivaria_certificate.util.xml;
using JalvaTor.Framework.events.InternetSyncEventArgs;
using JalvaTor.Framework.exception;
using JalvaTor.Framework.manager;
using JalvaTor.Framework.model;

namespace JalvaTor.Brivaria_certificate.manager {

    /// <summary>
    /// Exchanges data with the central office over HTTP, at the CentralOfficeUrl address of
    /// app.config. A refused request or an unreachable office is thrown as AppSyncException, so
    /// callers save nothing after a failed sync.
    /// </summary>
    public class SynchronizationManager {

        private Arm arm;
        private string officeUrl = ConfigurationManager.AppSettings["CentralOfficeUrl"];

        public SynchronizationManager(Arm arm) {
            this.arm = arm;
        }

        /// <summary>
        /// Sends the certificates in one package: the header fields as attributes, the workstation
        /// info as an "arm" element, then each certificate as a "row" element. The change number
        /// the office answers with is kept as the arm's last sync record.
        /// </summary>
        public void DoSyncCertificate(IList<Certificate> certificates) {
            PojoClasses.ArmInfo armInfo = new PojoClasses.ArmInfo(arm);
            PojoClasses.CertificatePackage package = new PojoClasses.CertificatePackage() {
                program = Program.GetApplicationName(),
                programVersion = Program.GetArmVersion(),
                programFullVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                belmevelNr = arm.Belmevel.Idx,
                armNr = arm.Idx,
                dateOfCreate = DateTime.Now,
                lastKnownChange = armInfo.lastKnownChange,
                certificates = certificates
            };

            MemoryStream stream = new MemoryStream();
            XmlSerializerNamespaces noNamespaces = new XmlSerializerNamespaces();
            noNamespaces.Add("", "");
            using (XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings() { Encoding = new UTF8Encoding(false) })) {
                writer.WriteStartElement("package");
                writer.WriteAttributeString("program", package.program);
                writer.WriteAttributeString("programVersion", package.programVersion);
                writer.WriteAttributeString("programFullVersion", package.programFullVersion);
                writer.WriteAttributeString("belmevelNr", package.belmevelNr.ToString());
                writer.WriteAttributeString("armNr", package.armNr.ToString());
                writer.WriteAttributeString("dateOfCreate", package.dateOfCreate.Value.ToString("dd.MM.yyyy HH:mm:ss"));
                writer.WriteAttributeString("lastKnownChange", package.lastKnownChange.ToString());
                new XmlSerializer(typeof(PojoClasses.ArmInfo)).Serialize(writer, armInfo, noNamespaces);
                XmlSerializer certificateSerializer = new XmlSerializer(typeof(Certificate));
                foreach (Certificate certificate in package.certificates) {
                    certificateSerializer.Serialize(writer, certificate, noNamespaces);
                }
                writer.WriteEndElement();
            }

            string changeId;
            try {
                using (WebClient client = new WebClient()) {
                    changeId = Encoding.UTF8.GetString(client.UploadData(officeUrl + "certificates", stream.ToArray()));
                }
            } catch (WebException ex) {
                // The callers have already changed the certificates in the shared session; closing
                // it keeps a later commit from saving what the office did not accept.
                NHibernateSessionManager.Instance.CloseSession();
                throw new AppSyncException(ex.Status == WebExceptionStatus.ProtocolError ? "error_sync_refused" : "error_sync_connection", ex);
            }
            new ArmSyncInfoManager().createModel(new ArmSyncInfo() { Arm = arm, LastChangeId = Int32.Parse(changeId), SyncDate = DateTime.Now });
        }

        /// <summary>
        /// Fetches the package-type (ecod) and criteria (fcod) reference files and applies each
        /// one whose version at the office is newer than the version recorded for this arm.
        /// </summary>
        public void DoReceiveReferences() {
            ReceiveReference("ecod", CodEManager.Instance.UpdateReference);
            ReceiveReference("fcod", CodFManager.Instance.UpdateReference);
        }

        private void ReceiveReference(string name, Action<Arm, ReferenceFileRecieveEventArgs> updateReference) {
            byte[] content;
            string version;
            try {
                using (WebClient client = new WebClient()) {
                    content = client.DownloadData(officeUrl + "reference/" + name);
                    version = client.ResponseHeaders["X-Version"];
                }
            } catch (WebException ex) {
                throw new AppSyncException(ex.Status == WebExceptionStatus.ProtocolError ? "error_sync_refused" : "error_sync_connection", ex);
            }
            ArmFileVersion known = ArmFileVersionManager.Instance.GetArmFileVersion(arm, name);
            if (known != null && known.Version >= Int32.Parse(version)) {
                return;
            }
            PojoClasses.FileVersion fileVersion = new PojoClasses.FileVersion() { name = name, version = version };
            updateReference(arm, new ReferenceFileRecieveEventArgs(fileVersion, new MemoryStream(content)));
        }
    }
}
