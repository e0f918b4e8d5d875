/*
 * Tests CertificateManager against the database: numbering, validation, saving with the sync flag,
 * and the issue, cancel, corrupt, duplicate and replacement operations that post a package to the
 * central office before they save. Tests count the packages in the received folder and read the
 * last one to see what was sent. Other tests cover the unsynchronized lists, the status counts and
 * statistics, the ArmInfo sent with each package, and the receiving of the reference files. A
 * second arm with different numbers checks that the queries keep to one arm.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JalvaTor.Brivaria_certificate.manager;
using JalvaTor.Brivaria_certificate.models;
using JalvaTor.Brivaria_certificate.util;
using JalvaTor.Framework.exception;
using JalvaTor.Framework.manager;
using JalvaTor.Framework.model;
using JalvaTor.Framework.service;
using JalvaTor.Framework.util;
using JalvaTor.Framework.util.enumeration;
using NHibernate;
using Xunit;
using static JalvaTor.Brivaria_certificate.Tests.DbFixture;
using static JalvaTor.Framework.util.xml.PojoClasses;
using ArmInfo = JalvaTor.Brivaria_certificate.util.xml.PojoClasses.ArmInfo;

namespace JalvaTor.Brivaria_certificate.Tests {

    /// <summary>
    /// CertificateManager against the database, its operations through the central-office
    /// stand-in (started by scripts/test.sh), and the ArmInfo sent with them.
    /// </summary>
    [Collection("Db")]
    public class CertificateManagerTests {

        private readonly CertificateManager cm = CertificateManager.Instance;
        private readonly Arm arm;
        private readonly Arm otherArm;

        public CertificateManagerTests(DbFixture db) {
            arm = db.BehindKeyCheck();
            otherArm = new StarterManager().AddNewArm(new IcodInfo { belmevelNr = 8, armNr = 3 }, "1.0");
            // Sets the arm's numbering; unlike in the editor tests, the blank number is not filled
            // in on its own.
            Numbering(arm, 100, false);
        }

        private Certificate Save(int nr, CertificateStatus status = CertificateStatus.PROJECT, params string[] titles) {
            return cm.createModel(NewCert(arm, nr, status, titles));
        }

        [Fact]
        public void NextReferenceNrTakesTheRangeStartAHoleOrTheNextOne() {
            // With nothing saved, the start of the range is free and is returned.
            Assert.Equal(5, cm.GenerateNextReferenceNr(arm, 5, 10));
            Save(5, CertificateStatus.issued);
            Assert.Equal(6, cm.GenerateNextReferenceNr(arm, 5, 10));
            Save(6, CertificateStatus.finished);
            Save(8, CertificateStatus.duplicated);
            // Issued, finished and duplicated certificates hold their numbers 5, 6 and 8, so the
            // hole at 7 is returned before 9.
            Assert.Equal(7, cm.GenerateNextReferenceNr(arm, 5, 10));
            // Corrupt and project certificates, and those of past years, do not hold their number.
            Save(7, CertificateStatus.corrupt);
            Save(9, CertificateStatus.PROJECT);
            Certificate lastYear = NewCert(arm, 4, CertificateStatus.issued);
            lastYear.Created = DateTime.Now.AddYears(-1);
            Raw(lastYear);
            // Corrupt 7 and project 9 do not block; number 4 from last year, saved through Raw to
            // keep its old Created, does not block either, so both 7 and, from a range starting at
            // 4, 4 are free.
            Assert.Equal(7, cm.GenerateNextReferenceNr(arm, 5, 10));
            Assert.Equal(4, cm.GenerateNextReferenceNr(arm, 4, 10));
            // GenerateReferenceNr formats the free number as the full reference, so number 4 gives
            // Ref(4).
            Assert.Equal(Ref(4), cm.GenerateReferenceNr(arm, "RU", 4, 10));
        }

        [Fact]
        public void NextReferenceNrThrowsAtTheRangeEnd() {
            Save(9, CertificateStatus.returned);
            // Returned certificates hold their number, so a one-number range 9–9 has nothing free.
            Assert.Throws<ReferenceNrGenerateException>(() => cm.GenerateNextReferenceNr(arm, 9, 9));
            Save(10, CertificateStatus.duplicatedForReject);
            ReferenceNrGenerateException ex = Assert.Throws<ReferenceNrGenerateException>(() => cm.GenerateNextReferenceNr(arm, 9, 10));
            Assert.Equal("error_thereIsNoFreeRefNr", ex.Message);
        }

        [Fact]
        public void BlankNrIsTheFirstFreeAfterTheLastOne() {
            Save(101);
            Raw(NewCert(otherArm, 102));
            // The blank 102 belongs to the other arm, and the next blank still comes after it, as
            // 103.
            Assert.Equal(103, cm.GenerateBlankNr(arm));
        }

        public static IEnumerable<object[]> Rules() {
            // Each rule changes one field of an otherwise valid certificate and gives the resource
            // key of the error it should cause.
            Func<Action<Certificate>, string, object[]> rule = (change, key) => new object[] { change, "error_certificate_validate_" + key };
            yield return rule(c => c.ReferenceNo = "", "referenceNo_isEmpty");
            yield return rule(c => c.BlankNo = 0, "blankNo_isEmpty");
            // Issued and declared two months and a day ago, just past the limit that the key
            // names.
            yield return rule(c => c.Issued = c.Declaration = DateTime.Today.AddMonths(-2).AddDays(-1), "createdDateLess2Month");
            yield return rule(c => c.Declaration = c.Issued.AddHours(1), "createdLessThenDeclaration");
            // Blank 1 and Ref(1) are already taken by the certificate that the test saves first.
            yield return rule(c => c.BlankNo = 1, "blankNo_exsist");
            yield return rule(c => c.ReferenceNo = Ref(1), "referenceNo_exsist");
            yield return rule(c => c.Sender = null, "sender_isEmpty");
            yield return rule(c => c.SenderAddress = "", "senderAddress_isEmpty");
            yield return rule(c => c.DeclaratorFio = "", "declaratorFio_isEmpty");
            yield return rule(c => c.Expert = null, "expert_isEmpty");
        }

        [Theory]
        [MemberData(nameof(Rules))]
        public void ANewCertificateBreakingARuleIsRefused(Action<Certificate> change, string key) {
            Save(1);
            Certificate cert = NewCert(arm, 2);
            change(cert);
            Assert.Equal(key, Assert.Throws<AppValidateException>(() => cm.createModel(cert)).Message);
        }

        [Fact]
        public void AnExistingCertificateClashesOnlyWithAnotherOne() {
            // Its own blank and reference numbers are no clash, another certificate's are.
            Certificate cert = cm.updateModel(Save(1));
            Certificate twin = NewCert(arm, 2);
            twin.BlankNo = 1;
            Raw(twin);
            Assert.Equal("error_certificate_validate_blankNo_exsist", Assert.Throws<AppValidateException>(() => cm.updateModel(Reload(cert))).Message);
            twin.BlankNo = 2;
            twin.ReferenceNo = Ref(1);
            Raw(twin);
            Assert.Equal("error_certificate_validate_referenceNo_exsist", Assert.Throws<AppValidateException>(() => cm.updateModel(Reload(cert))).Message);
        }

        [Fact]
        public void SavingLinksTheItemsAndMarksTheCertificateUnsynced() {
            Certificate cert = NewCert(arm, 1);
            // The item link is cleared on purpose, to show that createModel sets it again; an
            // incoming Sync of 1 is reset to 0.
            cert.Items[0].Certificate = null;
            cert.Sync = 1;
            cm.createModel(cert);
            Assert.Same(cert, cert.Items[0].Certificate);
            Assert.Equal(0u, cert.Sync);
            Certificate loaded = Reload(cert);
            Assert.Equal("Salt", loaded.Items.Single().Title);
            Assert.True(loaded.Created > DateTime.Now.AddMinutes(-1));

            // UpdateSyncCertificate marks the certificate as sent, and a later updateModel clears
            // the mark again.
            cm.UpdateSyncCertificate(loaded);
            Assert.Equal(1u, Reload(cert).Sync);
            loaded = Reload(cert);
            loaded.Items.Add(new CertificateItem { Title = "Pepper" });
            cm.updateModel(loaded);
            Assert.Same(loaded, loaded.Items[1].Certificate);
            loaded = Reload(cert);
            Assert.Equal(new[] { "Pepper", "Salt" }, loaded.Items.Select(i => i.Title).OrderBy(t => t));
            Assert.Equal(0u, loaded.Sync);
        }

        [Fact]
        public void IssueCancelAndCorruptAreSentToTheOfficeBeforeSaving() {
            int received = ReceivedCount();
            Certificate cert = cm.DoIssue(Save(1), "Sidorov", arm);
            Assert.Equal((int)CertificateStatus.issued, Reload(cert).Status);
            Assert.Equal("Sidorov", Reload(cert).IssueExpert);
            Assert.Equal(1u, Reload(cert).Sync);
            Assert.Equal(received + 1, ReceivedCount());
            // The closing quote and space ensure that the attribute holds exactly Ref(1) and not
            // just text starting with it.
            Assert.Contains("referenceNo=\"" + Ref(1) + "\" ", LastReceived());
            Assert.Contains("issueExpert=\"Sidorov\"", LastReceived());

            cm.DoCancel(Reload(cert), "Sidorov", arm);
            Assert.Equal((int)CertificateStatus.duplicatedForReject, Reload(cert).Status);
            Assert.Equal(1u, Reload(cert).Sync);
            Assert.Contains("status=\"10\"", LastReceived());

            // The original and its duplicate point to each other, so that corrupting the duplicate
            // can be seen to clear both links.
            Certificate original = Save(2, CertificateStatus.issued);
            original.HasDuplicate = Ref(3);
            Raw(original);
            Certificate duplicate = NewCert(arm, 3);
            duplicate.DuplicateFor = Ref(2);
            cm.DoCorrupt(cm.createModel(duplicate), "Sidorov", arm);
            Assert.Equal((int)CertificateStatus.corrupt, Reload(duplicate).Status);
            Assert.Equal(1u, Reload(duplicate).Sync);
            Assert.Null(Reload(duplicate).DuplicateFor);
            Assert.Null(Reload(original).HasDuplicate);
        }

        [Fact]
        public void ARefusedSyncLeavesTheCertificateUnchanged() {
            Certificate cert = Save(1);
            int received = ReceivedCount();
            // A null reference number is refused by the central office, so DoIssue throws and the
            // package is not stored.
            cert.ReferenceNo = null;
            Assert.Equal("error_sync_refused", Assert.Throws<AppSyncException>(() => cm.DoIssue(cert, "Sidorov", arm)).Message);
            // Not even with the next save.
            Save(2);
            Certificate stored = Reload(cert);
            Assert.Equal((int)CertificateStatus.PROJECT, stored.Status);
            Assert.Equal(Ref(1), stored.ReferenceNo);
            Assert.Equal(received, ReceivedCount());
        }

        [Fact]
        public void ADuplicateIsLinkedToItsOriginal() {
            Certificate original = Save(1, CertificateStatus.issued, "Salt", "Pepper");
            // The duplicate is an unsaved copy in finished status that refers to the original's
            // number and brings along both goods; an id that no certificate has gives null.
            Certificate duplicate = cm.GetDuplicateCertificate(original.Id);
            Assert.Equal(Ref(1), duplicate.DuplicateFor);
            Assert.Equal((int)CertificateStatus.finished, duplicate.Status);
            Assert.Equal(2, duplicate.Items.Count);
            Assert.Null(cm.GetDuplicateCertificate(-1));
            // The numbers and dates as the editor gives them (two DateTime.Now reads may differ).
            duplicate.ReferenceNo = Ref(2);
            duplicate.BlankNo = 2;
            duplicate.Declaration = duplicate.Issued;
            cm.CreateDuplicateCertificate(duplicate, arm);
            Assert.Equal(Ref(2), Reload(original).HasDuplicate);
            // Both were sent with the duplicate.
            Assert.Equal(1u, Reload(original).Sync);
            Assert.Equal(1u, Reload(duplicate).Sync);
            Assert.Equal(2, Reload(duplicate).Items.Count);
            // Once the original has a duplicate, asking for another one throws.
            Assert.Throws<AppException>(() => cm.GetDuplicateCertificate(original.Id));
        }

        [Fact]
        public void AReplacementGetsFreshNumbersAndLinksItsOriginal() {
            Certificate original = Save(1, CertificateStatus.issued);
            // The replacement gets the next free number, Ref(2), and no blank yet, and its support
            // info begins with the given text and a line break.
            Certificate replacement = cm.GetReplaceByCertificate(original.Id, "RU", "взамен");
            Assert.Equal(Ref(2), replacement.ReferenceNo);
            Assert.Equal(0, replacement.BlankNo);
            Assert.Equal(Ref(1), replacement.ReplacementFor);
            Assert.StartsWith("взамен\n", replacement.SupportInfo);
            replacement.BlankNo = 2;
            cm.CreateReplaceBy(replacement, arm);
            Assert.Equal(Ref(2), Reload(original).ReplacedBy);
            Assert.Equal(1u, Reload(replacement).Sync);
            Assert.Contains("replacementFor=\"" + Ref(1) + "\"", LastReceived());

            // A live replacement blocks another; once it is deleted, the link is gone.
            Assert.Throws<AppException>(() => cm.CheckForReplace(Reload(original)));
            cm.DeleteCertificate(Reload(replacement));
            Assert.Null(Reload(replacement));
            Assert.Null(Reload(original).ReplacedBy);
            original.ReplacedBy = Ref(9);
            // ReplacedBy points to a certificate that does not exist, so CheckForReplace clears it
            // instead of throwing.
            cm.CheckForReplace(original);
            Assert.Null(original.ReplacedBy);
            // A certificate that does not name the certificate it replaces cannot be created as a
            // replacement.
            Assert.Throws<AppException>(() => cm.CreateReplaceBy(NewCert(arm, 3), arm));
        }

        [Fact]
        public void DeletingClearsTheLinksOfTheOriginals() {
            Certificate original = Save(1, CertificateStatus.issued);
            original.HasDuplicate = Ref(2);
            Raw(original);
            Certificate duplicate = NewCert(arm, 2);
            duplicate.DuplicateFor = Ref(1);
            cm.DeleteCertificate(cm.createModel(duplicate));
            Assert.Null(Reload(duplicate));
            Assert.Null(Reload(original).HasDuplicate);
        }

        [Fact]
        public void UnsyncedQueriesLeaveOutSyncedDuplicatedAndOtherArms() {
            Save(1, CertificateStatus.issued);
            cm.UpdateSyncCertificate(Save(2));
            Save(3, CertificateStatus.duplicated);
            Raw(NewCert(otherArm, 4));
            // Left out are the synced number 2, the duplicated number 3 and the other arm's number
            // 4.
            Assert.Equal(new[] { Ref(1) }, cm.GetListForPost(arm).Select(c => c.ReferenceNo));
            Assert.Equal(new[] { Ref(1) }, cm.GetUnsyncCertificates(arm).Select(c => c.ReferenceNo));
            Assert.Equal(1, cm.GetUnsyncCount(arm));
            Assert.True(cm.IsExistsUnsync(arm));
            string issued = GlobalContextService.GetGlobalResourseManager().GetString("certificateStatus_issued");
            Assert.Equal("Список не синхронизированных заключении:" + Environment.NewLine
                + " 1   " + Ref(1) + "   0000001   " + issued + Environment.NewLine, cm.GetUnsyncCertificatesToString(arm).ToString());
            // After the reset, the synced certificate counts as unsynced again, which gives 2; the
            // duplicated one stays left out.
            cm.ResetCertSyncStatus();
            Assert.Equal(2, cm.GetUnsyncCount(arm));
        }

        [Fact]
        public void StatusCountsAndStatisticsByGoodsAndExporters() {
            Certificate a = Save(1, CertificateStatus.issued, "Sea salt", "Pepper");
            Certificate b = Save(2, CertificateStatus.issued, "Sugar");
            Certificate c = Save(3, CertificateStatus.duplicatedForReject, "Salt");
            Certificate d = Save(4, CertificateStatus.PROJECT, "Salt");
            b.Sender = "Beta";
            Raw(b);
            // The counts are keyed by the numeric status; sorting by length and then by text makes
            // the order fixed for the comparison.
            Assert.Equal(new[] { "1=1", "7=2", "10=1" }, cm.GetCertificatesStatusCount(arm).Select(r => r[0] + "=" + r[1]).OrderBy(s => s.Length).ThenBy(s => s));

            cm.FillSearchCertificate(new List<Certificate> { a, b, c, d });
            // Filling a again replaces its row rather than adding one, so the table keeps four
            // rows.
            cm.FillSearchCertificate(new List<Certificate> { a });
            Assert.Equal(4L, NHibernateSessionManager.Instance.GetSession().CreateQuery("select count(s) from CertificateSearch s").UniqueResult<long>());
            Assert.Equal(" Sea salt Pepper", NHibernateSessionManager.Instance.GetSession().Get<CertificateSearch>(a.Id).Title);

            IGlobalResourceManager rm = GlobalContextService.GetGlobalResourseManager();
            Func<CertificateStat, string> rows = s => string.Join(",", s.StatList.Cast<object[]>().Select(r => r[0] + "=" + r[1]));
            DateTime from = DateTime.Today, to = DateTime.Today.AddDays(1);
            string issued = rm.GetString("certificateStatus_issued"), cancelled = rm.GetString("certificateStatus_duplicatedForReject");
            // Here a row is the count followed by the text, and the total adds the counted
            // statuses: 2 issued plus 1 cancelled is 3, while the project is left out.
            CertificateStat stat = cm.GetCertificateStat(arm, true, null, null, from, to);
            Assert.Equal("2=" + issued + ",1=" + cancelled + ",3=ВСЕГО", rows(stat));
            Assert.Equal("ТПП", stat.BelmevelInfo);
            Assert.Equal("2", stat.Arm);
            // Passing true requires every listed good: only a has both salt and pepper, while c
            // has only Salt.
            stat = cm.GetCertificateStat(arm, true, new List<string> { "salt", "pepper" }, null, from, to);
            Assert.Equal("1=" + issued + ",1=ВСЕГО", rows(stat));
            // Passing false accepts any listed good; b with Sugar drops out through its sender
            // Beta, which leaves a issued and c cancelled.
            stat = cm.GetCertificateStat(arm, false, new List<string> { "salt", "sugar" }, new List<string> { "acme" }, from, to);
            Assert.Equal("1=" + issued + ",1=" + cancelled + ",2=ВСЕГО", rows(stat));
            // A period nine to eight days back holds nothing, and the total row is still given,
            // with 0.
            Assert.Equal("0=ВСЕГО", rows(cm.GetCertificateStat(arm, true, null, null, from.AddDays(-9), from.AddDays(-8))));
        }

        [Fact]
        public void RelatedCertificatesAreTheCertificateAndItsLinks() {
            Certificate original = Save(1, CertificateStatus.issued);
            Certificate duplicate = NewCert(arm, 2);
            duplicate.DuplicateFor = Ref(1);
            cm.createModel(duplicate);
            Save(3);
            // The unrelated certificate 3 is not included; the result is the original and its
            // duplicate.
            Assert.Equal(new[] { Ref(1), Ref(2) }, cm.GetRelatedCertificates(original).Select(c => c.ReferenceNo).OrderBy(r => r));
        }

        [Fact]
        public void ArmInfoCarriesTheStatusCountsAndTheLastChange() {
            Assert.Equal(0, new ArmInfo(arm).lastKnownChange);
            cm.DoIssue(Save(1), "Sidorov", arm);
            Save(2, CertificateStatus.returned);
            ArmInfo info = new ArmInfo(arm);
            // The last known change is the number that the central office gave the newest received
            // package, taken from its file name.
            Assert.Equal(int.Parse(Path.GetFileNameWithoutExtension(Directory.GetFiles(Received).Max())), info.lastKnownChange);
            Assert.Equal(1, info.stat7);
            Assert.Equal(1, info.stat11);
            Assert.Equal(0, info.stat10);
            // The package sent by DoIssue held counts of zero and no known change, so the ArmInfo
            // is built before the issue is recorded.
            Assert.Contains("<arm lastKnownChange=\"0\" stat7=\"0\"", LastReceived());
        }

        [Fact]
        public void ReferenceFilesNewerThanTheRecordedVersionAreApplied() {
            // The recorded versions decide which files are applied: an ecod version newer than 0
            // is applied, while fcod at 1 is expected to be left as it is.
            Raw(new ArmFileVersion { Arm = arm, FileName = "ecod", Version = 0 });
            Raw(new ArmFileVersion { Arm = arm, FileName = "fcod", Version = 1 });
            new SynchronizationManager(arm).DoReceiveReferences();
            ISession session = NHibernateSessionManager.Instance.GetSession();
            Assert.Equal(new[] { "коробка", "мешок", "ящик" }, session.CreateQuery("select e.Title from Ecod e order by e.Code").List<string>());
            Assert.Equal(1, ArmFileVersionManager.Instance.GetArmFileVersion(arm, "ecod").Version);
            // No fcod rows are loaded because the central office had no fcod version newer than
            // the recorded one.
            Assert.Equal(0L, session.CreateQuery("select count(f) from Fcod f").UniqueResult<long>());
        }
    }
}
