/*
 * Detail levels ordered by value; LogBook passes a message when its level is no higher than the
 * threshold.
 */
namespace BELVOVEX.Log
{
    public enum LogDetail
    {
        None = 0b00,
        Error = 0b01,
        Information = 0b10,
        Any = 0b11
    }
}
