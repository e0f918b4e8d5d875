/*
 * Keeps the Ecod reference table, a list of titled codes, in the database through NHibernate
 * sessions handed out by SessionManager. Rows are replaced wholesale: both InsertNewData and
 * UpdateReference clear the table before writing the new rows. UpdateReference reads a reference
 * file delivered during synchronization, parses it against an XSD, refills the table and then
 * records the file's version for the arm. One shared instance is reached through Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JalvaTor.Brivaria_certificate.models;
using JalvaTor.Brivaria_certificate.util.xml;
using NHibernate;
using JalvaTor.Framework.exception;
using JalvaTor.Framework.manager;
using JalvaTor.Framework.model;
using JalvaTor.Framework.events.InternetSyncEventArgs;
using JalvaTor.Framework.util.xml;
using System.IO;

namespace JalvaTor.Brivaria_certificate.manager
{
    public class CodEManager : OrmModelManager<Ecod>, ICodEManager
    {
        public static CodEManager Instance {
            get { return Nested.CodEManager; }
        }

        /// <summary>
        /// The nested class defers building the single instance until Instance is first read.
        /// </summary>
        private class Nested {
            internal static readonly CodEManager CodEManager = new CodEManager();
        }

        public override Type getModelClass()
        {
            return typeof(Ecod);
        }

        public void InsertNewData(IList<Ecod> list)
        {
            try {
                ISession session = SessionManager.GetSession();
                if (session == null) {
                    throw new AppException("error_database_connection");
                }
                // The delete runs and commits in its own transaction before any insert starts.
                SessionManager.BeginTransaction();
                DeleteAllRows(session);
                SessionManager.CommitTransaction();

                // Each row is committed separately, so when a later row fails, the rows before it
                // stay saved; the rollback only undoes the transaction still open.
                foreach (Ecod e in list) {
                    SessionManager.BeginTransaction();
                    createModelInTransaction(session, e);
                    SessionManager.CommitTransaction();
                }
            } catch (Exception ex) {
                SessionManager.RollbackTransaction();
                throw new AppException("error_system", ex);
            } finally {
                // The session is closed on success and on failure alike.
                SessionManager.CloseSession();
            }
        }

        private void DeleteAllRows(NHibernate.ISession session)
        {
            if (session == null || !session.IsOpen)
            {
                throw new AppException("error_ecod_deleteallrows");
            }
            // HQL delete of every Ecod row, flushed at once so the deletes reach the database
            // before the caller commits.
            session.Delete("FROM Ecod ec");
            session.Flush();
        }

        public void UpdateReference(Arm arm, ReferenceFileRecieveEventArgs e) {
            StreamReader reader = new StreamReader(e.Content, System.Text.UTF8Encoding.UTF8);
            string content = reader.ReadToEnd();
            // An empty file changes nothing: the table and the stored version stay as they were.
            if (string.IsNullOrEmpty(content)) {
                return;
            }

            try
            {
                IList<Ecod> ecodList = JalvaTor.Brivaria_certificate.util.xml.XmlParser.ParseEcod(content, "ecod.xsd");
                // A file with no Ecod entries also leaves the existing rows in place, so the table
                // is never emptied by such a file.
                if (ecodList == null || ecodList.Count == 0) {
                    return;
                }
                // Clearing commits in its own transaction, so once it returns, a failed insert
                // below leaves the table partly filled until the next run.
                ClearReference();
                foreach (Ecod ecod in ecodList) {
                    try {
                        // A row that fails to save ends the update before the file version is
                        // recorded, so the next synchronization applies the file again.
                        createModel(ecod);
                    } catch (Exception) {
                        throw;
                    }
                }
                SaveReferenceFileVersion(arm, e.FileVersion);
            }
            catch (AppParseException ape)
            {
                throw ape;
            }
            catch (AppException ae)
            {
                throw ae;
            }
            catch (Exception ex)
            {
                // Framework exceptions pass through unchanged; anything else is wrapped under the
                // error_update_reference_ecod key.
                throw new AppException("error_update_reference_ecod", ex);
            }
        }

        private void SaveReferenceFileVersion(Arm arm, JalvaTor.Framework.util.xml.PojoClasses.FileVersion fileVersion)
        {
            var fileVersionMgr = ArmFileVersionManager.Instance;
            var armFileVersion = fileVersionMgr.GetArmFileVersion(arm, fileVersion.name);
            // With no version record for this arm and file name, nothing is stored and no error is
            // raised.
            if (armFileVersion == null) return;
            try
            {
                // The version arrives as text; a non-numeric value fails Int32.Parse and surfaces
                // as an AppException whose key ends with the file name.
                armFileVersion.Version = Int32.Parse(fileVersion.version);
                ((IModelManager<ArmFileVersion>)fileVersionMgr).updateModel(armFileVersion);
            }
            catch (AppException ae)
            {
                throw ae;
            }
            catch (Exception ex)
            {
                throw new AppException("error_save_fileversion_reference_" + fileVersion.name, ex);
            }
        }

        public void ClearReference()
        {
            try
            {
                ISession session = SessionManager.GetSession();
                SessionManager.BeginTransaction();
                SessionManager.GetSession().Delete("FROM Ecod ecod");
                SessionManager.GetSession().Flush();
                SessionManager.CommitTransaction();
            }
            catch (AppException ae)
            {
                SessionManager.RollbackTransaction();
                throw ae;
            }
            catch (Exception ex)
            {
                SessionManager.RollbackTransaction();
                throw new AppException("system_error", ex);
            }
            finally
            {
                SessionManager.CloseSession();
            }
        }

        /// <summary>
        /// Antud ccd e on olemas andmebaasis
        /// </summary>
        public bool IsElementByTitleExists(string title)
        {
            // Counts rows whose title equals the argument exactly; true means at least one.
            try
            {
                var session = SessionManager.GetSession();
                var query = session.CreateQuery("select count(o) from Ecod o where o.Title=:title");
                   query.SetParameter<string>("title", title);
                var elementCount = query.UniqueResult<long>();
                return elementCount > 0;
            }
            catch (AppException ae)
            {
                throw ae;
            }
            catch (Exception e)
            {
                throw new AppException("system_error", e);
            }
        }
    }
}
