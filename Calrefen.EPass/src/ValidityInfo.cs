using System;

namespace Calrefen.ePass
{
    /// <summary>
    /// Represents the results of a validity operation.
    /// </summary>
    public class ValidityInfo : MapObject
    {
        internal ValidityInfo(PropertyInfo info) : base (info) { }

        /**
         * The digest calculated.
         */
        public Byte[] Digests
        {
            get { return GetBlob("Digests"); }
        }

        /**
         * The signing time from the signer info.
         */
        public String SigningTime
        {
            get { return GetString("SigningTime"); }
        }

        /// <summary>
        /// Emulates better behaviour for the checks.
        /// </summary>
        /// <param name="type">The type as integer.</param>
        private ValidityCheckType _to_ValidityCheckType(int type, bool checkperiod = false)
        {
            if (type == 0) return ValidityCheckType.Invalid;
            else if (type == 1) return ValidityCheckType.Valid;
            else if (checkperiod && type == 2) return ValidityCheckType.NotYetValid;
            else return ValidityCheckType.Unknown;
        }

        /// <summary>
        /// The check state of the DS period.
        /// </summary>
        public ValidityCheckType DSPeriodCheck
        {
            get { return _to_ValidityCheckType(GetInt("DSPeriodCheckEnum", -1), true); }
        }
 
        /// <summary>
        /// The check state of the CS period.
        /// </summary>
        public ValidityCheckType CSPeriodCheck
        {
            get { return _to_ValidityCheckType(GetInt("CSPeriodCheckEnum", -1), true); }
        }

        /// <summary>
        /// The check state of the digest compare.
        /// </summary>
        public ValidityCheckType DigestCheck
        {
            get { return _to_ValidityCheckType(GetInt("DigestCheckEnum", -1)); }
        }

        /// <summary>
        /// The check state of the file signature.
        /// </summary>
        public ValidityCheckType FileSignatureCheck
        {
            get { return _to_ValidityCheckType(GetInt("FileSignatureCheck", -1)); }
        }

        /// <summary>
        /// The check state of the DS signature.
        /// </summary>
        public ValidityCheckType DSSignatureCheck
        {
            get { return _to_ValidityCheckType(GetInt("DSSignatureCheck", -1)); }
        }

        /// <summary>
        /// The check state of the result.
        /// </summary>
        public ValidityCheckType Result
        {
            get { return _to_ValidityCheckType(GetInt("ResultEnum", -1)); }
        }
    }
};
