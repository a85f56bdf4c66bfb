/*
 * Stages of install progress notifications: start, per-resource progress, finish.
 */
namespace Installer.Model
{
    public enum InstallState
    {
        Begin,
        InProgress,
        End,
    }
}
