using System;
using System.Collections.Generic;
using System.Linq;
using JalvaTor.Brivaria_certificate.action;
using JalvaTor.Brivaria_certificate.manager;
using JalvaTor.Brivaria_certificate.models;
using JalvaTor.Framework.manager;
using JalvaTor.Framework.model;
using JalvaTor.Framework.service;
using JalvaTor.Framework.util;
using JalvaTor.Framework.util.enumeration;
using Xunit;
using static JalvaTor.Brivaria_certificate.Tests.CertificateManagerTests;
using static JalvaTor.Framework.util.xml.PojoClasses;

namespace JalvaTor.Brivaria_certificate.Tests {

    [Collection("Db")]
    public class CertificateDTOListActionTests {

        private readonly Arm arm;
        private readonly Arm otherArm;

        public CertificateDTOListActionTests(DbFixture db) {
            db.ClearAllTables();
            StarterManager starter = new StarterManager();
            arm = starter.AddNewArm(new IcodInfo { belmevelNr = 7, armNr = 2 }, "1.0");
            otherArm = starter.AddNewArm(new IcodInfo { belmevelNr = 7, armNr = 3 }, "1.0");
            GlobalContextService.SetCurrentArm(arm);
        }

        /// <summary>
        /// Saves a certificate of the arm created at the given time, with its search row.
        /// </summary>
        private Certificate Add(Arm arm, int nr, DateTime created, string sender, params string[] titles) {
            Certificate cert = NewCert(arm, nr, CertificateStatus.issued, titles);
            cert.Created = created;
            cert.Sender = sender;
            Raw(cert);
            Raw(new CertificateSearch(cert.Id, string.Join(" ", titles)));
            return cert;
        }

        private static string Refs(CertificateDTOListAction action) {
            action.find();
            return string.Join(",", action.List.Select(c => c.ReferenceNo.Substring(4)));
        }

        [Fact]
        public void ListsThePostOfThisArmNewestFirstWithinThreeYears() {
            CertificateDTOListAction action = new CertificateDTOListAction();
            Assert.Equal("_007%", action.getExpression("ReferenceNo").ExpValue);
            Assert.Equal(DateUtil.BeginOfDay(DateUtil.Get3YearsAgo()), action.getExpression("CreatedFrom").ExpValue);
            Assert.Equal(DateUtil.EndOfDay(DateUtil.GetEndOfCurrentQuarter()), action.getExpression("CreatedTo").ExpValue);
            Add(arm, 1, DateTime.Now.AddDays(-2), "Acme", "Salt");
            Add(arm, 2, DateTime.Now, "Acme", "Salt");
            Add(arm, 3, DateTime.Now.AddYears(-4), "Acme", "Salt");
            Add(otherArm, 4, DateTime.Now, "Acme", "Salt");
            Certificate otherPost = NewCert(arm, 5);
            otherPost.ReferenceNo = Ref(5, "008");
            Raw(otherPost);
            Assert.Equal("000002,000001", Refs(action));
        }

        [Fact]
        public void SearchesByGoodsTitlesAndSendersWithAndOr() {
            Add(arm, 1, DateTime.Now, "Acme", "Salt", "Pepper");
            Add(arm, 2, DateTime.Now.AddMinutes(-1), "Beta", "Sea salt");
            Add(arm, 3, DateTime.Now.AddMinutes(-2), "Gamma", "Sugar");
            Add(otherArm, 4, DateTime.Now, "Acme", "Salt", "Pepper");
            CertificateDTOListAction action = new CertificateDTOListAction();
            action.getExpression("CertificateItem.Title").ExpValue = new List<string> { "salt", "pepper" };
            Assert.Equal("000001", Refs(action));
            action.getExpression("CertificateItem.Title.Or").ExpValue = true;
            Assert.Equal("000001,000002", Refs(action));
            action.getExpression("CertificateItem.Title").ExpValue = null;
            action.getExpression("SenderList").ExpValue = new List<string> { "acme", "gamma" };
            Assert.Equal("", Refs(action));
            action.getExpression("SenderListOr").ExpValue = true;
            Assert.Equal("000001,000003", Refs(action));
        }

        [Fact]
        public void ItemsOfTheListedCertificate() {
            Add(arm, 1, DateTime.Now, "Acme", "Salt", "Pepper");
            CertificateDTOListAction action = new CertificateDTOListAction();
            action.find();
            Assert.Equal(new[] { "Pepper", "Salt" }, action.GetItems(action.List.Single()).Select(i => i.Title).OrderBy(t => t));
            Assert.Empty(action.GetItems(new CertificateDTO { Id = -1 }));
        }
    }
}
