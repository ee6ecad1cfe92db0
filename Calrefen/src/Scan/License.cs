using System;
using System.Collections.Generic;
using System.Text;

namespace Calrefen.Scan
{
    /// <summary>
    /// Provides Calrefen Scanner license functions.
    /// </summary>
    public class License
    {
        private Device parent;

        /// <summary>
        /// License
        /// </summary>
        /// <param name="par"></param>
        internal License(Device par)
        {
            parent = par;
        }

        /// <summary>
        /// Store a license
        /// </summary>
        /// <param name="license">License data as string</param>
        public void Store(string license)
        {
            ApiException.AssertTrue(ScanApiNative.DeviceLicenseStore(parent.handle, license));
        }

        /// <summary>
        /// Retrieve the license with a specific GUID
        /// </summary>
        /// <param name="id">GUID of a license</param>
        /// <exception cref="ApiException">Thrown when license does not exist or ca not be accessed</exception>
        /// <returns>License as String</returns>
        public string Retrieve(Guid id)
        {
            // Requesting size for buffer
            int size = ScanApiNative.DeviceLicenseRetrieveSize(parent.handle, id.ToString());
            ApiException.AssertTrue(size > 0);

            // Retrieving license
            StringBuilder license = new StringBuilder(size);
            ApiException.AssertTrue(ScanApiNative.DeviceLicenseRetrieve(parent.handle, id.ToString(), license, size));

            return license.ToString();
        }

        /// <summary>
        /// Check for existence of license with a specific GUID
        /// </summary>
        /// <param name="id">GUID of a license</param>
        /// <returns>true if license exists, false otherwise</returns>
        public bool Exists(Guid id)
        {
            return ScanApiNative.DeviceLicenseExists(parent.handle, id.ToString());
        }

        /// <summary>
        /// Removes license with specific GUID
        /// </summary>
        /// <param name="id">GUID of a license</param>
        public void Remove(Guid id)
        {
            if (Exists(id))
            {
                // Removing license
                ApiException.AssertTrue(ScanApiNative.DeviceLicenseRemove(parent.handle, id.ToString()));
            }
        }

        /// <summary>
        /// Returns all available license GUIDs.
        /// </summary>
        public Guid[] Guids
        {
            get
            {
                List<Guid> result = new List<Guid>();

                // Retrieving all GUIDs
                int num = ScanApiNative.DeviceLicenseGetCount(parent.handle); 
                ApiException.AssertTrue(num >= 0);

                // For each license
                for (int i = 0; i < num; i++)
                {
                    // Retrieving size for GUID
                    int size = ScanApiNative.DeviceLicenseGetGuidSize(parent.handle, i);

                    if (size > 0) 
                    {
                        // Retrieving GUID
                        StringBuilder guid = new StringBuilder(size);
                        ApiException.AssertTrue(ScanApiNative.DeviceLicenseGetGuid(parent.handle, i, guid, size));

                        // Adding GUID to result
                        result.Add(new Guid(guid.ToString()));
                    }
                }

                // Returning all GUIDs as array
                return result.ToArray();
            }
        }

    }
}
