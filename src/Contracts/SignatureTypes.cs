/*
 * Declares the data types that appear only in controller method signatures. None of them holds
 * state, so an instance differs from another only by identity, and null is the only other value a
 * caller can pass.
 */
namespace lormeZo.Service.Contracts.Data
{
    // The types below stand only in the signatures of IProjectController and BaseProjectController.

    public class CategoryGroup
    {
    }

    public class Note
    {
    }

    public class Alias
    {
    }

    public class History
    {
    }

    public class Citation
    {
    }

    public class Entity
    {
    }

    public class EntityContext
    {
    }

    public class ArticleNode
    {
    }

    public class LoadOptions
    {
    }

    public class SearchResult
    {
    }

    public class SearchQuery
    {
    }

    public class ArticleVersion
    {
    }

    public class RecycleBinItem
    {
    }

    public class FeatureEntity
    {
    }
}
