/*
 * Carries the personal fields that Passport.GetEIDSamPersonalDetails parses from data group 1. The
 * internal constructor fills the auto-properties once, and their private setters keep them fixed
 * afterwards. Every value, including the dates, stays a string as delivered by the parser. Parsing
 * is repeated on each call, so each call returns a new object.
 */
using System;

namespace Calrefen.EPass.Types
{
    public class EIDSamPersonalDetails
    {
        public String Name { get; private set; }
        public String SexCode { get; private set; }
        public String EthnicCode { get; private set; }
        public String BirthDate { get; private set; }
        public String Address { get; private set; }
        public String IdNumber { get; private set; }
        public String Issuer { get; private set; }
        public String EffectDate { get; private set; }
        public String ExpiryDate { get; private set; }


        /// <summary>
        /// Each parameter is stored unchanged in the property of the same name. All nine are
        /// strings, so argument order is the only thing tying values to fields, and a swap would
        /// not be caught by the compiler.
        /// </summary>
        internal EIDSamPersonalDetails(String _Name,
                                       String _SexCode,
                                       String _EthnicCode,
                                       String _BirthDate,
                                       String _Address,
                                       String _IdNumber,
                                       String _Issuer,
                                       String _EffectDate,
                                       String _ExpiryDate)
        {
            this.Name = _Name;
            this.SexCode = _SexCode;
            this.EthnicCode = _EthnicCode;
            this.BirthDate = _BirthDate;
            this.Address = _Address;
            this.IdNumber = _IdNumber;
            this.Issuer = _Issuer;
            this.EffectDate = _EffectDate;
            this.ExpiryDate = _ExpiryDate;
        }
    }
}
