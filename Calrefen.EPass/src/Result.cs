namespace Calrefen.ePass
{
    /// <summary>
    /// Several result codes that describe the reason for failures.
    /// </summary>
    public enum Result : int
    {
        /// <summary>
        /// the action could not changed
        /// </summary>
        Undefined = -1,

        #region General failures

        /// <summary>
        /// The function or action succeeded. No error.
        /// </summary>
        Succeeded = 0,

        /// <summary>
        /// A generic error occurred in the function performed.
        /// </summary>
        Failed = 1,

        /// <summary>
        /// The function or action requested is not supported.
        /// </summary>
        NotSupported = 2,

        /// <summary>
        /// The system, a module or a resource, is not initialized.
        /// </summary>
        NotInitialized = 4,

        /// <summary>
        /// A passed parameter is invalid.
        /// </summary>
        InvalidParameter = 5,

        /// <summary>
        /// The handle passed as a parameter is invalid.
        /// </summary>
        InvalidReference = 6,

        /// <summary>
        /// The client is rejected to perform the given action.
        /// </summary>
        Rejected = 7,

        /// <summary>
        /// The buffer the client is providing is to small to hold the output value.
        /// </summary>
        InsufficientBuffer = 8,

        /// <summary>
        /// The requested property could not be found in the map.
        /// </summary>
        PropertyNotFound = 9,

        #endregion

        #region Data and File related failures

        /// <summary>
        /// A file can not be found on the chip (file does not exist or not available).
        /// </summary>
        FileNotFound = 10,

        /// <summary>
        /// A write operation failed.
        /// </summary>
        WriteFailed = 11,

        /// <summary>
        /// The decoding of an object failed. Please check if the system supports decoding of these objects.
        /// </summary>
        DecodingFailed = 12,

        /// <summary>
        /// The encoding of an object failed. Please check if the system supports encoding of these objects.
        /// </summary>
        EncodingFailed = 13,

        #endregion

        #region Smartcard failures

        /// <summary>
        /// A general error with the smartcard occured.../// </summary>
        CardError = 20,

        /// <summary>
        /// A communication failure with the card has ocurred.../// </summary>
        CardErrorCommunicationFailed = 21,

        /// <summary>
        /// The operation could not be completed because the command or instruction given is invalid for this card.../// </summary>
        CardErrorInvalidCommand = 22,

        /// <summary>
        /// The operation could not be completed because the passed values for the command or instruction is invalid for this card.../// </summary>
        CardErrorInvalidParameter = 23,

        /// <summary>
        /// The operation could not be completed because the file or directory requested was not found on this card.../// </summary>
        CardErrorFileNotFound = 24,

        /// <summary>
        /// The operation could not be completed because the passed secret is invalid for this card and no further tries are left.../// </summary>
        CardErrorAccessDenied = 25,

        /// <summary>
        /// The operation could not be completed because no certificate holder reference could be extracted for the Certificate Holder Authorization
        /// Template passed ( 0x53 ).
        /// </summary>
        UnknownCertificateHolderRef = 30,

        /// <summary>
        /// The operation could not be completed because no certificate authority reference could be extracted for the Certificate Holder Authorization
        /// Template passed ( 0x53 ).
        /// </summary>
        UnknownCertificateAuthorityRef = 31,

        /// <summary>
        /// The operation could not be completed because the chip and the certificates sent by the terminal there is no matching certificate chain.
        /// </summary>
        CertificateChainFailed = 32,

        /// <summary>
        /// The operation could not be completed because the passed key reference or key identifier is not valid.
        /// </summary>
        InvalidKeyRef = 33,

        /// <summary>
        /// The operation could not be completed because basic checks on the certificate failed ( checks of version, timestamps, identifiers ).
        /// </summary>
        InvalidCertificate = 34,

        /// <summary>
        /// The operation could not be completed because the selection of the ICC application or directory failed.
        /// </summary>
        SelectApplicationFailed = 35,

        #endregion

        #region Special failures

        /// <summary>
        /// No supported device was found for the specified ePassApi3.DotNET.Processor object.
        /// </summary>
        NoSupportedDevice = 201

        #endregion

    }
}
