/*
 * Selects one of three search modes: ALL, USB or ETH.
 */
namespace LannoTia.Search.Domain
{
    public enum SearchMode
    {
        ALL,
        USB,
        ETH
    }
}
