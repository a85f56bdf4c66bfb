/*
 * Actions an installer run can perform, with explicit values from zero.
 */
namespace Installer.Model
{
    public enum InstallerAction
    {
        Install = 0,
        Uninstall = 1,
        Upgrade = 2,
    }
}
