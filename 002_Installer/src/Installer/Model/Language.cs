/*
 * Languages the installer supports, with explicit numeric values from zero.
 */
namespace Installer.Model
{
    public enum Language
    {
        English = 0,
        Danish = 1,
        Norwegian = 2
    }
}
