using System;

namespace Calrefen.EPass.Types
{
    /// <summary>
    /// Defines the Result Type for the card.
    /// </summary>
    public enum Result
    {
        /// <summary>
        /// Unknown state
        /// </summary>
        Undefined = -1,

        /// <summary>
        /// The function or action succeeded. No error.
        /// </summary>
        Success = 0,

        /// <summary>
        /// A generic error occurred in the function performed.
        /// </summary>
        FunctionFailed = 1,

        /// <summary>
        /// The function or action requested is not supported.
        /// </summary>
        NotSupported = 2,

        /// <summary>
        /// No valid license or activation code is available to execute this action.
        /// </summary>
        NoValidLicense = 3,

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

        /// <summary>
        /// The item could not be added because it already exists.
        /// </summary>
        ItemExists = 14,

        /// <summary>
        /// A general error with the smartcard occured.../// </summary>
        CardError = 20,

        /// <summary>
        /// A communication failure with the card has ocurred.../// </summary>
        CardErrorCommunicationFailure = 21,

        /// <summary>
        /// The operation could not be completed because the command or instruction given is invalid for this card.../// </summary>
        CardErrorInvalidCommand = 22,

        /// <summary>
        /// The operation could not be completed because the passed values for the command or instruction is invalid for this card.../// </summary>
        CardErrorInvalidParameter = 23,

        /// <summary>
        /// The operation could not be completed because the identifier given is not valid for a file on this card.../// </summary>
        CardErrorInvalidReference = 24,

        /// <summary>
        /// The operation could not be completed because the file or directory requested was not found on this card.../// </summary>
        CardErrorFileNotFound = 25,

        /// <summary>
        /// The operation could not be completed because the passed secret is invalid for this card and no further tries are left.../// </summary>
        CardErrorAccessDenied = 26,

        /// <summary>
        /// The operation could not be completed because no certificate holder reference could be extracted for the Certificate Holder Authorization
        /// Template passed ( 0x53 ).
        /// </summary>
        UnknownCertificateHolderReference = 30,

        /// <summary>
        /// The operation could not be completed because no certificate authority reference could be extracted for the Certificate Holder Authorization
        /// Template passed ( 0x53 ).
        /// </summary>
        UnknownCertificateAuthorityReference = 31,

        /// <summary>
        /// The operation could not be completed because the chip and the certificates sent by the terminal there is no matching certificate chain.
        /// </summary>
        BuildCertificateChainFailed = 32,

        /// <summary>
        /// The operation could not be completed because the passed key reference or key identifier is not valid.
        /// </summary>
        InvalidKeyReference = 33,

        /// <summary>
        /// The operation could not be completed because basic checks on the certificate failed ( checks of version, timestamps, identifiers ).
        /// </summary>
        InvalidCertificate = 34,

        /// <summary>
        /// The operation could not be completed because the selection of the ICC application and/or directory file failed.
        /// </summary>
        SelectApplicationFailed = 35,

        /// <summary>
        /// No response received from the configured remote server.
        /// </summary>
        RemoteServiceNoResponse = 40,

        /// <summary>
        /// No authentication at the remote server because the authentication key or certificate was wrong or invalid.
        /// </summary>
        RemoteServiceAuthenticationError = 41,

        /// <summary>
        /// Communication problem with the remote server.
        /// </summary>
        RemoteServiceCommunicationError = 42,

        /// <summary>
        /// No supported device was found for the specified ePassApi3 session object.
        /// </summary>
        NoSupportedDevice = 201,
    }
}
