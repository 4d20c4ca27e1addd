/*
 * Imported with "using static" by several controllers; none of its members is used by the files in the build yet.
 */
namespace TALDAREN.Controllers
{
    public static class Localization
    {
    }
}
