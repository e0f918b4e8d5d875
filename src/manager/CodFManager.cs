/*
 * Replaces the whole Fcod reference table and answers existence checks against it. InsertNewData
 * fills the table from a list the caller supplies. UpdateReference fills it from received UTF-8
 * XML that is checked against fcod.xsd. It clears the table through ClearReference, saves each
 * parsed row with createModel, and only then stores the file version in the workstation's
 * ArmFileVersion record. Each public method closes the SessionManager session before it returns,
 * so callers do not have to keep a session open between calls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using NHibernate;
using NHibernate.Criterion;
using JalvaTor.Framework.events.InternetSyncEventArgs;
using JalvaTor.Framework.exception;
using JalvaTor.Framework.manager;
using JalvaTor.Framework.model;
using JalvaTor.Framework.util;
using JalvaTor.Framework.util.hibernate;
using JalvaTor.Framework.util.logging;
using static JalvaTor.Framework.util.xml.PojoClasses;
using JalvaTor.Brivaria_certificate.models;
using JalvaTor.Brivaria_certificate.util.xml;

namespace JalvaTor.Brivaria_certificate.manager
{
    public class CodFManager: OrmModelManager<Fcod>, ICodFManager
    {
        //Singleton
        public static CodFManager Instance
        {
            get
            {
                return Nested.CodFManager;
            }
        }

        public override Type getModelClass()
        {
            return typeof(Fcod);
        }


        /// <summary>
        /// The delete is committed before any insert. If an insert fails, the rollback undoes only
        /// that row's transaction, and rows committed earlier stay.
        /// </summary>
        public void InsertNewData(IList<Fcod> list)
        {
            try
            {
                ISession session = SessionManager.GetSession();
                // This AppException is caught by the general handler below and passed on wrapped
                // under the key error_system.
                if (session == null)
                    throw new AppException("error_database_connection");
                 
                SessionManager.BeginTransaction();
                DeleteAllRows(session);
                SessionManager.CommitTransaction();
                
                // Each row is saved in its own transaction. An empty list leaves the table empty.
                foreach (Fcod obj in list)
                {
                    SessionManager.BeginTransaction();
                    createModelInTransaction(session, obj);
                    SessionManager.CommitTransaction();
                }
                
            }
            catch (Exception e)
            {
                SessionManager.RollbackTransaction();
                throw new AppException("error_system", e);
            }
            finally
            {
                SessionManager.CloseSession();
            }
        }

        /// <summary>
        /// Удаляет все строки без проверки в сессии
        /// </summary>
        private void DeleteAllRows(ISession session)
        {
            // The caller must supply an open session, because the delete and flush run directly on
            // it.
            if (session == null || !session.IsOpen)
                throw new AppException("error_fcod_deleteallrows");
          
            // The query form of Delete loads every Fcod object and deletes each one. Flush then
            // sends the deletes to the database before the caller commits.
            session.Delete("FROM Fcod fc");
            session.Flush();

        }

        /// <summary>
        /// Обновление фсод по данным, полученным с выездного сервера
        /// </summary>
        public void UpdateReference(Arm arm, ReferenceFileRecieveEventArgs e)
        {
            // The whole content is read as UTF-8. Empty content returns at once, leaving the table
            // and the stored version unchanged.
            System.IO.StreamReader sr = new System.IO.StreamReader(e.Content, System.Text.Encoding.UTF8);
            string str = sr.ReadToEnd();

            if (string.IsNullOrEmpty(str))
                return;

            try
            {
                IList<Fcod> list = XmlParser.ParseFcod(str, "fcod.xsd");
                // A parse that yields nothing also leaves the existing rows and version untouched.
                if (list == null || list.Count == 0)
                    return;

                // The clear commits in its own session before the first new row is saved.
                ClearReference();
                foreach (Fcod file in list)
                {
                    try
                    {
                        // A row that fails to save ends the update before the version below is
                        // recorded, so the next synchronization applies the file again.
                        createModel(file);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
                // The version is recorded only after every row has been saved.
                SaveReferenceFileVersion(arm, e.FileVersion); 
            }
            catch (AppParseException exp)
            {
                throw exp;
            }
            catch (AppException exp)
            {
                throw exp;
            }
            catch (Exception exp)
            {
                throw new AppException("error_update_reference_fcod", exp);
            }
        }

        private void SaveReferenceFileVersion(Arm arm, FileVersion fileVersion)
        {
            IArmFileVersionManager manager = ArmFileVersionManager.Instance;
            ArmFileVersion version = manager.GetArmFileVersion(arm, fileVersion.name);
            // If the workstation has no version record for this file name, nothing is recorded and
            // no error is raised.
            if (version == null)
                return;
            try
            {
                // The version arrives as text, so "12" is stored as 12. Non-numeric text throws
                // FormatException, which is wrapped under an error key ending in the file name.
                version.Version = Int32.Parse(fileVersion.version);
                manager.updateModel(version);
            }
            catch (AppException exp)
            {
                throw exp;
            }
            catch (Exception exp)
            {
                throw new AppException("error_save_fileversion_reference_" + fileVersion.name, exp);
            }
        }

        public void ClearReference()
        {
            try
            {
                SessionManager.GetSession();
                SessionManager.BeginTransaction();

                SessionManager.GetSession().Delete("FROM Fcod fcod");
                SessionManager.GetSession().Flush(); 

                SessionManager.CommitTransaction();
            }
            catch (AppException e)
            {
                SessionManager.RollbackTransaction();
                throw e;
            }
            catch (Exception e)
            {
                SessionManager.RollbackTransaction();
                throw new AppException("system_error", e);
            }
            finally
            {
                SessionManager.CloseSession();
            }
        }

        /// <summary>
        /// Ищет по кодам элемент с заданным именем и типом
        /// </summary>
        /// <param name="title"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public bool IsElementByTitleExists(string title, uint type)
        {
            try
            {
                // The title must equal either the Description or the Code, and the Type must match
                // too. A row with Code "A1" therefore counts for title "A1" whatever its
                // Description is.
                long count = SessionManager.GetSession()
                    .CreateQuery("select count(o) from Fcod o where (o.Description=:title or o.Code=:title) and o.Type=:objtype")
                    .SetParameter<string>("title", title)
                    .SetParameter<uint>("objtype", type)
                    .UniqueResult<Int64>();

                return count>0;
            }
            catch (AppException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw new AppException("system_error", e);
            }
            finally
            {
                // The session is closed whether the query succeeds or fails.
                SessionManager.CloseSession();
            }
        }


        class Nested
        {
            internal static readonly CodFManager CodFManager = new CodFManager();
        }

       
    }
}
