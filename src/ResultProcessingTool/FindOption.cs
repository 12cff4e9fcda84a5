/*
 * Ways to locate an item, by TSRID or by path.
 */
namespace ResultProcessingTool
{
    public enum FindOption
    {
        InvalidOptions,
        FindByTSRID,
        FindByPath
    }
}
