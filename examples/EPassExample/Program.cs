/*
 * Exercises two e-passport APIs in turn: first the handle API through Framework and Passport, then
 * the property-tree API through Api and Processor. Both read the same MRZ and the same CSCA text.
 * WriteSamplePassport writes the chip files in dependency order: the data groups first, then a DS
 * record signed with the CSCA text, then an SOD whose hashes are read back from the written data
 * groups and which is signed with the DS text. Any exception that escapes ends the run with exit
 * code 1, and a full run returns 0.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Calrefen.EPass;
using Calrefen.EPass.Certificates;
using Calrefen.EPass.Types;
using Api3 = Calrefen.ePass;

// Runs the jobs of the e-passport library in sequence and prints what they give. The document is
// read from STUB_PASSPORT_DIR; when that is unset, a sample passport is written to a temp folder.
class Program
{
    const string Mrz = "P<UTOERIKSSON<<ANNA<MARIA<<<<<<<<<<<<<<<<<<<L898902C36UTO7408122F1204159ZE184226B<<<<<10";
    const string Csca = "SubjectCommon=CSCA Utopia\nSubjectCountry=UT\nIssuerCommon=CSCA Utopia\nValidFrom=20200101\nValidUntil=20400101\n";

    static int Main()
    {
        if (Environment.GetEnvironmentVariable("STUB_PASSPORT_DIR") == null)
            WriteSamplePassport(Path.Combine(Path.GetTempPath(), "epass-example"));
        try
        {
            // Calrefen.EPass: the handle API
            Framework fw = Framework.Instance;
            // The handler is attached before InitializeFramework, so log events raised from that
            // call onward reach the console.
            fw.logEvent += (s, e) => Console.WriteLine("  log: " + e.LogMessage);
            fw.InitializeFramework(new LoggingOptions(new[] { LogFlag.Authentication }));
            Console.WriteLine("Readers: " + string.Join(", ", fw.GetPassportReaderList()));
            Passport passport = fw.GetPassport(Device.PentaScanner, ShareMode.Shared);
            passport.Initialize(ShareMode.Shared);
            // Only an EPassException is caught here, and the run goes on to PACE after printing
            // its result code. Any other exception ends the run through the outer catch.
            try { passport.Authenticate(AuthenticationType.BAC, "L898902C3674081221204158", SecretType.MRZ); }
            catch (EPassException e) { Console.WriteLine("BAC with a wrong MRZ: " + e.ResultCode); }
            passport.Authenticate(AuthenticationType.PACE, Mrz, SecretType.MRZ);
            Console.WriteLine("Data groups: " + string.Join(",", passport.GetDatagroups(FileType.COM)) + ", MRZ: " + passport.GetMrz(1));
            // Index 0 throws when the data group gives no image, which sends the run to the outer
            // catch.
            BiometricImage face = passport.GetImages(2)[0];
            Console.WriteLine("Face: " + face + ", as PNG: " + fw.ConvertImage(face, ImageFormat.Png).Data.Length + " bytes");
            passport.PerformChipAuthentication();
            passport.PerformActiveAuthentication();
            // The mode is set before the certificate and master list are added and before
            // CheckFileSignature runs. Both store entries are built from the same Csca text that
            // WriteSamplePassport used to sign the DS record.
            fw.PassiveAuthenticationMode = PassiveAuthenticationMode.LocalStorage;
            fw.CertStore.AddCertificate(new X509Certificate(Encoding.ASCII.GetBytes(Csca)));
            fw.CertStore.AddMasterList(new MasterList(Encoding.ASCII.GetBytes("Issuer=UN\n-----\n" + Csca)));
            Console.WriteLine("Passive authentication valid: " + passport.CheckFileSignature(FileType.SOD).AllValid() + ", DG2 hash: " + passport.CheckDatagroupHash(2));
            Console.WriteLine("Store: " + fw.CertStore.GetRootCertificates().Length + " certificate(s), " + fw.CertStore.GetAllMasterLists()[0]);
            Console.WriteLine("APDU to the page scanner's RFID reader: " + fw.SendAPDU(Device.PentaScanner, new byte[] { 0xFF, 0xCA, 0x00, 0x00, 0x00 }));
            // The passport is released before the framework is finalised; the Api3 section then
            // runs on its own initialisation.
            passport.Release();
            fw.FinalizeFramework();

            // Calrefen.ePass: the property-tree API
            Api3.Api.Initialize();
            Api3.Api.LogLevel = Api3.LogLevel.Info;
            Api3.Api.SetCustomLoggingFunction(info => { Console.WriteLine("  log3: " + info.Message); return Api3.Result.Succeeded; });
            Console.WriteLine("RFID readers: " + string.Join(", ", Api3.Api.Readers(Api3.Api.READER_RFID)) + "; document on " + Api3.Api.WaitForPassport(Api3.Api.READER_ANY, 1000));
            // The using block disposes the processor before the custom logging function is cleared
            // and the API is terminated.
            using (var processor = new Api3.Processor())
            {
                processor.Perform(Api3.PerformScenario.Default, Api3.PerformOptionType.None, Mrz, Api3.KeyType.MRZ);
                Console.WriteLine("Session: PACE " + processor.Session.PACE + ", CA " + processor.Session.ChipAuthentication + ", PA " + processor.Session.PassiveAuthentication);
                Console.WriteLine("MRZ data: " + processor.MRZData.HolderName + ", " + processor.MRZData.DocumentNumber + "; data groups " + processor.CommonData.DatagroupList);
                Console.WriteLine("Face: " + processor.BiometricFace.ImageFormat + ", " + processor.BiometricFace.Data.Length + " bytes; DS " + processor.DocumentSecurity.DSCertificate.Subject);
            }
            Api3.Api.SetCustomLoggingFunction(null);
            Api3.Api.Terminate();
            return 0;
        }
        catch (Exception e)
        {
            Console.WriteLine("Failed: " + e.Message);
            return 1;
        }
    }

    // The chip's files as the reader stand-in reads them (see the stand-in's header).
    static void WriteSamplePassport(string dir)
    {
        Directory.CreateDirectory(dir);
        // Sets the variable for this process only, so the library calls later in Main see the
        // folder while the caller's environment stays unchanged.
        Environment.SetEnvironmentVariable("STUB_PASSPORT_DIR", dir);
        Action<string, byte[]> write = (name, data) => File.WriteAllBytes(Path.Combine(dir, name), data);
        var face = new MemoryStream();
        // A 4x4 blank bitmap saved as BMP becomes the face image that is stored in DG2.
        new Bitmap(4, 4).Save(face, System.Drawing.Imaging.ImageFormat.Bmp);
        write("DG1", Tlv(0x61, Tlv(0x5F1F, Encoding.ASCII.GetBytes(Mrz))));
        write("DG2", Tlv(0x75, Tlv(0x5F2E, face.ToArray())));
        write("DG14", Encoding.ASCII.GetBytes("chip authentication key"));
        write("DG15", Encoding.ASCII.GetBytes("active authentication key"));
        write("COM", Tlv(0x60, Tlv(0x5F01, Encoding.ASCII.GetBytes("0107")).Concat(Tlv(0x5C, new byte[] { 0x61, 0x75, 0x6E, 0x6F })).ToArray()));
        write("CardAccess", Encoding.ASCII.GetBytes("PACE"));
        string ds = Sign("SubjectCommon=DS Utopia\nIssuerCommon=CSCA Utopia\nValidFrom=20200101\nValidUntil=20400101\n", Csca);
        write("DS", Encoding.ASCII.GetBytes(ds));
        // Must run after DG1, DG2, DG14 and DG15 are written, because it hashes the files already
        // on disk. Each line reads like "DG1=<64 hex digits>".
        string sod = string.Concat(new[] { 1, 2, 14, 15 }.Select(dg => "DG" + dg + "=" + Sha(File.ReadAllBytes(Path.Combine(dir, "DG" + dg))) + "\n"));
        write("SOD", Encoding.ASCII.GetBytes(Sign(sod, ds)));
    }

    /// <summary>
    /// Appends a signature line to the text: the hash of the signer text followed by the text. The
    /// signature is chained, so signing SOD with ds covers DS's own signature line.
    /// </summary>
    static string Sign(string text, string signer) { return text + "Signature=" + Sha(Encoding.ASCII.GetBytes(signer + text)) + "\n"; }

    /// <summary>
    /// SHA-256 gives 32 bytes, printed as 64 lowercase hex digits with the dashes of BitConverter
    /// removed.
    /// </summary>
    static string Sha(byte[] data) { return BitConverter.ToString(SHA256.Create().ComputeHash(data)).Replace("-", "").ToLowerInvariant(); }

    static byte[] Tlv(int tag, byte[] value)
    {
        // Tags above 0xFF take two bytes: 0x5F1F gives {0x5F, 0x1F}, while 0x61 stays as {0x61}.
        // Tags wider than two bytes are not handled.
        var head = tag > 0xFF ? new[] { (byte)(tag >> 8), (byte)tag } : new[] { (byte)tag };
        // This is a BER length field: 10 bytes gives {0x0A}, 200 bytes gives {0x81, 0xC8}, and 300
        // bytes gives {0x82, 0x01, 0x2C}. Values of 65536 bytes or more would lose their high
        // bits.
        var len = value.Length < 0x80 ? new[] { (byte)value.Length } : value.Length < 0x100 ? new byte[] { 0x81, (byte)value.Length } : new byte[] { 0x82, (byte)(value.Length >> 8), (byte)value.Length };
        return head.Concat(len).Concat(value).ToArray();
    }
}
