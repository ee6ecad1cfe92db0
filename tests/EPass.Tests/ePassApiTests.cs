/*
 * Drives the static Api, the Processor that reads a document in one Perform call, the CertStore,
 * and the MapObject and ListObject containers against the document written by Document. Each test
 * starts from Api.Initialize and a fresh folder. Dispose removes every custom callback, terminates
 * the API, deletes the folder and empties the certificate store. Custom callbacks receive a
 * MapObject through which the library hands over inputs, such as the CVCA reference or a
 * challenge, and takes back keys, chains and signatures. Code returns the Result carried by the
 * ePassException that an action must throw.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Calrefen.ePass;
using Xunit;

namespace EPass.Tests
{
    /// <summary>The property-tree API (Calrefen.ePass) over the reader stand-in.</summary>
    public class ePassApiTests : IDisposable
    {
        const string Penta = "PENTA_SCANNER_RFID_READER";
        readonly Document doc = new Document();

        public ePassApiTests() { Api.Initialize(); }

        public void Dispose()
        {
            // Every callback type is cleared so that a delegate from one test never runs in the
            // next.
            foreach (CustomInterfaceType type in Enum.GetValues(typeof(CustomInterfaceType)))
                Api.SetCustomFunction(type, null);
            Api.Terminate();
            doc.Dispose();
            Document.ClearStore();
        }

        static Result Code(Action action) { return Assert.Throws<ePassException>(action).Code; }

        [Fact]
        public void ListsReadersAndWaitsForADocument()
        {
            // The RFID list names two readers and the contact list names one. An unknown name
            // reports Unknown rather than throwing.
            Assert.Equal(new[] { Penta, "ICON_SCANNER_RFID_READER" }, Api.Readers(Api.READER_RFID));
            Assert.Equal(new[] { "CALREFEN GmbH SmartCard Reader 0" }, Api.Readers(Api.READER_CONTACT));
            Assert.Equal(ReaderState.Present, Api.GetReaderState(Penta, 0));
            Assert.Equal(ReaderState.Unknown, Api.GetReaderState("NO_SUCH_READER", 0));

            // With STUB_PASSPORT_DIR unset, no document is present. WaitForPassport returns an
            // empty name after its timeout, and GetReaderState waits out the full 100 ms before
            // reporting Absent.
            Environment.SetEnvironmentVariable("STUB_PASSPORT_DIR", null);
            Assert.Equal("", Api.WaitForPassport(Api.READER_ANY, 50));
            Assert.Equal(ReaderState.Absent, Api.GetReaderState(Penta, 0));
            var watch = System.Diagnostics.Stopwatch.StartNew();
            Assert.Equal(ReaderState.Absent, Api.GetReaderState(Penta, 100));
            Assert.True(watch.ElapsedMilliseconds >= 100);
            Environment.SetEnvironmentVariable("STUB_PASSPORT_DIR", doc.Dir);
            // Once the folder is back, the state turns Present within the timeout.
            Assert.Equal(ReaderState.Present, Api.GetReaderState(Penta, 5000));
            Assert.Equal(Penta, Api.WaitForPassport(Api.READER_ANY, 1000));

            Environment.SetEnvironmentVariable("STUB_DEVICES", "icon");
            // Naming a reader that the device filter excludes fails already in the Processor
            // constructor.
            Assert.Equal(Result.NoSupportedDevice, Code(() => new Processor(Penta)));
            Api.Terminate();
            // ToList runs any deferred enumeration inside the asserted action; the API is then
            // initialized again for Dispose.
            Assert.Equal(Result.NotInitialized, Code(() => Api.Readers().ToList()));
            Api.Initialize();
        }

        [Fact]
        public void ProcessorReadsTheDocumentIntoItsViews()
        {
            // Having the CSCA in the store lets passive authentication report the CS certificate.
            CertStore.AddX509Cert(Encoding.ASCII.GetBytes(Document.Csca));
            doc.Write("DG11", "FullName=ERIKSSON ANNA MARIA\nPlaceOfBirth=ZENITH\n");
            doc.Write("DG12", "IssuingAuthority=UTOPIA\n");
            using (var processor = new Processor())
            {
                // With CardAccess present, the default scenario performs PACE with the MRZ key and
                // no BAC. Terminal authentication fails, and DG3 stays unread, so its EF is null.
                processor.Perform(PerformScenario.Default, PerformOptionType.None, Document.Mrz, KeyType.MRZ);
                SessionInfo session = processor.Session;
                Assert.Equal(Penta, session.ReaderConnected);
                Assert.Equal(PerformResult.Succeeded, session.PACE);
                Assert.Equal(PerformResult.NotPerformed, session.BAC);
                Assert.Equal(PerformResult.Succeeded, session.ChipAuthentication);
                Assert.Equal(PerformResult.Succeeded, session.ActiveAuthentication);
                Assert.Equal(PerformResult.Failed, session.TerminalAuthentication);
                Assert.Equal(PerformResult.Succeeded, session.PassiveAuthentication);
                // AuthSucceeded sets flags only for the protocols that succeeded, leaving out
                // terminal authentication.
                Assert.Equal(AuthenticationType.PACE | AuthenticationType.AA | AuthenticationType.CA | AuthenticationType.PA, session.AuthSucceeded);
                Assert.True(processor.ChipInfo.ActiveAuthenticationAvailable);
                // The holder name keeps two spaces where the MRZ separates surname and given
                // names.
                Assert.Equal("L898902C3 ERIKSSON  ANNA MARIA 740812", processor.MRZData.DocumentNumber + " " + processor.MRZData.HolderName + " " + processor.MRZData.BirthDate);
                Assert.Equal("DG1,DG2,DG3,DG14,DG15", processor.CommonData.DatagroupList);
                Assert.Equal(File.ReadAllBytes(Path.Combine(doc.Dir, "DG1")), processor.EF.DG01);
                Assert.Null(processor.EF.DG03);
                Assert.Equal(ImgFormat.PNG, processor.BiometricFace.ImageFormat);
                Assert.Equal(Color.Red.ToArgb(), ((Bitmap)Image.FromStream(new MemoryStream(processor.BiometricFace.Data))).GetPixel(0, 0).ToArgb());
                DocumentSecurity security = processor.DocumentSecurity;
                Assert.Equal(5, security.Datagroups);
                // DG3 is skipped because it was not read; the other four hashes match.
                Assert.All(security.DatagroupHashes.HashInfos.Where(h => h.Datagroup != 3), h => Assert.Equal(DatagroupHashMatchType.Match, h.Match));
                Assert.Equal("DS Utopia", security.DSCertificate.Subject);
                Assert.Equal(ValidityCheckType.Valid, security.Validity.FileSignatureCheck);
                Assert.Equal(ValidityCheckType.Valid, security.Validity.DSSignatureCheck);
                Assert.Equal("CSCA Utopia", security.CSCertificate.Subject);
                Assert.Null(processor.BEIDInfo);
                Assert.Equal("ERIKSSON ANNA MARIA ZENITH UTOPIA", processor.AdditionalPersonalDetails.GetString("FullName") + " "
                    + processor.AdditionalPersonalDetails.GetString("PlaceOfBirth") + " " + processor.AdditionalDocumentDetails.GetString("IssuingAuthority"));
                // prettyJSON nests objects with four-space indentation and newline line ends.
                Assert.Contains("\"AdditionalPersonalDetails\": {\n    \"FullName\": \"ERIKSSON ANNA MARIA\",", processor.prettyJSON);
            }
            using (var processor = new Processor(Penta))
            {
                // A failed PACE is recorded in the session, and the same processor then succeeds
                // with the CAN in the light scenario.
                Assert.Equal(Result.CardErrorAccessDenied, Code(() => processor.Perform(PerformScenario.Default, PerformOptionType.None, "L898902C3674081221204158", KeyType.MRZ)));
                Assert.Equal(PerformResult.Failed, processor.Session.PACE);
                processor.Perform(PerformScenario.MRTD_DL_LIGHT, PerformOptionType.NoDisconnect, "123456", KeyType.CAN);
                Assert.Equal(PerformResult.Succeeded, processor.Session.PACE);
                Assert.Equal("CAN", processor.Session.UsedKey);
            }
        }

        [Fact]
        public void PropertyMapsAndListsKeepValues()
        {
            using (var map = new MapObject())
            using (var inner = new MapObject())
            using (var list = new ListObject())
            {
                map.Set("Name", "Anna");
                map.Set("Age", 42);
                map.Set("Ratio", 0.5);
                map.Set("Raw", new byte[] { 1, 2, 3 });
                inner.Set("City", "Zenith");
                map.Set("Address", inner);
                // Changing inner after storing it does not reach the map, which still reports
                // Zenith.
                inner.Set("City", "changed");
                // Setting index 2 of an empty list leaves indexes 0 and 1 reading as empty
                // strings; index 3 does not exist.
                list.Set(2, Encoding.ASCII.GetBytes("third"));
                map.Set("Items", list);
                // Keys come back in insertion order.
                Assert.Equal(new[] { "Name", "Age", "Ratio", "Raw", "Address", "Items" }, map.Keys);
                Assert.Equal("Anna 42 0.5", map.GetString("Name") + " " + map.GetInt("Age") + " " + map.GetDouble("Ratio"));
                Assert.Equal(new byte[] { 1, 2, 3 }, map.GetBlob("Raw"));
                // Lookups behave differently on absence and type. GetString returns null for a
                // missing key, and GetMapObject and GetListObject return null on a wrong type.
                // GetInt throws InvalidParameter for a string and PropertyNotFound for a missing
                // key.
                Assert.Null(map.GetString("Missing"));
                Assert.Equal("Zenith", map.GetMapObject("Address").GetString("City"));
                Assert.Equal(new[] { "", "", "third" }, map.GetListObject("Items").asStrings());
                Assert.Null(map.GetMapObject("Name"));
                Assert.Null(map.GetListObject("Address"));
                Assert.Equal(Result.PropertyNotFound, Code(() => list.GetString(3)));
                Assert.Equal(Result.InvalidParameter, Code(() => map.GetInt("Name")));
                Assert.Equal(Result.PropertyNotFound, Code(() => map.GetInt("Missing")));
            }
            Api.MaxAPDUSize = 1024;
            Assert.Equal(1024, Api.MaxAPDUSize);
        }

        [Fact]
        public void CertStoreHoldsCertificatesAndLists()
        {
            X509Cert csca = CertStore.AddX509Cert(Encoding.ASCII.GetBytes(Document.Csca));
            CertStore.AddX509Cert(File.ReadAllBytes(Path.Combine(doc.Dir, "DS")));
            CertStore.AddCVCert(CertItemType.CV, Encoding.ASCII.GetBytes("HolderReference=UTCVCA00001\nAuthorityReference=UTCVCA00001\n"));
            Masterlist masterlist = CertStore.AddMasterlist(Encoding.ASCII.GetBytes("Issuer=UN\n-----\nSubjectCommon=CSCA Atlantis\nSubjectCountry=AT\n"));
            // Any counts the two X509 certificates, the CV certificate and the master list.
            Assert.Equal(2, CertStore.GetCount(CertItemType.X509));
            Assert.Equal(4, CertStore.GetCount(CertItemType.Any));
            Assert.Equal("UT CSCA Utopia", CertStore.GetX509Cert(0).SubjectCountry + " " + CertStore.GetX509Cert(0).SubjectCommon);
            Assert.Equal("DS Utopia", csca.Childs.Single().SubjectCommon);
            // A master list's embedded certificates are reached through GetChild on its CertItem.
            Assert.Equal("AT", new CertItem(CertItemType.Masterlist, 0).GetChild(0).GetString("SubjectCountry"));
            Assert.Equal("UN: 1 certificates", masterlist.GetString("Info"));
            Assert.Single(CertStore.CVCerts);
            // With no revocation list stored, index 0 is an InvalidParameter.
            Assert.Equal(Result.InvalidParameter, Code(() => CertStore.GetRevocationlist(0)));
        }

        [Fact]
        public void CustomFunctionsGiveThePaceKeyAndTheChipKeySlot()
        {
            // DG14 gets two keys, and the SOD is resealed so that its hash still matches.
            doc.Write("DG14", "chip authentication key 0\nchip authentication key 1\n");
            doc.Seal();
            int slot = 0;
            // The PACE callback replaces the unusable "no key" MRZ with the CAN. The CA callback
            // returns the current loop value of slot as KeySlot and fails unless the library
            // reports two keys.
            Api.SetCustomFunction(CustomInterfaceType.PACE_Select, (type, obj) => { obj.Set("Key", "123456"); obj.Set("KeyType", (int)KeyType.CAN); return Result.Succeeded; });
            Api.SetCustomFunction(CustomInterfaceType.CA_Select, (type, obj) => { obj.Set("KeySlot", slot); return obj.GetInt("Keys") == 2 ? Result.Succeeded : Result.Failed; });
            for (slot = 1; slot <= 2; slot++)
                using (var processor = new Processor())
                {
                    processor.Perform(PerformScenario.Default, PerformOptionType.None, "no key", KeyType.MRZ);
                    Assert.Equal("Succeeded CAN", processor.Session.PACE + " " + processor.Session.UsedKey);
                    // Slot 1 succeeds and slot 2 fails.
                    Assert.Equal(slot == 1 ? PerformResult.Succeeded : PerformResult.Failed, processor.Session.ChipAuthentication);
                }
        }

        [Fact]
        public void CustomFunctionsGiveTheTerminalChainSignAndLog()
        {
            var log = new List<string>();
            Api.LogLevel = LogLevel.Info;
            Api.SetCustomLoggingFunction(info => { log.Add(info.LogLevel + " " + info.Message); return Result.Succeeded; });
            // The chain callback builds a DV certificate issued by the CVCA reference the library
            // passes in, then the terminal certificate with its key.
            Api.SetCustomFunction(CustomInterfaceType.TA_GetCertChain, (type, obj) =>
            {
                using (var chain = new ListObject())
                {
                    chain.Set(0, Encoding.ASCII.GetBytes("HolderReference=UTDV00001\nAuthorityReference=" + obj.GetString("CVCA") + "\n"));
                    chain.Set(1, Encoding.ASCII.GetBytes("HolderReference=UTIS00001\nAuthorityReference=UTDV00001\nKey=terminal-key\n"));
                    obj.Set("CertChain", chain);
                }
                return Result.Succeeded;
            });
            foreach (string key in new[] { "wrong-key", "terminal-key" })
            {
                var challenges = new List<string>();
                // The signature is the lowercase hex SHA-256 of the key bytes followed by the
                // challenge, the same form Document.Sha produces.
                Api.SetCustomFunction(CustomInterfaceType.TA_SignChallenge, (type, obj) =>
                {
                    byte[] challenge = obj.GetBlob("Challenge");
                    challenges.Add(obj.GetString("HolderReference"));
                    using (var sha = SHA256.Create())
                        obj.Set("Signature", Encoding.ASCII.GetBytes(BitConverter.ToString(sha.ComputeHash(Encoding.ASCII.GetBytes(key).Concat(challenge).ToArray())).Replace("-", "").ToLowerInvariant()));
                    return Result.Succeeded;
                });
                using (var processor = new Processor())
                {
                    processor.Perform(PerformScenario.MRTD_DL_FULL, PerformOptionType.None, Document.BacKey, KeyType.MRZ);
                    // Only the matching key passes terminal authentication and opens DG3. Each run
                    // asks for exactly one signature, for the terminal certificate.
                    Assert.Equal(key == "terminal-key" ? PerformResult.Succeeded : PerformResult.Failed, processor.Session.TerminalAuthentication);
                    Assert.Equal(key == "terminal-key", processor.EF.DG03 != null);
                }
                Assert.Equal(new[] { "UTIS00001" }, challenges);
            }
            Assert.True(Api.HasCustomFunction(CustomInterfaceType.TA_SignChallenge));
            Api.SetCustomFunction(CustomInterfaceType.TA_SignChallenge, null);
            Api.SetCustomLoggingFunction(null);
            Api.LogLevel = LogLevel.None;
            // At Info level with the logging callback set, the success message is captured and no
            // Debug messages are.
            Assert.Contains("Info terminal authentication: succeeded", log);
            Assert.DoesNotContain(log, m => m.StartsWith("Debug"));
        }
    }
}
