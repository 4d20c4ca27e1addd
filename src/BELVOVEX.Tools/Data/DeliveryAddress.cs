/*
 * Renders a vCard ADR line: the address type as the parameter, then the seven address fields
 * (post office box; extended address; street; locality; region; postal code; country), of which
 * box, extended address and region stay empty.
 */
using System;

namespace BELVOVEX.Tools.Data
{
    public class DeliveryAddress
    {
        public AddressType DeliveryAddressType { get; set; }
        public string Street { get; set; }
        public string Locality { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }

        public override string ToString()
        {
            return "ADR;" + Enum.GetName(typeof(AddressType), DeliveryAddressType) + ":;;" + Street + ";" + Locality + ";;" + PostalCode + ";" + Country + Environment.NewLine;
        }
    }
}
