using System;
using System.Collections.Generic;
using Calrefen.ePassInternal;

namespace Calrefen.ePass
{
    /// <summary>
    /// The central certificate store API. This object can be used to obtain
    /// protocol items (Masterlists, Revocationlist, ...), due certificates
    /// (X509) and CV certificates (such as CVCA).
    /// 
    /// The store per se is organized in an abstract manner, to facilitate
    /// access to the cached certificates. The items can be backed either by
    /// files or reside in memory and can be both. If it is backed by both,
    /// and it is altered, the file backing is lost.
    /// </summary>
    public class CertStore
    {
        /// <summary>
        /// Gets the number of items in store of the specified type.
        /// </summary>
        /// <param name="type">One of ePassCertType.</param>
        public static Int32 GetCount(CertItemType type) 
        {
            int count = 0;
            ePassNative.AssertApi3(ePassNative.ePassCertStoreCount(type, ref count));
            return count;
        }

        /// <summary>
        /// Gets a generic protocol or certificate item.
        /// </summary>
        /// <param name="type">The type of the item.</param>
        /// <param name="index">The index of the item.</param>
        /// <returns></returns>
        public static CertItem GetItem(CertItemType type, Int32 index)
        {
            return new CertItem(type, index);
        }

        /// <summary>
        /// Returns the specified X509 certificate.
        /// </summary>
        /// <param name="index">The index of the X509 certificate.</param>
        public static X509Cert GetX509Cert(Int32 index)
        {
            return new X509Cert(index);
        }

        /// <summary>
        /// Returns the specified CV certificate.
        /// </summary>
        /// <param name="index">The index of the CV certificate.</param>
        public static CVCert GetCVCert(Int32 index)
        {
            return new CVCert(index);
        }

        /// <summary>
        /// Returns the specified masterlist.
        /// </summary>
        /// <param name="index">The index of the masterlist item.</param>
        public static Masterlist GetMasterlist(Int32 index)
        {
            return new Masterlist(index);
        }

        /// <summary>
        /// Returns the specified revocationlist.
        /// </summary>
        /// <param name="index">The index of the the revocationlist item.</param>
        public static Revocationlist GetRevocationlist(Int32 index)
        {
            return new Revocationlist(index);
        }


        /// <summary>
        /// Adds a generic protocol or certificate item to the memory store.
        /// </summary>
        /// <param name="type">The type of the item.</param>
        /// <param name="data">The data blob of the certificate.</param>
        /// <returns></returns>
        public static CertItem AddItem(CertItemType type, byte[] data)
        {
            return new CertItem(type, data);
        }

        /// <summary>
        /// Adds a X509 to the memory store.
        /// </summary>
        /// <param name="data">The data blob of the certificate.</param>
        public static X509Cert AddX509Cert(byte[] data)
        {
            return new X509Cert(data);
        }

        /// <summary>
        /// Adds a CV certificate to the memory store.
        /// </summary>
        /// <param name="type">The type of the item.</param>
        /// <param name="data">The data blob of the certificate.</param>
        public static CVCert AddCVCert(CertItemType type, byte[] data)
        {
            return new CVCert(data);
        }

        /// <summary>
        /// Adds a Masterlist to the memory store.
        /// </summary>
        /// <param name="data">The data blob of the masterlist.</param>
        public static Masterlist AddMasterlist(byte[] data)
        {
            return new Masterlist(data);
        }

        /// <summary>
        /// Adds a Revocationlist to the memory store.
        /// </summary>
        /// <param name="data">The data blob of the revocationlist</param>
        public static Revocationlist AddRevocationlist(byte[] data)
        {
            return new Revocationlist(data);
        }

        /// <summary>
        /// Yields all present X509 certificates.
        /// </summary>
        public static IEnumerable<X509Cert> X509Certs
        {
            get
            {
                int count = GetCount(CertItemType.X509);
                for (int i = 0; i < count; i++)
                    yield return new X509Cert(i);
                yield break;
            }
        }

        /// <summary>
        /// Yields all present CV certificates.
        /// </summary>
        public static IEnumerable<CVCert> CVCerts
        {
            get
            {
                int count = GetCount(CertItemType.CV);
                for (int i = 0; i < count; i++)
                    yield return new CVCert(i);
                yield break;
            }
        }


        /// <summary>
        /// Yields all present masterlists.
        /// </summary>
        public static IEnumerable<Masterlist> Masterlists
        {
            get
            {
                int count = GetCount(CertItemType.Masterlist);
                for (int i = 0; i < count; i++)
                    yield return new Masterlist(i);
                yield break;
            }
        }
        /// <summary>
        /// Yields all present revocationlists.
        /// </summary>
        public static IEnumerable<Revocationlist> Revocationlists
        {
            get
            {
                int count = GetCount(CertItemType.Revocationlist);
                for (int i = 0; i < count; i++)
                    yield return new Revocationlist(i);
                yield break;
            }
        }
    }
};
