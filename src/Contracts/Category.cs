/*
 * Category identified by a numeric Id, which keys the controller's category cache.
 */
namespace lormeZo.Service.Contracts.Data
{
    public class Category
    {
        public long Id { get; set; }
    }
}
