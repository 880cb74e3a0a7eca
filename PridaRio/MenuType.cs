/*
 * Lists the eight menu entries, numbered from zero in the order shown.
 */
namespace PridaRio
{
    public enum MenuType
    {
        About,
        DTPs,
        CPGs,
        Checks,
        InfectionPrevention,
        ManualTasking,
        Search,
        Update
    }
}
