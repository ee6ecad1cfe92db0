/*
 * Writes the files of one sample travel document into a new temporary folder and points the
 * library's reader at it through process-wide environment variables. Because those variables are
 * shared by the whole process, test parallelization is disabled for the assembly. The constructor
 * writes the data groups, COM, CardAccess, CAN and a DS certificate signed over the CSCA text. It
 * then calls Seal, which writes an SOD listing SHA-256 hashes of DG1, DG2, DG3, DG14 and DG15. A
 * test that overwrites one of those groups with Write has to call Seal again for the SOD to match.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EPass.Tests
{
    /// <summary>
    /// Writes the files of one document for the reader stand-in (STUB_PASSPORT_DIR) and sets the
    /// stand-in's settings; every test starts from a fresh one.
    /// </summary>
    public class Document : IDisposable
    {
        public const string Mrz = "P<UTOERIKSSON<<ANNA<MARIA<<<<<<<<<<<<<<<<<<<L898902C36UTO7408122F1204159ZE184226B<<<<<10";
        /// <summary>
        /// Three pieces of the second MRZ line: its first ten characters, then the seven starting
        /// at offset 13, then the seven starting at offset 21.
        /// </summary>
        public const string BacKey = "L898902C367408122" + "1204159";
        /// <summary>
        /// Key=value text that signs the DS certificate and that tests also add to the store as the
        /// root.
        /// </summary>
        public const string Csca = "SubjectCommon=CSCA Utopia\nSubjectCountry=UT\nIssuerCommon=CSCA Utopia\nValidFrom=20200101\nValidUntil=20400101\n";
        /// <summary>
        /// The GUID in N form gives each instance its own folder.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "epass-" + Guid.NewGuid().ToString("N"));
        public readonly string RfidLog;

        public Document()
        {
            Directory.CreateDirectory(Dir);
            RfidLog = Path.Combine(Dir, "rfid.log");
            // Cleared so that a device filter such as "icon", set by an earlier test, does not
            // carry over.
            Environment.SetEnvironmentVariable("STUB_DEVICES", null);
            Environment.SetEnvironmentVariable("STUB_RFID_LOG", RfidLog);
            Environment.SetEnvironmentVariable("STUB_PASSPORT_DIR", Dir);
            Write("DG1", Tlv(0x61, Tlv(0x5F1F, Encoding.ASCII.GetBytes(Mrz))));
            Write("DG2", Tlv(0x75, Tlv(0x7F61, Tlv(0x7F60, Tlv(0x5F2E, Encoding.ASCII.GetBytes("FAC\0").Concat(Png(Color.Red)).ToArray())))));
            Write("DG3", Tlv(0x63, Tlv(0x5F2E, Png(Color.Blue))));
            Write("DG14", Encoding.ASCII.GetBytes("chip authentication key"));
            Write("DG15", Encoding.ASCII.GetBytes("active authentication key"));
            // EPassTests expects these five tags under 0x5C to be read back as data groups 1, 2,
            // 3, 14 and 15. The first three equal the outer tags of DG1 to DG3 above.
            Write("COM", Tlv(0x60, Tlv(0x5F01, Encoding.ASCII.GetBytes("0107")).Concat(Tlv(0x5F36, Encoding.ASCII.GetBytes("040000")))
                .Concat(Tlv(0x5C, new byte[] { 0x61, 0x75, 0x63, 0x6E, 0x6F })).ToArray()));
            Write("CVCA", Tlv(0x42, Encoding.ASCII.GetBytes("UTCVCA00001")));
            Write("CardAccess", Encoding.ASCII.GetBytes("PACE"));
            Write("CAN", Encoding.ASCII.GetBytes("123456"));
            // SerialNumber 0815 is the serial that a revocation list in EPassTests marks as
            // revoked.
            Write("DS", Sign("SubjectCommon=DS Utopia\nSubjectCountry=UT\nIssuerCommon=CSCA Utopia\nSerialNumber=0815\nValidFrom=20200101\nValidUntil=20400101\n", Csca));
            Seal();
        }

        /// <summary>Writes the SOD over the current data groups, signed by the DS certificate.</summary>
        public void Seal()
        {
            var sod = new StringBuilder("Algorithm=SHA-256\n");
            foreach (int dg in new[] { 1, 2, 3, 14, 15 })
                sod.Append("DG" + dg + "=" + Sha(File.ReadAllBytes(Path.Combine(Dir, "DG" + dg)))).Append('\n');
            // The signer is the whole DS file, Signature line included, so rewriting DS also
            // breaks the SOD signature.
            Write("SOD", Encoding.ASCII.GetBytes(Sign(sod.ToString(), File.ReadAllText(Path.Combine(Dir, "DS")))));
        }

        public void Write(string name, byte[] data) { File.WriteAllBytes(Path.Combine(Dir, name), data); }
        public void Write(string name, string text) { File.WriteAllText(Path.Combine(Dir, name), text); }

        /// <summary>
        /// The signature is the SHA-256 of the signer followed by the text, appended as a last
        /// line. Changing either string, even the Algorithm line, changes it.
        /// </summary>
        public static string Sign(string text, string signer) { return text + "Signature=" + Sha(Encoding.ASCII.GetBytes(signer + text)) + "\n"; }

        public static string Sha(byte[] data)
        {
            using (var sha = SHA256.Create())
                return BitConverter.ToString(sha.ComputeHash(data)).Replace("-", "").ToLowerInvariant();
        }

        public static byte[] Tlv(int tag, byte[] value)
        {
            var head = tag > 0xFF ? new[] { (byte)(tag >> 8), (byte)tag } : new[] { (byte)tag };
            // Lengths below 0x80 take one byte, lengths up to 0xFF get an 0x81 prefix, and longer
            // ones get 0x82 plus two bytes. For example, a 200-byte value is encoded as 81 C8.
            var len = value.Length < 0x80 ? new[] { (byte)value.Length } : value.Length < 0x100 ? new byte[] { 0x81, (byte)value.Length } : new byte[] { 0x82, (byte)(value.Length >> 8), (byte)value.Length };
            return head.Concat(len).Concat(value).ToArray();
        }

        public static byte[] Png(Color color, ImageFormat format = null)
        {
            using (var bitmap = new Bitmap(3, 2, PixelFormat.Format24bppRgb))
            using (var stream = new MemoryStream())
            {
                for (int x = 0; x < 3; x++)
                    for (int y = 0; y < 2; y++)
                        bitmap.SetPixel(x, y, color);
                // A 3 by 2 bitmap of one color lets tests check any pixel; BMP can be requested to
                // exercise conversion.
                bitmap.Save(stream, format ?? ImageFormat.Png);
                return stream.ToArray();
            }
        }

        /// <summary>Empties the library's certificate store (shared by both APIs).</summary>
        public static void ClearStore()
        {
            var store = Calrefen.EPass.Framework.Instance.CertStore;
            foreach (var cert in store.GetRootCertificates())
                store.RemoveCertificate(cert);
            foreach (var list in store.GetAllRevocationLists())
                store.RemoveRevocationList(list);
            foreach (var list in store.GetAllMasterLists())
                store.RemoveMasterList(list);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("STUB_PASSPORT_DIR", null);
            Environment.SetEnvironmentVariable("STUB_DEVICES", null);
            Directory.Delete(Dir, true);
        }
    }
}
