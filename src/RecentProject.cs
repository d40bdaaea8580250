/*
 * Serializable entry for the list of recently opened projects, written by both the XML and JSON
 * serializers. The preview image is stored only as a Base64 string in PreviewImageBase64. The
 * PreviewImage byte-array view is excluded from both serializers and converts on every access, so
 * the image is written only once.
 */
using Lormezo.Core.Serialization;
using System;
using System.IO;
using System.Xml.Serialization;

namespace Lormezo.Core
{
    [Serializable]
    public class RecentProject
    {
        public string Title { get; set; }

        public string Filename { get; set; }

        public bool IsPinned { get; set; }

        public bool IsServerProject { get; set; } = false;

        public string PreviewImageBase64 { get; set; }

        public string Description { get; set; }

        public int ArticleCount { get; set; }

        public string Author { get; set; }

        public string Login { get; set; }

        public string Password { get; set; }

        public string ProjectId { get; set; }

        public ServerConnection ServerConnection { get; set; }

        public DateTime LastAccessed { get; set; }

        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public byte[] PreviewImage
        {
            get
            {
                // Decodes on every read and returns a new array; a malformed Base64 string throws
                // FormatException here instead of returning null.
                if (this.PreviewImageBase64 != null)
                {
                    MemoryStream ms = new MemoryStream(Convert.FromBase64String(this.PreviewImageBase64));
                    return ms.ToArray();
                }
                else
                    return null;
            }
            set
            {
                // Null clears the stored string, and any failure while encoding also leaves it
                // null instead of throwing.
                if (value != null)
                {
                    try
                    {
                        this.PreviewImageBase64 = Convert.ToBase64String(value);
                    }
                    catch (Exception)
                    {
                        this.PreviewImageBase64 = null;
                    }
                }
                else
                    this.PreviewImageBase64 = null;
            }
        }
    }
}
