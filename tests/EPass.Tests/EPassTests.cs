/*
 * Drives the singleton Framework's handle API against the document written by Document. Each test
 * gets a fresh Document folder and an initialized framework; Dispose finalizes the framework,
 * deletes the folder and empties the shared certificate store. Open returns a passport from the
 * penta scanner in shared mode and, unless passed null, authenticates it with BAC using the
 * document's key. Code returns the Result carried by the EPassException that an action must throw.
 * Tests that change framework modes or store contents set the modes to Disabled and remove what
 * they added before returning.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using Calrefen.EPass;
using Calrefen.EPass.Certificates;
using Calrefen.EPass.Types;
using Xunit;

namespace EPass.Tests
{
    /// <summary>The handle API (Calrefen.EPass) over the reader stand-in.</summary>
    public class EPassTests : IDisposable
    {
        readonly Document doc = new Document();
        readonly Framework fw = Framework.Instance;

        /// <summary>
        /// Operations and authentication logging are turned on; the first test looks for the BAC
        /// success message among the raised log events.
        /// </summary>
        public EPassTests() { fw.InitializeFramework(new LoggingOptions(new[] { LogFlag.Operations, LogFlag.Authentication })); }

        public void Dispose()
        {
            // The first test finalizes the framework itself, so a second finalization here may
            // throw, and that exception is ignored.
            try { fw.FinalizeFramework(); } catch (EPassException) { }
            doc.Dispose();
            Document.ClearStore();
        }

        /// <summary>
        /// Passing null skips BAC, so a test can try other protocols or check that reads are
        /// refused before authentication.
        /// </summary>
        Passport Open(string mrz = Document.BacKey)
        {
            Passport passport = fw.GetPassport(Device.PentaScanner, ShareMode.Shared);
            passport.Initialize(ShareMode.Shared);
            if (mrz != null)
                passport.Authenticate(AuthenticationType.BAC, mrz, SecretType.MRZ);
            return passport;
        }

        static Result Code(Action action) { return Assert.Throws<EPassException>(action).ResultCode; }

        [Fact]
        public void FrameworkLogsAndListsReadersAndPassports()
        {
            var log = new List<string>();
            fw.logEvent += (s, e) => log.Add(e.LogMessage);
            // With STUB_DEVICES cleared by Document, all three readers are listed, but only the
            // penta scanner reports a passport.
            Assert.Equal(new[] { Device.PentaScanner, Device.IconScanner, Device.SmartCardReader }, fw.GetPassportReaderList());
            Assert.Single(fw.GetPassports(Device.PentaScanner, ShareMode.Shared));
            Assert.Empty(fw.GetPassports(Device.IconScanner, ShareMode.Shared));
            Open();
            Assert.Contains(log, m => m.Contains("BAC with MRZ: succeeded"));

            // Limiting the devices to "icon" leaves only the icon scanner, so asking the penta
            // scanner for passports fails with NoSupportedDevice.
            Environment.SetEnvironmentVariable("STUB_DEVICES", "icon");
            Assert.Equal(new[] { Device.IconScanner }, fw.GetPassportReaderList());
            Assert.Equal(Result.NoSupportedDevice, Code(() => fw.GetPassports(Device.PentaScanner, ShareMode.Shared)));
            fw.FinalizeFramework();
            Assert.Equal(Result.NotInitialized, Code(() => fw.GetPassportReaderList()));
        }

        [Fact]
        public void AccessControlChecksTheSecret()
        {
            Passport passport = Open(null);
            // Reading before any authentication is refused.
            Assert.Equal(Result.CardErrorAccessDenied, Code(() => passport.ReadDatagroup(1)));
            // This key differs from BacKey only in its last check digit and is rejected.
            Assert.Equal(Result.CardErrorAccessDenied, Code(() => passport.Authenticate(AuthenticationType.BAC, "L898902C3674081221204158", SecretType.MRZ)));
            // The full two-line MRZ is accepted as the BAC secret, as well as the short key.
            passport.Authenticate(AuthenticationType.BAC, Document.Mrz, SecretType.MRZ);
            // CompareMRZ accepts the MRZ with a line break between its two 44-character lines, and
            // a changed name makes it return false.
            Assert.True(passport.CompareMRZ(Document.Mrz.Substring(0, 44) + "\n" + Document.Mrz.Substring(44)));
            Assert.False(passport.CompareMRZ(Document.Mrz.Replace("ANNA", "ANNE")));
            Assert.Equal(AccessProtocol.BAC, passport.PassportInformation.AccessProtocol);

            // PACE with a CAN is checked against the CAN file, which holds 123456.
            Assert.Equal(Result.CardErrorAccessDenied, Code(() => Open(null).Authenticate(AuthenticationType.PACE, "654321", SecretType.CAN)));
            Open(null).Authenticate(AuthenticationType.PACE, "123456", SecretType.CAN);
            // Without the CardAccess file, PACE is reported as NotSupported even with a correct
            // MRZ key.
            File.Delete(Path.Combine(doc.Dir, "CardAccess"));
            Assert.Equal(Result.NotSupported, Code(() => Open(null).Authenticate(AuthenticationType.PACE, Document.BacKey, SecretType.MRZ)));

            SamCard sam = fw.GetSAMCard(Device.SmartCardReader);
            Passport eid = Open(null);
            // Authentication through the SAM card opens DG15 without any MRZ or CAN secret.
            eid.Authenticate(AuthenticationType.EIDSAM, sam);
            Assert.NotEmpty(eid.ReadDatagroup(15));
            // With the device filter set to "pagescan", no smart card reader is found for the SAM
            // card.
            Environment.SetEnvironmentVariable("STUB_DEVICES", "pagescan");
            Assert.Equal(Result.NoSupportedDevice, Code(() => fw.GetSAMCard(Device.SmartCardReader)));
        }

        [Fact]
        public void ReadsDatagroupsFilesMrzAndFace()
        {
            Passport passport = Open();
            Assert.Equal(new[] { 1, 2, 3, 14, 15 }, passport.GetDatagroups(FileType.COM));
            Assert.True(passport.CompareEFIndex());
            Assert.Equal(Document.Mrz, passport.GetMrz(1));
            Assert.Equal(File.ReadAllBytes(Path.Combine(doc.Dir, "SOD")), passport.ReadFile(FileType.SOD));
            // The face is the red PNG nested in DG2 behind the four-byte FAC header; every pixel
            // of the 3 by 2 image is red.
            BiometricImage face = passport.GetImages(2).Single();
            Assert.Equal(ImageFormat.Png, face.Format);
            Assert.Equal(Color.Red.ToArgb(), ((Bitmap)face.Image).GetPixel(1, 1).ToArgb());
            // BAC alone does not open DG3; ChipTerminalAndActiveAuthentication reads it only after
            // terminal authentication. DG7 has no file at all.
            Assert.Equal(Result.CardErrorAccessDenied, Code(() => passport.ReadDatagroup(3)));
            Assert.Equal(Result.CardErrorFileNotFound, Code(() => passport.ReadDatagroup(7)));
        }

        [Fact]
        public void ReadsDrivingLicenceData()
        {
            // DG1 to DG3 are replaced by key=value text and DG6 by two images. An MRZ file holds
            // the one-line secret that BAP is checked against.
            doc.Write("DG1", "FamilyName=Mustermann\nGivenNames=Erika\nLicenseNumber=B072RRE2I55\nCategories=AM;B;BE\n"
                + "TypeApprovalNumber=e1\nSurname=Mustermann\nDocumentNumber=B072RRE2I55\nName=Erika\nIdNumber=42\n");
            doc.Write("DG2", "Gender=2\nHeight=168\nEyeColor=blue\n");
            doc.Write("DG3", "AdministrativeNumber=A-17\nDocumentDiscriminator=3\n");
            doc.Write("DG6", Document.Tlv(0x7F61, Document.Tlv(0x5F2E, Document.Png(Color.Green)).Concat(Document.Tlv(0x5F2E, Document.Png(Color.Blue))).ToArray()));
            doc.Write("MRZ", "D1UTOB072RRE2I55<<<<<<<<<<<<<7");
            Passport passport = Open(null);
            // A last digit of 8 instead of the 7 in the MRZ file is refused.
            Assert.Equal(Result.CardErrorAccessDenied, Code(() => passport.Authenticate(AuthenticationType.BAP, "D1UTOB072RRE2I55<<<<<<<<<<<<<8", SecretType.MRZ, true)));
            passport.Authenticate(AuthenticationType.BAP, "D1UTOB072RRE2I55<<<<<<<<<<<<<7", SecretType.MRZ, true);

            IDLTextElements idl = passport.GetIDLMandatoryTextElements();
            Assert.Equal(new object[] { "Mustermann", "Erika", "B072RRE2I55" }, new object[] { idl.FamilyName, idl.GivenNames, idl.LicenseNumber });
            Assert.Equal(new[] { "AM", "B", "BE" }, idl.Categories);
            EUIDLTextElements eu = passport.GetEUIDLTextElements();
            Assert.Equal("e1 Mustermann B072RRE2I55", eu.TypeApprovalNumber + " " + eu.Surname + " " + eu.DocumentNumber);
            Assert.Equal("Erika 42", passport.GetEIDSamPersonalDetails().Name + " " + passport.GetEIDSamPersonalDetails().IdNumber);
            LicenseHolderDetails holder = passport.GetIDLOptionalLicenseHolderDetails();
            // Gender 2 in DG2 is reported as Female.
            Assert.Equal("Female 168 blue", holder.Gender + " " + holder.Height + " " + holder.Eyecolor);
            Assert.Equal("A-17 3", passport.GetIDLOptionalIssuingAuthorityDetails().AdministrativeNumber + " " + passport.GetIDLOptionalIssuingAuthorityDetails().DocumentDiscriminator);
            // DG6 images come back in stored order, green then blue.
            Assert.Equal(new[] { Color.Green.ToArgb(), Color.Blue.ToArgb() }, passport.GetIDLImages(6).Select(i => ((Bitmap)i.Image).GetPixel(0, 0).ToArgb()));
        }

        [Fact]
        public void ReadsAdditionalPersonalAndDocumentDetails()
        {
            // OtherNames separated by semicolons come back as an array, and ProofOfCitizenship
            // comes back as raw bytes.
            doc.Write("DG11", "FullName=ERIKSSON ANNA MARIA\nOtherNames=ANNA;MIA\nPlaceOfBirth=ZENITH\nTDNumbers=X1\nProofOfCitizenship=PDF\n");
            doc.Write("DG12", "IssuingAuthority=UTOPIA\nDateOfIssue=20200101\nOtherPeopleNames=JOHN\nSerialNumberOfPersonalizationSystem=77\n");
            Passport passport = Open();
            PersonalDetails person = passport.GetPersonalDetails();
            Assert.Equal("ERIKSSON ANNA MARIA|ANNA,MIA|ZENITH|X1|PDF", string.Join("|", person.FullName, string.Join(",", person.OtherNames), person.PlaceOfBirth, person.TDNumbers, Encoding.ASCII.GetString(person.ProofOfCitizenship)));
            DocumentDetails details = passport.GetDocumentDetails();
            Assert.Equal("UTOPIA|20200101|JOHN|77", string.Join("|", details.IssuingAuthority, details.DateOfIssue, details.OtherPeopleNames.Single(), details.SerialNumberOfPersonalizationSystem));
        }

        [Fact]
        public void ChipTerminalAndActiveAuthentication()
        {
            Passport passport = Open();
            // Active authentication succeeds with DG15 as written by Document.
            passport.PerformActiveAuthentication();
            // With the default terminal authentication mode this fails as NotInitialized; in
            // LocalStorage mode with an empty store it fails as FunctionFailed.
            Assert.Equal(Result.NotInitialized, Code(() => passport.PerformTerminalAuthentication()));
            fw.TerminalAuthenticationMode = TerminalAuthenticationMode.LocalStorage;
            Assert.Equal(Result.FunctionFailed, Code(() => passport.PerformTerminalAuthentication()));
            passport.PerformChipAuthentication();
            CertificateStore store = fw.CertStore;
            // The terminal certificate chains to a DV certificate, which chains to the CVCA named
            // in the document's CVCA file.
            var terminal = new CvCertificate(Encoding.ASCII.GetBytes("HolderReference=UTIS00001\nAuthorityReference=UTDV00001\nKey=terminal-key\nHolderRole=0\n"));
            foreach (var cert in new[] { "HolderReference=UTCVCA00001\nAuthorityReference=UTCVCA00001\nHolderRole=3\n", "HolderReference=UTDV00001\nAuthorityReference=UTCVCA00001\nHolderRole=2\n" })
                store.AddCertificate(new CvCertificate(Encoding.ASCII.GetBytes(cert)));
            store.AddCertificate(terminal);
            // Storing the chain is not enough. Terminal authentication only succeeds once
            // SetCertificateKey gives the terminal certificate the key named in its Key line; a
            // different key fails.
            Assert.Equal(Result.FunctionFailed, Code(() => passport.PerformTerminalAuthentication()));
            terminal.SetCertificateKey(Encoding.ASCII.GetBytes("wrong-key"));
            Assert.Equal(Result.FunctionFailed, Code(() => passport.PerformTerminalAuthentication()));
            terminal.SetCertificateKey(Encoding.ASCII.GetBytes("terminal-key"));
            passport.PerformTerminalAuthentication();
            Assert.NotEmpty(passport.ReadDatagroup(3));
            // Certificates and mode are reset so that later tests start without a terminal chain.
            foreach (Certificate cert in store.GetRootCertificates())
                store.RemoveCertificate(cert);
            fw.TerminalAuthenticationMode = TerminalAuthenticationMode.Disabled;

            // With DG15 holding different key text, a fresh passport fails active authentication.
            File.WriteAllText(Path.Combine(doc.Dir, "DG15"), "other key");
            Assert.Equal(Result.FunctionFailed, Code(() => Open().PerformActiveAuthentication()));
        }

        [Fact]
        public void PassiveAuthenticationChecksSignaturesAndHashes()
        {
            Passport passport = Open();
            // Without a trust source, signer trust is NotChecked, while the SOD signature and
            // hashes still check Valid.
            FileAuthenticationResults noStore = passport.CheckFileSignature(FileType.SOD);
            Assert.Equal(AuthenticationResult.NotChecked, noStore.DocumentSignerTrustStatus);
            Assert.Equal(AuthenticationResult.Valid, noStore.FileSignatureCheck);
            Assert.Equal(AuthenticationResult.Valid, noStore.FileMessageDigestCheck);
            // Passing the CSCA directly makes every check valid, both on a fresh passport and on
            // one already checked without it.
            Assert.True(Open().CheckFileSignature(FileType.SOD, new[] { new RawCertificate(Encoding.ASCII.GetBytes(Document.Csca)) }).AllValid());
            Assert.True(passport.CheckFileSignature(FileType.SOD, new[] { new RawCertificate(Encoding.ASCII.GetBytes(Document.Csca)) }).AllValid());
            Assert.Contains("SubjectCommon=DS Utopia", Encoding.ASCII.GetString(passport.GetDocumentSignerCertificate(FileType.SOD).RawData));

            // In LocalStorage mode, trust comes from the store: it is Invalid while the store is
            // empty and valid once the CSCA is added.
            fw.PassiveAuthenticationMode = PassiveAuthenticationMode.LocalStorage;
            Assert.Equal(AuthenticationResult.Invalid, Open().CheckFileSignature(FileType.SOD).DocumentSignerTrustStatus);
            var csca = new X509Certificate(Encoding.ASCII.GetBytes(Document.Csca));
            fw.CertStore.AddCertificate(csca);
            Assert.True(Open().CheckFileSignature(FileType.SOD).AllValid());

            // Overwriting DG2 without resealing makes only its hash fail. DG1 still matches, and
            // DG5, which is absent from the SOD, is NotChecked.
            doc.Write("DG2", new byte[] { 1, 2, 3 });
            Passport tampered = Open();
            Assert.Equal(AuthenticationResult.Invalid, tampered.CheckDatagroupHash(2));
            Assert.Equal(AuthenticationResult.Valid, tampered.CheckDatagroupHash(1));
            Assert.Equal(AuthenticationResult.NotChecked, tampered.CheckDatagroupHash(5));
            FileAuthenticationResults result = tampered.CheckFileSignature(FileType.SOD);
            Assert.Equal(AuthenticationResult.Invalid, result.FileMessageDigestCheck);
            // The SOD itself is untouched, so its signature stays Valid while the digest check
            // fails.
            Assert.Equal(AuthenticationResult.Valid, result.FileSignatureCheck);
            // Resealing writes fresh hashes; editing the Algorithm line afterwards alters the
            // signed text, so the signature no longer matches.
            doc.Seal();
            Assert.Equal(AuthenticationResult.Valid, Open().CheckFileSignature(FileType.SOD).FileSignatureCheck);
            doc.Write("SOD", File.ReadAllText(Path.Combine(doc.Dir, "SOD")).Replace("Algorithm=SHA-256", "Algorithm=SHA-1"));
            Assert.Equal(AuthenticationResult.Invalid, Open().CheckFileSignature(FileType.SOD).FileSignatureCheck);

            fw.CertStore.RemoveCertificate(csca);
            fw.PassiveAuthenticationMode = PassiveAuthenticationMode.Disabled;
        }

        [Fact]
        public void CertificateStoreKeepsCertificatesAndLists()
        {
            CertificateStore store = fw.CertStore;
            var csca = new X509Certificate(Encoding.ASCII.GetBytes(Document.Csca));
            store.AddCertificate(csca);
            store.AddCertificate(new X509Certificate(File.ReadAllBytes(Path.Combine(doc.Dir, "DS"))));
            var cvca = new CvCertificate(Encoding.ASCII.GetBytes("HolderReference=UTCVCA00001\nAuthorityReference=UTCVCA00001\nCountry=UT\nKeyLength=256\n"));
            store.AddCertificate(cvca);
            cvca.SetCertificateKey(new byte[] { 1, 2 });
            // Adding the same CSCA content again fails with ItemExists.
            Assert.Equal(Result.ItemExists, Code(() => store.AddCertificate(new X509Certificate(Encoding.ASCII.GetBytes(Document.Csca)))));
            Assert.Equal(3, store.GetRootCertificates().Length);
            // The information text joins subject, issuer and country, and the DS added second
            // appears as the CSCA's only child.
            Assert.Equal("subject: CSCA Utopia /Issuer: CSCA Utopia /Country code: UT", csca.CertificateInformation.ToString());
            Assert.Equal("DS Utopia", ((X509CertificateInformation)csca.GetChildCertificates().Single().CertificateInformation).Subject);
            Assert.Equal("UTCVCA00001 UT 256", ((CvCertificateInformation)cvca.CertificateInformation).HolderReference + " " + ((CvCertificateInformation)cvca.CertificateInformation).CountryCode + " " + ((CvCertificateInformation)cvca.CertificateInformation).KeyLength);

            // The revocation list names serial 0815, the DS certificate's serial, so trust taken
            // from the store turns Invalid.
            store.AddRevocationList(new RevocationList(Encoding.ASCII.GetBytes("Issuer=CSCA Utopia\nRevoked=0815\n")));
            // The master list holds the CSCA text and one more entry, hence 2 certificates.
            store.AddMasterList(new MasterList(Encoding.ASCII.GetBytes("Issuer=UN\n-----\n" + Document.Csca + "-----\nSubjectCommon=CSCA Atlantis\n")));
            Assert.Equal("CSCA Utopia: 1 revoked", store.GetAllRevocationLists().Single().GetRevocationListInfo());
            Assert.Equal("UN: 2 certificates", store.GetAllMasterLists().Single().ToString());
            fw.PassiveAuthenticationMode = PassiveAuthenticationMode.LocalStorage;
            Assert.Equal(AuthenticationResult.Invalid, Open().CheckFileSignature(FileType.SOD).DocumentSignerTrustStatus);

            string file = Path.Combine(doc.Dir, "certs.db");
            // With the roots and the revocation list removed but the master list still stored, the
            // check passes.
            store.SaveCertificateDatabase(file);
            foreach (Certificate cert in store.GetRootCertificates())
                store.RemoveCertificate(cert);
            store.RemoveRevocationList(store.GetAllRevocationLists().Single());
            Assert.True(Open().CheckFileSignature(FileType.SOD).AllValid());
            store.RemoveMasterList(store.GetAllMasterLists().Single());
            Assert.Empty(store.GetRootCertificates());
            // Loading the saved database restores the three roots, the master list, and the key
            // set on the CVCA after it was added.
            store.LoadCertificateDatabase(file);
            Assert.Equal(3, store.GetRootCertificates().Length);
            Assert.Equal(new byte[] { 1, 2 }, store.GetRootCertificates()[0].GetPrivateKey());
            Assert.Single(store.GetAllMasterLists());
            foreach (Certificate cert in store.GetRootCertificates())
                store.RemoveCertificate(cert);
            store.RemoveRevocationList(store.GetAllRevocationLists().Single());
            store.RemoveMasterList(store.GetAllMasterLists().Single());
            fw.PassiveAuthenticationMode = PassiveAuthenticationMode.Disabled;
            Assert.Equal(Result.FileNotFound, Code(() => store.LoadCertificateDatabase(file + ".missing")));
        }

        [Fact]
        public void RfidReadersCheckApdusAndTakeAntennaCommands()
        {
            fw.ActivateAntenna(Device.PentaScanner);
            // Well-formed APDUs get 9000. A single byte, or a command whose length byte 02
            // announces two data bytes where only one follows, gets 6700.
            Assert.Equal("9000", fw.SendAPDU(Device.PentaScanner, new byte[] { 0xFF, 0xCA, 0x00, 0x00, 0x00 }));
            Assert.Equal("9000", fw.SendAPDU(Device.IconScanner, new byte[] { 0xFF, 0x70, 0x01, 0x02, 0x01, 0x06 }));
            Assert.Equal("6700", fw.SendAPDU(Device.IconScanner, 0x42));
            Assert.Equal("6700", fw.SendAPDU(Device.IconScanner, new byte[] { 0xFF, 0x70, 0x01, 0x02, 0x02, 0x06 }));
            // Antenna commands are not logged; the log holds each APDU as uppercase hex, one per
            // line, in the order sent.
            fw.DeactivateAntenna(Device.IconScanner);
            Assert.Equal(new[] { "FFCA000000", "FF7001020106", "42", "FF7001020206" }, File.ReadAllLines(doc.RfidLog));
            // With only the icon scanner allowed, both APDUs and antenna commands for the penta
            // scanner fail.
            Environment.SetEnvironmentVariable("STUB_DEVICES", "icon");
            Assert.Equal(Result.NoSupportedDevice, Code(() => fw.SendAPDU(Device.PentaScanner, new byte[] { 0 })));
            Assert.Equal(Result.NoSupportedDevice, Code(() => fw.ActivateAntenna(Device.PentaScanner)));
        }

        [Fact]
        public void ConvertsBmpToPng()
        {
            // Here DG2 nests the image directly under 0x5F2E and stores it as BMP.
            doc.Write("DG2", Document.Tlv(0x75, Document.Tlv(0x5F2E, Document.Png(Color.Orange, System.Drawing.Imaging.ImageFormat.Bmp))));
            BiometricImage bmp = Open().GetImages(2).Single();
            Assert.Equal(ImageFormat.Bmp, bmp.Format);
            // Conversion yields data starting with the PNG signature and keeps the size and
            // colors.
            BiometricImage png = fw.ConvertImage(bmp, ImageFormat.Png);
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Data.Take(4));
            var image = (Bitmap)png.Image;
            Assert.Equal(new Size(3, 2), image.Size);
            Assert.Equal(Color.Orange.ToArgb(), image.GetPixel(2, 1).ToArgb());
            // Converting to JPEG is NotSupported.
            Assert.Equal(Result.NotSupported, Code(() => fw.ConvertImage(png, ImageFormat.Jpeg)));
        }
    }
}
