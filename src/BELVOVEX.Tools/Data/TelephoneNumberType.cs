/*
 * Kind of a telephone number; the member name is written as the vCard TEL parameter.
 */
namespace BELVOVEX.Tools.Data
{
    public enum TelephoneNumberType
    {
        Office,
        Cell,
        Fax
    }
}
