/*
 * Tests the certificate search and statistics of CertificateDTOManager using the expression
 * dictionary that the list action builds from CertificateDTO. A test sets ExpValue on named
 * expressions such as the goods titles, the senders, the status or the period, and then runs
 * GetListForSearch or GetCertificateStat. The Arm expression is always set to the fixture's arm,
 * so the other arm's certificates count only if the arm filter fails. Certificates are saved with
 * their search row, because the title filter matches against that row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalvaTor.Brivaria_certificate.manager;
using JalvaTor.Brivaria_certificate.models;
using JalvaTor.Framework.action;
using JalvaTor.Framework.manager;
using JalvaTor.Framework.model;
using JalvaTor.Framework.service;
using JalvaTor.Framework.util;
using JalvaTor.Framework.util.enumeration;
using Xunit;
using static JalvaTor.Brivaria_certificate.Tests.DbFixture;
using static JalvaTor.Framework.util.xml.PojoClasses;

namespace JalvaTor.Brivaria_certificate.Tests {

    /// <summary>
    /// CertificateDTOManager: the list search and the statistics.
    /// </summary>
    [Collection("Db")]
    public class CertificateDTOTests {

        /// <summary>
        /// Gives the search expressions as the list action builds them from CertificateDTO.
        /// </summary>
        private class DtoAction : AbstractModelListAction<CertificateDTO> {
            public override CertificateDTO getNewModel() {
                return new CertificateDTO();
            }

            protected override IModelManager<CertificateDTO> getModelManager() {
                return CertificateDTOManager.Instance;
            }

            /// <summary>
            /// Exposes the action's protected expression dictionary, so the tests can fill the
            /// filters exactly as the list screen would.
            /// </summary>
            public IDictionary<string, Expression> Expressions {
                get { return expressions; }
            }
        }

        private readonly Arm arm;
        private readonly Arm otherArm;
        /// <summary>
        /// xUnit makes a new instance of the class for each test, so the expressions one test sets
        /// do not carry over to the next.
        /// </summary>
        private readonly IDictionary<string, Expression> expressions = new DtoAction().Expressions;

        public CertificateDTOTests(DbFixture db) {
            arm = db.BehindKeyCheck();
            otherArm = new StarterManager().AddNewArm(new IcodInfo { belmevelNr = 7, armNr = 3, belmevelName = "ТПП" }, "1.0");
            expressions["Arm"].ExpValue = arm;
        }

        /// <summary>
        /// Saves a certificate with its items and, as FillSearchCertificate does, its search row.
        /// </summary>
        private static Certificate Add(Arm arm, CertificateStatus status, string refNo, string sender, DateTime issued, params string[] titles) {
            // Created, Issued and Declaration all take the same time, so a single date puts the
            // certificate inside or outside a period filter.
            Certificate cert = new Certificate { Arm = arm, Status = (int)status, ReferenceNo = refNo, Sender = sender, Created = issued, Issued = issued, Declaration = issued };
            foreach (string title in titles)
                cert.Items.Add(new CertificateItem { Title = title, Certificate = cert });
            Raw(cert);
            // The search row holds the titles joined with spaces; without it the certificate does
            // not match any goods-title filter.
            Raw(new CertificateSearch(cert.Id, string.Join(" ", titles)));
            return cert;
        }

        private string Search() {
            var sort = new List<SortField> { new SortField("ReferenceNo", SortField.Order.Asc) };
            Scroller<CertificateDTO> scroller = CertificateDTOManager.Instance.GetListForSearch(new Scroller<CertificateDTO>(), expressions, sort);
            return string.Join(",", scroller.RetList.Select(c => c.ReferenceNo));
        }

        [Fact]
        public void SearchByGoodsTitlesAndSendersWithAndOr() {
            DateTime day = DateTime.Today;
            Add(arm, CertificateStatus.issued, "1007000001", "Acme Ltd", day, "Salt", "Pepper");
            Add(arm, CertificateStatus.PROJECT, "1007000002", "Beta", day, "Sea salt");
            Add(arm, CertificateStatus.issued, "1007000003", "Gamma", day, "Sugar");
            Add(otherArm, CertificateStatus.issued, "1007000004", "Acme Ltd", day, "Salt", "Pepper");

            // Matching ignores case, and by default every listed title has to be present: only
            // 1007000001 has both Salt and Pepper, and 1007000004 belongs to the other arm.
            expressions["CertificateItem.Title"].ExpValue = new List<string> { "salt", "PEPPER" };
            Assert.Equal("1007000001", Search());
            // With Or set, any listed title is enough, so "Sea salt" of 1007000002 also matches;
            // Sugar still does not.
            expressions["CertificateItem.Title.Or"].ExpValue = true;
            Assert.Equal("1007000001,1007000002", Search());
            expressions["Status"].ExpValue = (int)CertificateStatus.PROJECT;
            Assert.Equal("1007000002", Search());

            expressions["CertificateItem.Title"].ExpValue = null;
            expressions["Status"].ExpValue = null;
            // No certificate has both senders, so the default AND finds nothing; with
            // SenderListOr, "acme" matches "Acme Ltd" and "gamma" matches "Gamma".
            expressions["SenderList"].ExpValue = new List<string> { "acme", "gamma" };
            Assert.Equal("", Search());
            expressions["SenderListOr"].ExpValue = true;
            Assert.Equal("1007000001,1007000003", Search());
        }

        [Fact]
        public void StatisticsCountIssuedCancelledAndWithdrawnInThePeriod() {
            DateTime day = new DateTime(2024, 3, 15);
            Add(arm, CertificateStatus.issued, "1007000001", "Acme", day, "Salt");
            Add(arm, CertificateStatus.issued, "1007000002", "Acme", day, "Sugar");
            Add(arm, CertificateStatus.duplicatedForReject, "1007000003", "Acme", day, "Salt");
            Add(arm, CertificateStatus.returned, "1007000004", "Beta", day, "Salt");
            Add(arm, CertificateStatus.PROJECT, "1007000005", "Acme", day, "Salt");
            Add(arm, CertificateStatus.issued, "1007000006", "Acme", day.AddYears(-1), "Salt");
            Add(otherArm, CertificateStatus.issued, "1007000007", "Acme", day, "Salt");
            // The period is one day either side of the issue day, so 1007000006, issued a year
            // earlier, is outside it.
            expressions["IssuedFrom"].ExpValue = day.AddDays(-1);
            expressions["IssuedTo"].ExpValue = day.AddDays(1);

            IGlobalResourceManager rm = GlobalContextService.GetGlobalResourseManager();
            Func<CertificateStatus, string> text = s => rm.GetString(ExtentionCertificateStatus.GetDescription(s)).ToUpper();
            CertificateStat stat = CertificateDTOManager.Instance.GetCertificateStat(expressions);
            Assert.Equal("ТПП", stat.BelmevelInfo);
            Assert.Equal("2", stat.Arm);
            Assert.Equal(day.AddDays(-1).ToShortDateString(), stat.DateFrom);
            // Counted are 1007000001 and 1007000002 as issued, 1007000003 and 1007000004; the
            // project and the other arm's certificate are not counted, so the total is 4. Each row
            // is the upper-cased status text followed by its count.
            Assert.Equal(new[] { text(CertificateStatus.issued) + "=2", text(CertificateStatus.duplicatedForReject) + "=1",
                                 text(CertificateStatus.returned) + "=1", "ВСЕГО=4" },
                stat.StatList.Cast<object[]>().Select(r => r[0] + "=" + r[1]));

            // Narrowed to the goods title and sender.
            expressions["CertificateItem.Title"].ExpValue = new List<string> { "salt" };
            expressions["SenderList"].ExpValue = new List<string> { "acme" };
            stat = CertificateDTOManager.Instance.GetCertificateStat(expressions);
            Assert.Equal(new[] { "salt" }, stat.LstGoods);
            // Salt together with Acme leaves 1007000001 and 1007000003; 1007000004 drops out
            // because its sender is Beta and 1007000002 because its good is Sugar.
            Assert.Equal(new[] { text(CertificateStatus.issued) + "=1", text(CertificateStatus.duplicatedForReject) + "=1", "ВСЕГО=2" },
                stat.StatList.Cast<object[]>().Select(r => r[0] + "=" + r[1]));
        }
    }
}
