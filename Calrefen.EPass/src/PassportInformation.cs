/*
 * Holds a fixed snapshot of three properties of a document: its EAC version, access protocol and
 * flags. Only library code creates it, through the internal constructor.
 * Passport.PassportInformation caches it after the first successful request.
 */
using System;
using Calrefen.EPass.Types;

namespace Calrefen.EPass
{
    public class PassportInformation
    {
        EacVersion eacVersion;
        PassportFlags flags;
        AccessProtocol accessProtocol;

        internal PassportInformation(EacVersion eacVersion, AccessProtocol accessProtocol, PassportFlags flags)
        {
            this.eacVersion = eacVersion;
            this.accessProtocol = accessProtocol;
            this.flags = flags;
        }
        public EacVersion EacVersion
        {
            get { return eacVersion; }
        }

        public PassportFlags PassportFlags
        {
            get { return flags; }
        }

        public AccessProtocol AccessProtocol
        {
            get { return accessProtocol; }
        }


        public override string ToString()
        {
            // A null flags value is printed as the text "null" instead of throwing.
            return   "EacVersion: "+eacVersion.ToString()+" /Flags: "+ (flags!=null ? flags.ToString():"null")+" /AccessProtocol: "+accessProtocol.ToString();
        }

    }
}
