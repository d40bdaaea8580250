/*
 * Obsolete serializable term record that mirrors the id, title and create/modify audit fields of
 * an ArticleEntry and converts to and from it. Fields marked OptionalField may be missing from
 * older serialized data without making deserialization fail. The display colour is kept apart from
 * MarkColor and falls back to it on first read.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;
using lormeZo.Service.Contracts.Data;

namespace Lormezo.Core
{
    [Serializable][Obsolete]
    public class TermEntry 
    {
        public string Id;
        public string Title;
        [OptionalField]
        public string MarkColor;
        [OptionalField]
        public DateTime? ModifyDate;
        [OptionalField]
        public string ModifyUser;
        [OptionalField]
        public DateTime? CreateDate;
        [OptionalField]
        public string CreateUser;

        /// <summary>
        /// Backing field for Color; it is not marked OptionalField and takes MarkColor on the first
        /// read while it is null.
        /// </summary>
        private string color;

        public TermEntry() {}

        public TermEntry(string id, string title)
        {
            Id = id;
            Title = title;
        }

        /// <summary>
        /// Stamps creation and modification with the current local time. The longer constructors
        /// then overwrite these stamps with the values passed in, even when those values are null.
        /// </summary>
        public TermEntry(string id, string title, string color) : this(id, title)
        {
            MarkColor = color;
            Color = color;
            ModifyDate = DateTime.Now;
            CreateDate = DateTime.Now;
        }
        public TermEntry(string id, string title, string color, DateTime? createDate, string createUser) : this(id, title, color)
        {
            CreateDate = createDate;
            CreateUser = createUser;
        }
        public TermEntry(string id, string title, string color, DateTime? createDate, string createUser, DateTime? modifyDate, string modifyUser) : this(id, title, color)
        {
            ModifyDate = modifyDate;
            ModifyUser = modifyUser;
            CreateDate = createDate;
            CreateUser = createUser;
        }

        public override string ToString()
        {
            return Title;
        }

        /// <summary>
        /// Returns null for the colour texts WindowText, ControlText and 0; every other value,
        /// including null, is returned as it is.
        /// </summary>
        public string Color {
            get
            {
                if (color == null)
                    color = MarkColor;

                if (color != "WindowText" && color != "ControlText" && color != "0") return color;
                return null;
            }
            set
            {
                color = value;
            }
        }

        /// <summary>
        /// Copies only the id, title and audit fields, so MarkColor and Color stay null on the new
        /// entry.
        /// </summary>
        public static TermEntry FromArticleEntry(ArticleEntry articleEntry)
        {
            return new TermEntry()
            {
                Id = articleEntry.Id,
                CreateDate = articleEntry.CreateDate,
                CreateUser = articleEntry.CreateUser,
                ModifyDate = articleEntry.ModifyDate,
                ModifyUser = articleEntry.ModifyUser,
                Title = articleEntry.Title
            };
        }

        /// <summary>
        /// The reverse mapping; colour is not carried over, so a round trip through ArticleEntry
        /// drops it.
        /// </summary>
        public ArticleEntry ToArticleEntry()
        {
            return new ArticleEntry()
            {
                Id = this.Id,
                CreateDate = this.CreateDate,
                CreateUser = this.CreateUser,
                ModifyDate = this.ModifyDate,
                ModifyUser = this.ModifyUser,
                Title = this.Title
            };
        }
    }
}
