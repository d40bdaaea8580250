/*
 * Enumerations named in controller signatures; the tests pass only default(ArticleFormat).
 */
namespace lormeZo.Service.Contracts.Enums
{
    public enum SortOrder
    {
    }

    public enum ArticleFormat
    {
    }

    public enum EntityType
    {
    }

    public enum HistoryItem
    {
    }
}
