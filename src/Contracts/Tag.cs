/*
 * Tag with a single Title property; the tests build tags from a title alone.
 */
namespace lormeZo.Service.Contracts.Data
{
    public class Tag
    {
        public string Title { get; set; }
    }
}
