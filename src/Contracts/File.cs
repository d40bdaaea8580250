/*
 * Metadata for one project file. The controller tests look files up by Id or by Filename and hand
 * the found File object to each per-file operation.
 */
using System;

namespace lormeZo.Service.Contracts.Data
{
    public class File
    {
        public string Id { get; set; }
        public string Filename { get; set; }
        public string Description { get; set; }
        public string FileType { get; set; }
        public string Url { get; set; }
        public bool Exists { get; set; }
        public bool IsReference { get; set; }
        public long Size { get; set; }
        public DateTime? CreateDate { get; set; }
        public DateTime? ModifyDate { get; set; }
    }
}
