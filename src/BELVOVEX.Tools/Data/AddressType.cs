/*
 * Kind of a postal address; the member name is written as the vCard ADR parameter.
 */
namespace BELVOVEX.Tools.Data
{
    public enum AddressType
    {
        Work
    }
}
