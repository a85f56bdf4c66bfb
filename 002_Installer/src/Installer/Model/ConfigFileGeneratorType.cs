/*
 * Values selecting a config file variant; numbering starts at one.
 */
namespace Installer.Model
{
    public enum ConfigFileGeneratorType
    {
        DotNet4Support = 1,
        DotNet4Support_Crystal2008 = 2
    }
}
