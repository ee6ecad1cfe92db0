/*
 * Exposes the data read from a document as typed objects. Each property getter looks up a named
 * entry through the inherited GetPropertyInfo and wraps the result in a new object of the matching
 * type, or returns null when the lookup returns null. The getters keep no state of their own.
 * Every read repeats the lookup and returns a fresh wrapper instead of a cached one, so two reads
 * of the same property give distinct instances. BEIDFiles is the one exception: it passes the map
 * object from GetMapObject through unchanged.
 */
using System;

namespace Calrefen.ePass
{
    public sealed class Processor : ProcessorBase
    {
        /// <summary>
        /// The identifier defaults to "Any", and the base always receives ProcessorOptionType.None,
        /// so the SimplePropTree option is never set through this constructor.
        /// </summary>
        public Processor(String identifier = "Any") : base(identifier, ProcessorOptionType.None) { }

        public SessionInfo Session
        {
            get
            {
                // The string literal is the only link to the underlying entry, and renaming the C#
                // property does not change it. Keep the key text as it is when refactoring.
                var info = GetPropertyInfo("Session");
                // The conditional keeps a null lookup result from reaching the SessionInfo
                // constructor; every wrapped getter below repeats this guard.
                return info == null ? null : new SessionInfo(info);
            }
        }

        public ChipInfo ChipInfo
        {
            get
            {
                var info = GetPropertyInfo("ChipInfo");
                return info == null ? null : new ChipInfo(info);
            }
        }

        public CommonData CommonData
        {
            get
            {
                var info = GetPropertyInfo("CommonData");
                return info == null ? null : new CommonData(info);
            }
        }

        public DocumentSecurity DocumentSecurity
        {
            get
            {
                var info = GetPropertyInfo("DocumentSecurity");
                return info == null ? null : new DocumentSecurity(info);
            }
        }

        public EFInfo EF
        {
            get
            {
                var info = GetPropertyInfo("EF");
                return info == null ? null : new EFInfo(info);
            }
        }

        /// <summary>
        /// Unlike the other getters, this one applies no null check and no wrapper; whatever
        /// GetMapObject returns for "BEIDFiles" is handed to the caller directly.
        /// </summary>
        public MapObject BEIDFiles
        {
            get { return GetMapObject("BEIDFiles"); }
        }

        public MRZData MRZData
        {
            get
            {
                var info = GetPropertyInfo("MRZData");
                return info == null ? null : new MRZData(info);
            }
        }

        public BiometricInfo BiometricFace
        {
            get
            {
                // Face is wrapped as a single BiometricInfo, while the finger, eye and other
                // entries below are wrapped as BiometricList.
                var info = GetPropertyInfo("BiometricFace");
                return info == null ? null : new BiometricInfo(info);
            }
        }

        public BiometricList BiometricFinger
        {
            get
            {
                var info = GetPropertyInfo("BiometricFinger");
                return info == null ? null : new BiometricList(info);
            }
        }

        public BiometricList BiometricEye
        {
            get
            {
                var info = GetPropertyInfo("BiometricEye");
                return info == null ? null : new BiometricList(info);
            }
        }

        public BiometricList BiometricOther
        {
            get
            {
                var info = GetPropertyInfo("BiometricOther");
                return info == null ? null : new BiometricList(info);
            }
        }

        /// <summary>
        /// DisplayedImage, SignatureImage, OptionalPortraitImage, OptionalSignatureImage and
        /// BEIDPhoto all use the ImageInfo wrapper, and only the key string tells them apart.
        /// </summary>
        public ImageInfo DisplayedImage
        {
            get
            {
                var info = GetPropertyInfo("DisplayedImage");
                return info == null ? null : new ImageInfo(info);
            }
        }

        public ImageInfo SignatureImage
        {
            get
            {
                var info = GetPropertyInfo("SignatureImage");
                return info == null ? null : new ImageInfo(info);
            }
        }

        public AdditionalPersonalDetails AdditionalPersonalDetails
        {
            get
            {
                var info = GetPropertyInfo("AdditionalPersonalDetails");
                return info == null ? null : new AdditionalPersonalDetails(info);
            }
        }

        public AdditionalDocumentDetails AdditionalDocumentDetails
        {
            get
            {
                var info = GetPropertyInfo("AdditionalDocumentDetails");
                return info == null ? null : new AdditionalDocumentDetails(info);
            }
        }

        public MandatoryData MandatoryData
        {
            get
            {
                var info = GetPropertyInfo("MandatoryData");
                return info == null ? null : new MandatoryData(info);
            }
        }

        public EUDLMandatoryTextElements EUDLMandatoryTextElements
        {
            get
            {
                var info = GetPropertyInfo("EUDLMandatoryTextElements");
                return info == null ? null : new EUDLMandatoryTextElements(info);
            }
        }

        public OptionalLicenseHolderInformation OptionalLicenseHolderInformation
        {
            get
            {
                var info = GetPropertyInfo("OptionalLicenseHolderInformation");
                return info == null ? null : new OptionalLicenseHolderInformation(info);
            }
        }

        public OptionalIssuingAuthorityDetails OptionalIssuingAuthorityDetails
        {
            get
            {
                var info = GetPropertyInfo("OptionalIssuingAuthorityDetails");
                return info == null ? null : new OptionalIssuingAuthorityDetails(info);
            }
        }

        /// <summary>
        /// Because this returns the same ImageInfo type as DisplayedImage, a caller cannot tell the
        /// source from the returned object alone and must track which property it read.
        /// </summary>
        public ImageInfo OptionalPortraitImage 
        {
            get
            {
                var info = GetPropertyInfo("OptionalPortraitImage");
                return info == null ? null : new ImageInfo(info);
            }
        }

        public ImageInfo OptionalSignatureImage
        {
            get
            {
                var info = GetPropertyInfo("OptionalSignatureImage");
                return info == null ? null : new ImageInfo(info);
            }
        }

        public BEIDInfo BEIDInfo
        {
            get
            {
                var info = GetPropertyInfo("BEIDInfo");
                return info == null ? null : new BEIDInfo(info);
            }
        }

        public BEIDAddress BEIDAddress
        {
            get
            {
                var info = GetPropertyInfo("BEIDAddress");
                return info == null ? null : new BEIDAddress(info);
            }
        }

        public ImageInfo BEIDPhoto
        {
            get
            {
                var info = GetPropertyInfo("BEIDPhoto");
                return info == null ? null : new ImageInfo(info);
            }
        }

        public BEIDCardInfo BEIDCardInfo
        {
            get
            {
                var info = GetPropertyInfo("BEIDCardInfo");
                return info == null ? null : new BEIDCardInfo(info);
            }
        }

        /// <summary>
        /// The key "Authentications" differs from the wrapper type name AuthenticationInfo; the key
        /// string, not the type name, drives the lookup.
        /// </summary>
        public AuthenticationInfo Authentications
        {
            get
            {
                var info = GetPropertyInfo("Authentications");
                return info == null ? null : new AuthenticationInfo(info);
            }
        }
    }
}
