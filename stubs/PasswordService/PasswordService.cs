// STAND-IN: PasswordService. The real class decodes strings that the program keeps hidden from
// a reader (licence and mail credentials). This project does not decode them, so this stand-in
// keeps the members its callers use and refuses to decode anything. It is compiled into
// PalSist.Business.Model (see README).
using System;

namespace Teltebex.PalSist.Business.Model
{
    public class PasswordService
    {
        public string EncryptedPassword { get; set; }

        /// <summary>
        /// Always throws: the hidden strings are not decoded in this build.
        /// </summary>
        public string DecryptWithByteArray()
        {
            throw new NotSupportedException("PasswordService is a stand-in: hidden strings are not decoded in this build.");
        }
    }
}
