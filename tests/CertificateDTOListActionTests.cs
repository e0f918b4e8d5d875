/*
 * Tests the list of posted certificates: a new CertificateDTOListAction starts with default
 * filters, find() fills List, and GetItems loads the goods of one listed row. Each test saves its
 * certificates directly through Raw and then checks which reference numbers find() returns. Tests
 * in the "Db" collection run one after another and receive the shared DbFixture.
 */
using System;
using System.Linq;
using JalvaTor.Brivaria_certificate.action;
using JalvaTor.Brivaria_certificate.models;
using JalvaTor.Framework.manager;
using JalvaTor.Framework.model;
using JalvaTor.Framework.util;
using JalvaTor.Framework.util.enumeration;
using Xunit;
using static JalvaTor.Brivaria_certificate.Tests.DbFixture;
using static JalvaTor.Framework.util.xml.PojoClasses;

namespace JalvaTor.Brivaria_certificate.Tests {

    [Collection("Db")]
    public class CertificateDTOListActionTests {

        private readonly Arm arm;
        private readonly Arm otherArm;

        public CertificateDTOListActionTests(DbFixture db) {
            arm = db.BehindKeyCheck();
            // A second arm whose certificates have to be left out of the first arm's list.
            otherArm = new StarterManager().AddNewArm(new IcodInfo { belmevelNr = 7, armNr = 3 }, "1.0");
        }

        /// <summary>
        /// Saves an issued certificate of the arm created at the given time.
        /// </summary>
        private static void Add(Arm arm, int nr, DateTime created, params string[] titles) {
            Certificate cert = NewCert(arm, nr, CertificateStatus.issued, titles);
            cert.Created = created;
            Raw(cert);
        }

        /// <summary>
        /// Keeps only the part of each reference number after its first four characters, so that
        /// the results can be compared by number alone.
        /// </summary>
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
            Add(arm, 1, DateTime.Now.AddDays(-2), "Salt");
            Add(arm, 2, DateTime.Now, "Salt");
            // Four years back lies before the default CreatedFrom, which is three years ago, so
            // this certificate is expected to be left out.
            Add(arm, 3, DateTime.Now.AddYears(-4), "Salt");
            Add(otherArm, 4, DateTime.Now, "Salt");
            // Made with a different second argument to Ref, so it does not match the default
            // ReferenceNo pattern "_007%".
            Certificate otherPost = NewCert(arm, 5);
            otherPost.ReferenceNo = Ref(5, "008");
            Raw(otherPost);
            // Only numbers 1 and 2 remain, and number 2 comes first because it was created last.
            Assert.Equal("000002,000001", Refs(action));
        }

        [Fact]
        public void ItemsOfTheListedCertificate() {
            Add(arm, 1, DateTime.Now, "Salt", "Pepper");
            CertificateDTOListAction action = new CertificateDTOListAction();
            action.find();
            Assert.Equal(new[] { "Pepper", "Salt" }, action.GetItems(action.List.Single()).Select(i => i.Title).OrderBy(t => t));
            // An id that no certificate has gives an empty item list, not an error.
            Assert.Empty(action.GetItems(new CertificateDTO { Id = -1 }));
        }
    }
}
