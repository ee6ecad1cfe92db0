/*
 * Exposes the passport kit's certificate database through one shared object. Every operation is
 * forwarded to the single EPassFunctions instance, so all changes land in that one store. Saving
 * and loading the database, adding and removing certificates, and handling revocation and master
 * lists are one-line pass-throughs whose errors come straight from EPassFunctions. Only root
 * certificate listing has logic of its own: it reads CV and X.509 certificates separately by count
 * and index, then joins them into one array with the CV certificates first.
 */
using System.Collections.Generic;
using Calrefen.EPass.Certificates;

namespace Calrefen.EPass
{
    /// <summary>
    /// The certificate store manages the EPassFunctions internal certificate database
    /// </summary>
    public class CertificateStore
    {
        /// <summary>
        /// CertificateStore instance
        /// </summary>
        private static CertificateStore instance;

        /// <summary>
        /// Instance of the CertificateStore class. Use this property to access the class and its members.
        /// </summary>
        public static CertificateStore Instance
        {
            get
            {
                // Created on the first read of Instance; later reads return the same object, so
                // every caller works through one wrapper.
                if (instance == null)
                {
                    instance = new CertificateStore();
                }
                return instance;
            }
        }

        /// <summary>
        /// The private constructor leaves Instance as the only way to get a CertificateStore. The
        /// class holds no data of its own, since all data lives behind EPassFunctions.
        /// </summary>
        private CertificateStore()
        {
        }

        /// <summary>
        /// Saves the complete EPassFunctions internal certificate database to a file. The stored content can be loaded with LoadCertificateDatabase().
        /// </summary>
        /// <param name="filename">Path to the database file that will be created or overwriten</param>
        public void SaveCertificateDatabase(string filename)
        {
            // Nothing is cached in this class, so the file reflects every earlier Add and Remove
            // call made through EPassFunctions.
            EPassFunctions.Instance.SaveCertificateDatabase(filename);
        }

        /// <summary>
        /// Loads a certificate database from a file. The certificates will be stored directly in the EPassFunctions internal certificate database.
        /// </summary>
        /// <param name="filename">Path to the database file</param>
        public void LoadCertificateDatabase(string filename)
        {
            // Loaded entries go into the same EPassFunctions store that every method here reads,
            // so the getters see them as soon as this returns. Whether loading replaces or merges
            // existing entries is decided by EPassFunctions.
            EPassFunctions.Instance.LoadCertificateDatabase(filename);
        }

        /// <summary>
        /// Adds a certificate to the EPassFunctions internal certificate database
        /// </summary>
        /// <param name="cert">The certificate to be added</param>
        public void AddCertificate(Certificate cert)
        {
            // This wrapper does no checks of its own; validation and duplicate handling are left
            // to EPassFunctions, and a null cert is passed on unchanged.
            EPassFunctions.Instance.AddCertificate(cert);
        }

        /// <summary>
        /// Removes a certificate from the EPassFunctions internal certificate database
        /// </summary>
        /// <param name="cert">The certificate to be removed</param>
        public void RemoveCertificate(Certificate cert)
        {
            EPassFunctions.Instance.RemoveCertificate(cert);
        }

        /// <summary>
        /// Gets all root certifates from the current store. Root certificates are those certificates that have been added with AddCertificate() and that didn't have to be added
        /// to the store as it has been determined that other certificates referenced them.
        /// </summary>
        public Certificate[] GetRootCertificates()
        {
            // CV certificates are gathered first and X.509 second, so they keep that order in the
            // result. For example, 2 CV roots and 3 X.509 roots give a five-element array whose
            // elements 2 to 4 are the X.509 ones.
            CvCertificate[] cvCerts = GetCvRootCertificates();
            X509Certificate[] x509Certs = GetX509RootCertificates();

            int length = cvCerts.Length + x509Certs.Length;
            List<Certificate> certs = new List<Certificate>();

            for (int i = 0; i < cvCerts.Length; i++)
            {
                certs.Add(cvCerts[i]);
            }

            for (int i = 0; i < x509Certs.Length; i++)
            {
                certs.Add(x509Certs[i]);
            }

            // ToArray copies the list into a new array, so callers can reorder or overwrite its
            // slots without touching the store.
            return certs.ToArray();
        }

        private CvCertificate[] GetCvRootCertificates()
        {
            // The count and every indexed fetch pass the same null argument, so indices 0 to cnt-1
            // refer to the list that the count describes. A count of zero gives an empty array and
            // makes no fetch calls.
            int cnt = EPassFunctions.Instance.GetCvCertificateCount(null);
            CvCertificate[] certs = new CvCertificate[cnt];
            for (int i = 0; i < cnt; i++)
            {
                certs[i] = EPassFunctions.Instance.GetCvCertificate(null, i);
            }
            return certs;
        }

        private X509Certificate[] GetX509RootCertificates()
        {
            // Uses the same count-then-index pattern as GetCvRootCertificates, but with the X.509
            // calls of EPassFunctions.
            int cnt = EPassFunctions.Instance.GetX509CertificateCount(null);
            X509Certificate[] certs = new X509Certificate[cnt];
            for (int i = 0; i < cnt; i++)
            {
                certs[i] = EPassFunctions.Instance.GetX509Certificate(null, i);
            }
            return certs;
        }

        /// <summary>
        /// Adds a certificate revocation list to the internal store. Rovocation lists can be added even if the corresponding certificate cannot be found in the certificate store.
        /// </summary>
        /// <param name="revocationList">The CertificateRevocationList to add</param>
        public void AddRevocationList(RevocationList revocationList)
        {
            EPassFunctions.Instance.AddRevocationList(revocationList);
        }

        /// <summary>
        /// Gets all certificate revocation lists from the internal store.
        /// </summary>
        /// <returns>An array of all CertificateRevocationLists currently stored within the epass framework internal store</returns>
        public RevocationList[] GetAllRevocationLists()
        {
            // The array is returned exactly as EPassFunctions gives it; this wrapper neither
            // copies nor filters it.
            return EPassFunctions.Instance.GetAllRevocationLists();
        }

        /// <summary>
        /// Removes a certificate revocation list from the internal certificate store.
        /// </summary>
        /// <param name="revocationList">The CertificateRevocationList to remove</param>
        public void RemoveRevocationList(RevocationList revocationList)
        {
            EPassFunctions.Instance.RemoveRevocationList(revocationList);
        }

        /// <summary>
        /// Adds a master list to the internal store.
        /// </summary>
        /// <param name="masterList">The MasterList to add</param>
        public void AddMasterList(MasterList masterList)
        {
            // Master list calls mirror the revocation list calls: add, get all and remove each go
            // straight to EPassFunctions, and no state is kept here.
            EPassFunctions.Instance.AddMasterList(masterList);
        }

        /// <summary>
        /// Gets all master lists from the internal store.
        /// </summary>
        /// <returns>An array of all MasterList currently stored within the epass framework internal store</returns>
        public MasterList[] GetAllMasterLists()
        {
            return EPassFunctions.Instance.GetAllMasterLists();
        }

        /// <summary>
        /// Removes a master list from the internal certificate store.
        /// </summary>
        /// <param name="masterList">The MasterList to remove</param>
        public void RemoveMasterList(MasterList masterList)
        {
            EPassFunctions.Instance.RemoveMasterList(masterList);
        }
    }
}
