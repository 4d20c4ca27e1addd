/*
 * Renders a vCard-style TEL line: the PhoneNumberType enum member name as the parameter, then the
 * number and a newline.
 */
using System;
using System.Text;

namespace BELVOVEX.Tools.Data
{
    public class TelephoneNumber
    {
        public string PhoneNumber { get; set; }

        public TelephoneNumberType PhoneNumberType;

        public override string ToString()
        {
            StringBuilder line = new StringBuilder();
            line.Append("TEL;" + Enum.GetName(typeof(TelephoneNumberType), PhoneNumberType) + ":");
            line.Append(PhoneNumber + Environment.NewLine);

            return line.ToString();
        }
    }
}
