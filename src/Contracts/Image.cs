/*
 * Pairs an article Id with a file name, both plain strings.
 */
namespace lormeZo.Service.Contracts.Data
{
    public class Image
    {
        public string ArticleId { get; set; }
        public string Filename { get; set; }
    }
}
