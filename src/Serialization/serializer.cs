/*
 * Writes the program's project, article, reference, tag, image, file and index records to disk and
 * reads them back, using only static methods that share nothing but a logger. Projects are saved
 * as JSON and read as JSON first, with an XML layout as the fallback; outlines go through
 * BinaryFormatter; everything else is XML built and parsed with LINQ to XML. Most list loaders try
 * a compact layout first and, when it yields nothing, parse the same file again for PascalCase
 * records under anyType elements. Each writer's element and attribute names must match its reader,
 * because every lookup is by exact name. The File alias points at System.IO.File, so the data type
 * with the same name is always written out in full.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Newtonsoft.Json;
using Lormezo.Core.Generic;
using Lormezo.Core.resources;
using lormeZo.Service.Contracts.Data;
using File = System.IO.File;

namespace Lormezo.Core.Serialization
{
    /// <summary>
    /// Holds only static members, so no state is shared between calls besides the logger; each load
    /// or save works from its arguments and the file alone.
    /// </summary>
    public class Serializer
    {
        /// <summary>
        /// Logger the loaders use to record fallbacks and caught exceptions; its category comes
        /// from the type passed to GetLogger.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(BaseProjectController));

		/// <summary>
		/// Writes one article as an XML document whose root is Article. Id, ModifyDate and
		/// CreateDate are always written; text fields are left out when null or empty, so
		/// LoadArticle treats their absence as not set. LINQ to XML writes DateTime content in
		/// round-trip xs:dateTime form, which DateTime.TryParse reads back.
		/// </summary>
		public static void SaveArticle(ArticleEntry article, string filename)
		{
			XElement root = new XElement("Article");

			root.Add(new XElement("Id", article.Id));
			if (!String.IsNullOrEmpty(article.Title))
				root.Add(new XElement("Title", article.Title));
			root.Add(new XElement("ModifyDate", article.ModifyDate));
			root.Add(new XElement("CreateDate", article.CreateDate));
			if (!String.IsNullOrEmpty(article.ModifyUser))
				root.Add(new XElement("ModifyUser", article.ModifyUser));
			if (!String.IsNullOrEmpty(article.CreateUser))
				root.Add(new XElement("CreateUser", article.CreateUser));
			if (article.Version != null)
				root.Add(new XElement("Version", article.Version.ToString(2)));
			// PublicVersion is written from the same Version value, so both elements always carry
			// equal text.
			if (article.Version != null)
				root.Add(new XElement("PublicVersion", article.Version.ToString(2)));

			XDocument xdoc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"), root);
			xdoc.Save(filename);
		}

		#region project

		/// <summary>
		/// Serializes the whole project with Json.NET's default settings and overwrites any
		/// existing file; LoadProject tries this format first.
		/// </summary>
		public static void SaveProject(Project project, string filename)
        {
            File.WriteAllText(filename, JsonConvert.SerializeObject(project));
        }

		/// <summary>
		/// Loads a project from the file system.
		/// </summary>
		/// <param name="filename"></param>
		/// <returns></returns>
		/// <remarks>Falls back to the older XML format when the file is not valid JSON.</remarks>
		public static Project LoadProject(string filename)
        {
            // A missing file gives null without logging. Otherwise JSON is tried first, and the
            // file is parsed as XML only when Json.NET throws. Any exception in the XML path,
            // including a missing required element or a Boolean.Parse failure, is logged and
            // becomes a null result, so callers must handle null both for no file and for an
            // unreadable one.
            if (File.Exists(filename))
            {
                try
                {
                    // Created up front so that the XML branch has an instance to fill when the
                    // JSON attempt throws before project is assigned.
                    Project project = new Project();
                    try
                    {
                        // When deserialization does not throw, its result is returned as it is,
                        // even null; the XML branch runs only after an exception.
                        project = JsonConvert.DeserializeObject<Project>(File.ReadAllText(filename));
                        return project;
                    }
                    catch (Exception)
                    {
                        log.Warn("Exception in LoadProject json format");
                    }

                    // Children of the XML root are read by exact name. Id, ModifyDate, CreateUser
                    // and CreateDate are required here, because their Value is read without a null
                    // check and a missing one throws into the outer catch.
                    XElement xmlStuff = XElement.Load(filename);

                    project.Id = xmlStuff.Element("Id").Value;

                    if(xmlStuff.Element("Title") != null)
						project.Title = xmlStuff.Element("Title").Value;

                    if (xmlStuff.Element("ModifyUser") != null)
                        project.ModifyUser = xmlStuff.Element("ModifyUser").Value;

                    DateTime dt;
                    // A date that fails TryParse leaves the property at whatever the new Project
                    // holds, instead of failing the load.
                    if (DateTime.TryParse(xmlStuff.Element("ModifyDate").Value, out dt))
                        project.ModifyDate = dt;

                    project.CreateUser = xmlStuff.Element("CreateUser").Value;

                    if (DateTime.TryParse(xmlStuff.Element("CreateDate").Value, out dt))
                        project.CreateDate = dt;

                    if (xmlStuff.Element("Version") != null)
                        project.Version = xmlStuff.Element("Version").Value;

                    if (xmlStuff.Element("Description") != null)
                        project.Description = xmlStuff.Element("Description").Value;

                    if (xmlStuff.Element("DictionaryLanguage") != null)
                        project.DictionaryLanguage = xmlStuff.Element("DictionaryLanguage").Value;

                    if (xmlStuff.Element("HomeArticleId") != null)
                        project.HomeArticleId = xmlStuff.Element("HomeArticleId").Value;

                    if (xmlStuff.Element("BackgroundColor") != null)
                        project.BackgroundColor = xmlStuff.Element("BackgroundColor").Value;

                    if (xmlStuff.Element("Theme") != null)
                        project.Theme = xmlStuff.Element("Theme").Value;

                    if (xmlStuff.Element("FormatStyleTitle") != null)
                        project.FormatStyleTitle = xmlStuff.Element("FormatStyleTitle").Value;

                    // Boolean.Parse accepts True or False in any letter case; any other text
                    // throws into the outer catch, and the whole load returns null.
                    if (xmlStuff.Element("SpellAsYouType") != null)
                        project.SpellAsYouType = Boolean.Parse(xmlStuff.Element("SpellAsYouType").Value);

                    if (xmlStuff.Element("EnableLocking") != null)
                        project.EnableLocking = Boolean.Parse(xmlStuff.Element("EnableLocking").Value);

                    if (xmlStuff.Element("VersioningEnabled") != null)
                        project.IsVersioningEnabled = Boolean.Parse(xmlStuff.Element("VersioningEnabled").Value);

                    // Int32.Parse throws on non-numeric or out-of-range text, which likewise makes
                    // the load return null.
                    if (xmlStuff.Element("KeepNumberOfMajorVersions") != null)
                        project.KeepNumberOfMajorVersions = Int32.Parse(xmlStuff.Element("KeepNumberOfMajorVersions").Value);

                    if (xmlStuff.Element("AllowDuplicateTitles") != null)
                        project.AllowDuplicateTitles = Boolean.Parse(xmlStuff.Element("AllowDuplicateTitles").Value);

                    if (xmlStuff.Element("ReadOnly") != null)
                        project.IsReadOnly = Boolean.Parse(xmlStuff.Element("ReadOnly").Value);

                    if (xmlStuff.Element("IsSystem") != null)
                        project.IsSystem = Boolean.Parse(xmlStuff.Element("IsSystem").Value);

					if (xmlStuff.Element("HideSystemWarning") != null)
						project.HideSystemWarning = Boolean.Parse(xmlStuff.Element("HideSystemWarning").Value);

					return project;
                }
                catch (Exception e) { log.Error("Exception in LoadProject: ", e); }
            }
            // Reached only when the file does not exist or the XML branch threw.
            return null;
        }

		#endregion project

		#region article

		/// <summary>
		/// Reads an article written by SaveArticle. Unlike LoadProject there is no catch here, so
		/// an unreadable file, a missing Id element or a malformed version string throws to the
		/// caller; a missing file gives null.
		/// </summary>
		public static ArticleEntry LoadArticle(string filename)
		{
			if (File.Exists(filename))
			{
				ArticleEntry article = new ArticleEntry();

				XElement xmlStuff = XElement.Load(filename);

				article.Id = xmlStuff.Element("Id").Value;

				if (xmlStuff.Element("Title") != null)
					article.Title = xmlStuff.Element("Title").Value;

				if (xmlStuff.Element("ModifyUser") != null)
					article.ModifyUser = xmlStuff.Element("ModifyUser").Value;

				DateTime dt;
				// The element check and TryParse must both pass; otherwise the default from the
				// new ArticleEntry stays.
				if (xmlStuff.Element("ModifyDate") != null && DateTime.TryParse(xmlStuff.Element("ModifyDate").Value, out dt))
					article.ModifyDate = dt;

				if (xmlStuff.Element("CreateUser") != null)
					article.CreateUser = xmlStuff.Element("CreateUser").Value;

				if (xmlStuff.Element("CreateDate") != null && DateTime.TryParse(xmlStuff.Element("CreateDate").Value, out dt))
					article.CreateDate = dt;

				// new Version needs at least a major and a minor part, as in "1.2"; a single
				// number or other text throws.
				if (xmlStuff.Element("Version") != null)
					article.Version = new Version(xmlStuff.Element("Version").Value);

				// Read after Version and into the same property, so when both elements exist, the
				// PublicVersion text is what remains.
				if (xmlStuff.Element("PublicVersion") != null)
					article.Version = new Version(xmlStuff.Element("PublicVersion").Value);

				return article;
			}
			return null;
		}

		#endregion article

		#region Files

		/// <summary>
		/// Writes with an explicit UTF-8 encoding, which File.WriteAllText emits with a byte order
		/// mark; it pairs with ReadAllText below.
		/// </summary>
		public static void WriteAllText(string filename, string content)
        {
            File.WriteAllText(filename, content, System.Text.Encoding.UTF8);
        }

        /// <summary>
        /// Decodes as UTF-8; a leading byte order mark is detected and skipped rather than returned
        /// as text.
        /// </summary>
        public static string ReadAllText(string filename)
        {
            return File.ReadAllText(filename, System.Text.Encoding.UTF8);
        }

        #endregion

        #region outline

        /// <summary>
        /// Serializes the result of outline.Copy() with BinaryFormatter. FileMode.Create truncates
        /// an existing file, and FileShare.None keeps other handles out until the stream is
        /// disposed. Every object reachable from the tree must be serializable, or Serialize
        /// throws.
        /// </summary>
        public static void SaveOutline(string filename, ITree<TermEntry> outline)
        {
            BinaryFormatter bf = new BinaryFormatter();

            ITree<TermEntry> t = outline.Copy();

            using (FileStream fs = File.Open(filename, FileMode.Create, System.IO.FileAccess.Write, FileShare.None))
            {
                bf.Serialize(fs, t);
            }
        }

        /// <summary>
        /// Reads a tree written by SaveOutline. The cast throws InvalidCastException if the stored
        /// root is not an ITree&lt;TermEntry&gt;, and FileShare.Read lets other readers open the
        /// file at the same time.
        /// </summary>
        public static ITree<TermEntry> OpenOutline(string filename)
        {
            BinaryFormatter bf = new BinaryFormatter();
            // Type names in the stream are resolved through OutlineBinder instead of the default
            // lookup, so the mapping rules for stored outlines are kept there.
            bf.Binder = new OutlineBinder();

            using (FileStream fs = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return (ITree<TermEntry>)bf.Deserialize(fs);
            }
        }

        #endregion

        #region files

        /// <summary>
        /// Overload with a limit of 10, which, as traced in the other overload, means up to 11
        /// attempts and about five seconds of sleeping.
        /// </summary>
        public static bool WaitForFile(string fullPath)
        {
            return WaitForFile(fullPath, 10);
        }

        /// <summary>
        /// Waits for a file to be freed up, retrying every 500 milliseconds up to maxTries times.
        /// </summary>
        /// <param name="fullPath"></param>
        /// <param name="maxTries"></param>
        /// <returns></returns>
        public static bool WaitForFile(string fullPath, int maxTries)
        {
            // Counts attempts; the loop exits with true as soon as one exclusive open succeeds.
            // Example with maxTries 10: attempts 1 to 10 fail and each sleeps 500 ms, then attempt
            // 11 fails and 11 > 10 returns false, so the worst case is 11 opens and about 5
            // seconds. With maxTries 0 there is a single attempt and no sleep.
            int tries = 0;
            while (true)
            {
                tries++;
                try
                {
                    // FileShare.None with ReadWrite access fails while any other handle has the
                    // file open, so a successful open means the file is free. Any exception counts
                    // as busy, including a missing file, so a path that does not exist also
                    // returns false after all the retries.
                    using (FileStream fs = new FileStream(fullPath, FileMode.Open, FileAccess.ReadWrite, FileShare.None, 100))
                    {
                        // Reading one byte shows the handle is usable; on an empty file ReadByte
                        // returns -1 without throwing, so an empty file counts as free. break
                        // leaves the using block, so the stream is disposed before true is
                        // returned.
                        fs.ReadByte();
                        break;
                    }
                }
                catch (Exception)
                {
                    if (tries > maxTries)
                        return false;
                    Thread.Sleep(500);
                }
            }

            return true;
        }

        #endregion

        #region references

        /// <summary>
        /// Loads a single reference from a file.
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static Reference LoadReference(string filename)
        {
            // The root element itself is read as one reference, matching SaveReference, which
            // writes a Reference element as the document root. A missing file gives null.
            if (File.Exists(filename))
            {
                XElement xmlStuff = XElement.Load(filename);

                return GetReferenceFromElement(xmlStuff);
            }
            return null;
        }

        /// <summary>
        /// Loads all references from a file.
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static List<Reference> LoadReferences(string filename)
        {
            // First reads the Reference children of the root, the layout SaveReferences writes.
            // Only when there are none is the file loaded again and its anyType children read with
            // the same field mapping. If both are absent the result is an empty list, never null.
            List<Reference> references = new List<Reference>();

            if (File.Exists(filename))
            {
                IEnumerable<XElement> childElements = from stuff in XElement.Load(filename).Elements("Reference") select stuff;

                references = GetReferencesFromElements(childElements);
                if (references.Count == 0)
                {
                    childElements = from stuff in XElement.Load(filename).Elements("anyType") select stuff;

                    references = GetReferencesFromElements(childElements);
                }
            }

            return references;
        }

        /// <summary>
        /// Turns every element into a Reference without filtering, so the result has exactly one
        /// entry per element, even for elements whose parsing stopped partway.
        /// </summary>
        private static List<Reference> GetReferencesFromElements(IEnumerable<XElement> elements)
        {
            List<Reference> references = new List<Reference>();

            foreach (XElement thing in elements)
            {
                Reference reference = GetReferenceFromElement(thing);

                references.Add(reference);
            }

            return references;
        }

        /// <summary>
        /// Maps child elements to properties by exact name. Abstract, ISBN_ISSN and URL feed
        /// AbstractNote, ISBN and Url, and CreateXElementFromReference must use the same names.
        /// Failures are logged, not thrown: the reference comes back with whatever was set before
        /// the exception. A missing Id throws at once, so such an element yields a Reference with
        /// no fields set.
        /// </summary>
        private static Reference GetReferenceFromElement(XElement element)
        {
            Reference reference = new Reference();

            try
            {
                reference.Id = element.Element("Id").Value;

                if (element.Element("Abstract") != null)
                    reference.AbstractNote = element.Element("Abstract").Value;

                if (element.Element("CreateUser") != null)
                    reference.CreateUser = element.Element("CreateUser").Value;

                if (element.Element("Edition") != null)
                    reference.Edition = element.Element("Edition").Value;

                if (element.Element("ISBN_ISSN") != null)
                    reference.ISBN = element.Element("ISBN_ISSN").Value;

                if (element.Element("Language") != null)
                    reference.Language = element.Element("Language").Value;

                if (element.Element("ModifyUser") != null)
                    reference.ModifyUser = element.Element("ModifyUser").Value;

                if (element.Element("Number") != null)
                    reference.Number = element.Element("Number").Value;

                if (element.Element("Pages") != null)
                    reference.Pages = element.Element("Pages").Value;

                if (element.Element("Publisher") != null)
                    reference.Publisher = element.Element("Publisher").Value;

                if (element.Element("ReferenceType") != null)
                    reference.ReferenceType = element.Element("ReferenceType").Value;

                if (element.Element("Section") != null)
                    reference.Section = element.Element("Section").Value;

                if (element.Element("Title") != null)
                    reference.Title = element.Element("Title").Value;

                if (element.Element("URL") != null)
                    reference.Url = element.Element("URL").Value;

                if (element.Element("Volume") != null)
                    reference.Volume = element.Element("Volume").Value;

                DateTime dt;
                // An AccessDate that does not parse leaves the property unset instead of failing
                // the reference.
                if (element.Element("AccessDate") != null)
                {
                    if (DateTime.TryParse(element.Element("AccessDate").Value, out dt))
                        reference.AccessDate = dt;
                }

                if (element.Element("CreateDate") != null && DateTime.TryParse(element.Element("CreateDate").Value, out dt))
                    reference.CreateDate = dt;

                // Date is kept as raw text, unlike the DateTime fields around it.
                if (element.Element("Date") != null)
                    reference.Date = element.Element("Date").Value;

                if (element.Element("ModifyDate") != null && DateTime.TryParse(element.Element("ModifyDate").Value, out dt))
                    reference.ModifyDate = dt;
            }
            catch (Exception e)
            {
                log.Error("Exception in GetReferenceFromElement: ", e);
            }

            return reference;
        }

        /// <summary>
        /// Saves all references to a file.
        /// </summary>
        /// <param name="references"></param>
        /// <param name="filename"></param>
        public static void SaveReferences(List<Reference> references, string filename)
        {
            // Writes all references under a References root, one Reference element each in list
            // order, which is the element name LoadReferences looks for first. A null list throws
            // before anything is written.
            XElement root = new XElement("References");

            foreach (Reference reference in references)
            {
                XElement element = CreateXElementFromReference(reference);

                root.Add(element);
            }

            XDocument xdoc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"), root);
            xdoc.Save(filename);
        }

        /// <summary>
        /// Writes a single reference as the document root, the shape LoadReference expects.
        /// </summary>
        public static void SaveReference(Reference reference, string filename)
        {
            XElement element = CreateXElementFromReference(reference);

            XDocument xdoc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"), element);
            xdoc.Save(filename);
        }

        /// <summary>
        /// Builds the element that both save methods share. Id, ReferenceType, ModifyDate and
        /// CreateDate are always written; an XElement built with null content is empty, so a null
        /// Id or ReferenceType reloads as an empty string. The other text fields are left out when
        /// null or empty, so they reload as unset.
        /// </summary>
        private static XElement CreateXElementFromReference(Reference reference)
        {
            XElement element = new XElement("Reference");
            element.Add(new XElement("Id", reference.Id));

            if (!String.IsNullOrEmpty(reference.AbstractNote))
                element.Add(new XElement("Abstract", reference.AbstractNote));

            if (!String.IsNullOrEmpty(reference.CreateUser))
                element.Add(new XElement("CreateUser", reference.CreateUser));

            if (!String.IsNullOrEmpty(reference.Edition))
                element.Add(new XElement("Edition", reference.Edition));

            if (!String.IsNullOrEmpty(reference.ISBN))
                element.Add(new XElement("ISBN_ISSN", reference.ISBN));

            if (!String.IsNullOrEmpty(reference.Language))
                element.Add(new XElement("Language", reference.Language));

            if (!String.IsNullOrEmpty(reference.ModifyUser))
                element.Add(new XElement("ModifyUser", reference.ModifyUser));

            if (!String.IsNullOrEmpty(reference.Number))
                element.Add(new XElement("Number", reference.Number));

            if (!String.IsNullOrEmpty(reference.Pages))
                element.Add(new XElement("Pages", reference.Pages));

            if (!String.IsNullOrEmpty(reference.Publisher))
                element.Add(new XElement("Publisher", reference.Publisher));

            element.Add(new XElement("ReferenceType", reference.ReferenceType));

            if (!String.IsNullOrEmpty(reference.Section))
                element.Add(new XElement("Section", reference.Section));

            if (!String.IsNullOrEmpty(reference.Title))
                element.Add(new XElement("Title", reference.Title));

            if (!String.IsNullOrEmpty(reference.Url))
                element.Add(new XElement("URL", reference.Url));

            if (!String.IsNullOrEmpty(reference.Volume))
                element.Add(new XElement("Volume", reference.Volume));

            // A nullable date is written only when it has a value, so on reload AccessDate stays
            // empty as well.
            if (reference.AccessDate.HasValue)
                element.Add(new XElement("AccessDate", reference.AccessDate));

            // Only null is skipped here, so an empty Date string is still written and reloads as
            // an empty string.
            if (reference.Date != null)
                element.Add(new XElement("Date", reference.Date));


            element.Add(new XElement("ModifyDate", reference.ModifyDate));
            element.Add(new XElement("CreateDate", reference.CreateDate));

            return element;
        }

        #endregion

        #region tags

        /// <summary>
        /// Reads t elements whose n attribute holds the title, as SaveTags writes them. If there
        /// are none, the file is parsed again for anyType elements with a Title child. A t element
        /// without n, or an anyType without Title, throws when ToList runs the query, and nothing
        /// here catches it.
        /// </summary>
        public static List<Tag> LoadTags(string tagsFile)
        {
            List<Tag> tags = new List<Tag>();

            if (File.Exists(tagsFile))
            {
                IEnumerable<Tag> childElements = from stuff in XElement.Load(tagsFile).Elements("t")
                                                 select new Tag()
                                                 {
                                                     Title = stuff.Attribute("n").Value
                                                 };

                tags = childElements.ToList();

                if (tags.Count == 0)
                {
                    childElements = from stuff in XElement.Load(tagsFile).Elements("anyType")
                                    select new Tag()
                                    {
                                        Title = stuff.Element("Title").Value
                                    };

                    tags = childElements.ToList();
                }
            }

            return tags;
        }

        /// <summary>
        /// Writes a collection of tags to an xml file.
        /// </summary>
        /// <param name="tags"></param>
        /// <param name="filename"></param>
        public static void SaveTags(List<Tag> tags, string filename)
        {
            // Writes each tag as an empty t element with its title in attribute n. The XElement
            // constructor runs the Select at once, so a tag whose Title is null makes the
            // XAttribute constructor throw before Save is reached.
            XDocument xdoc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"),
                                           new XElement("tags", tags.Select(tag => new XElement("t", new XAttribute("n", tag.Title)))));
            xdoc.Save(filename);
        }

        #endregion

        #region images

        /// <summary>
        /// Stores each dictionary key as an a element with attribute id and one f child per image
        /// filename; for example, key x1 with files p.png and q.png becomes one a element with id
        /// x1 and two f children. Only Filename is saved, because ArticleId is rebuilt from the key
        /// on load.
        /// </summary>
        public static void SaveImages(Dictionary<string, List<Image>> imagesDictionary, string filename)
        {
            XDocument xdoc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"),
                                           new XElement("images", from imageKey in imagesDictionary.Keys
                                                                  select new XElement("a",
                                                                      new XAttribute("id", imageKey),
                                                                      from image in imagesDictionary[imageKey]
                                                                      select new XElement("f", image.Filename)
                                                                  )
                                           )
            );

            xdoc.Save(filename);
        }

        /// <summary>
        /// Rebuilds the dictionary from a elements, taking each image's ArticleId from the
        /// enclosing id. Two a elements with the same id make Dictionary.Add throw. An a element
        /// with no f children still adds its key with an empty list.
        /// </summary>
        public static Dictionary<string, List<Image>> LoadImages(string filename)
        {
            Dictionary<string, List<Image>> imagesDictionary = new Dictionary<string, List<Image>>();

            if (File.Exists(filename))
            {
                IEnumerable<XElement> childElements = from stuff in XElement.Load(filename).Elements("a") select stuff;

                foreach (XElement elem in childElements)
                {
                    string key = elem.Attribute("id").Value;
                    List<Image> images = new List<Image>();

                    IEnumerable<XElement> filenames = from stuff in elem.Elements("f") select stuff;
                    foreach (XElement fn in filenames)
                    {
                        Image image = new Image()
                        {
                            ArticleId = key,
                            Filename = fn.Value
                        };
                        images.Add(image);
                    }

                    imagesDictionary.Add(key, images);
                }

                // When the a layout yields nothing, the file is read again as a flat list of
                // anyType entries, each with Filename and ArticleId children, and they are grouped
                // by ArticleId: entries (p, A), (q, B), (r, A) give A holding p and r, and B
                // holding q.
                if (imagesDictionary.Count == 0)
                {
                    childElements = from stuff in XElement.Load(filename).Elements("anyType") select stuff;

                    foreach (XElement elem in childElements)
                    {
                        Image image = new Image();

                        image.Filename = elem.Element("Filename").Value;
                        image.ArticleId = elem.Element("ArticleId").Value;

                        if (!imagesDictionary.ContainsKey(image.ArticleId))
                        {
                            List<Image> images = new List<Image>();
                            images.Add(image);
                            imagesDictionary.Add(image.ArticleId, images);
                        }
                        else
                        {
                            List<Image> images = imagesDictionary[image.ArticleId];
                            images.Add(image);
                        }
                    }
                }
            }

            return imagesDictionary;
        }

        #endregion

        #region files

        /// <summary>
        /// Writes all files under a files root, one element each built by CreateXElementFromFile;
        /// LoadFiles reads them back.
        /// </summary>
        public static void SaveFiles(List<lormeZo.Service.Contracts.Data.File> files, string filename)
        {
            XElement root = new XElement("files");

            foreach (lormeZo.Service.Contracts.Data.File file in files)
            {
                XElement element = CreateXElementFromFile(file);

                root.Add(element);
            }

            XDocument xdoc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"), root);
            xdoc.Save(filename);
        }

        /// <summary>
        /// Writes a single file record as the document root, as LoadFile expects.
        /// </summary>
        public static void SaveFile(lormeZo.Service.Contracts.Data.File file, string filename)
        {
            XElement element = CreateXElementFromFile(file);

            XDocument xdoc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"), element);
            xdoc.Save(filename);
        }

        /// <summary>
        /// Uses short names (attribute id; elements desc, exists, name, type, url, ref, size,
        /// modified, created) that GetFileFromElement reads back. exists, ref, size and both dates
        /// are always written, with bool.ToString giving True or False for Boolean.Parse; text
        /// fields are left out when null or empty.
        /// </summary>
        private static XElement CreateXElementFromFile(lormeZo.Service.Contracts.Data.File file)
        {
            XElement element = new XElement("file");
            element.Add(new XAttribute("id", file.Id));

            if (!String.IsNullOrEmpty(file.Description))
                element.Add(new XElement("desc", file.Description));

            element.Add(new XElement("exists", file.Exists.ToString()));

            if (!String.IsNullOrEmpty(file.Filename))
                element.Add(new XElement("name", file.Filename));

			if (!String.IsNullOrEmpty(file.FileType))
				element.Add(new XElement("type", file.FileType));

			if (!String.IsNullOrEmpty(file.Url))
				element.Add(new XElement("url", file.Url));

			element.Add(new XElement("ref", file.IsReference.ToString()));
			element.Add(new XElement("size", file.Size.ToString()));
			element.Add(new XElement("modified", file.ModifyDate));
			element.Add(new XElement("created", file.CreateDate));

			return element;
        }

        /// <summary>
        /// Reads file elements in the short-name layout first. When there are none, the file is
        /// parsed again for File elements with PascalCase names; in that branch Id, ModifyDate and
        /// CreateDate are required, and a missing one throws. Nothing here catches, so errors reach
        /// the caller, while a missing file gives an empty list.
        /// </summary>
        public static List<lormeZo.Service.Contracts.Data.File> LoadFiles(string filename)
        {
            List<lormeZo.Service.Contracts.Data.File> files = new List<lormeZo.Service.Contracts.Data.File>();

            if (File.Exists(filename))
            {
                IEnumerable<XElement> elements = from stuff in XElement.Load(filename).Elements("file") select stuff;

                foreach (XElement element in elements)
                {
                    lormeZo.Service.Contracts.Data.File file = GetFileFromElement(element);

                    files.Add(file);
                }

                if (files.Count == 0)
                {
                    elements = from stuff in XElement.Load(filename).Elements("File") select stuff;

                    foreach (XElement element in elements)
                    {
                        lormeZo.Service.Contracts.Data.File file = new lormeZo.Service.Contracts.Data.File();

                        file.Id = element.Element("Id").Value;

                        if (element.Element("Description") != null)
                            file.Description = element.Element("Description").Value;

                        if (element.Element("Exists") != null)
                            file.Exists = Boolean.Parse(element.Element("Exists").Value);

                        if (element.Element("Filename") != null)
                            file.Filename = element.Element("Filename").Value;

						if (element.Element("FileType") != null)
							file.FileType = element.Element("FileType").Value;

                        if (element.Element("IsReference") != null)
                            file.IsReference = Boolean.Parse(element.Element("IsReference").Value);

                        if (element.Element("Url") != null)
                            file.Url = element.Element("Url").Value;

						// long.TryParse sets size to 0 on failure, so a size that cannot be read
						// loads as 0 instead of throwing.
						if (element.Element("Size") != null)
						{
							long size = 0;
							long.TryParse(element.Element("Size").Value, out size);
							file.Size = size;
						}

						// Dates that do not parse keep the defaults of the new File object.
						DateTime dt;
                        if (DateTime.TryParse(element.Element("ModifyDate").Value, out dt))
                            file.ModifyDate = dt;

                        if (DateTime.TryParse(element.Element("CreateDate").Value, out dt))
                            file.CreateDate = dt;

                        files.Add(file);
                    }
                }

            }

            return files;
        }

        /// <summary>
        /// Reads a single record written by SaveFile; a missing file gives null.
        /// </summary>
        public static lormeZo.Service.Contracts.Data.File LoadFile(string filename)
        {
            if (File.Exists(filename))
            {
                XElement element = XElement.Load(filename);

                return GetFileFromElement(element);
            }

            return null;
        }

        /// <summary>
        /// Requires the id attribute and the modified and created elements; if any of them is
        /// missing, a NullReferenceException reaches the caller. Boolean.Parse on exists or ref
        /// throws on any text other than true or false in any letter case.
        /// </summary>
        private static lormeZo.Service.Contracts.Data.File GetFileFromElement(XElement element)
        {
            lormeZo.Service.Contracts.Data.File file = new lormeZo.Service.Contracts.Data.File();

            file.Id = element.Attribute("id").Value;

            if (element.Element("desc") != null)
                file.Description = element.Element("desc").Value;

            if (element.Element("exists") != null)
                file.Exists = Boolean.Parse(element.Element("exists").Value);

            if (element.Element("name") != null)
                file.Filename = element.Element("name").Value;

			if (element.Element("type") != null)
				file.FileType = element.Element("type").Value;

            if (element.Element("ref") != null)
                file.IsReference = Boolean.Parse(element.Element("ref").Value);

            if (element.Element("url") != null)
                file.Url = element.Element("url").Value;

            DateTime dt;
            if(element.Element("size") != null)
            {
				long size = 0;
				long.TryParse(element.Element("size").Value, out size);
				file.Size = size;
			}

            if (DateTime.TryParse(element.Element("modified").Value, out dt))
                file.ModifyDate = dt;

            if (DateTime.TryParse(element.Element("created").Value, out dt))
                file.CreateDate = dt;

            return file;
        }

        #endregion

        #region indexes

        /// <summary>
        /// Writes a compact index with one a element per article, holding an id attribute and t,
        /// mu, cu, md and cd children for title, modify user, create user, modify date and create
        /// date. Null values become empty elements, so every child LoadIndex requires is present.
        /// </summary>
        public static void SaveIndex(List<ArticleEntry> articles, string filename)
        {
            XDocument xdoc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"),
                                           new XElement("articles", from article in articles
                                                                    select new XElement("a",
                                                                          new XAttribute("id", article.Id),
                                                                          new XElement("t", article.Title),
                                                                          new XElement("mu", article.ModifyUser),
                                                                          new XElement("cu", article.CreateUser),
                                                                          new XElement("md", article.ModifyDate),
                                                                          new XElement("cd", article.CreateDate)
                                                                          )
                                                       )
                                          );

            xdoc.Save(filename);
        }

        /// <summary>
        /// Never returns null. Exceptions inside the try are logged together with the file's whole
        /// text, and the list built so far is returned, so a failure halfway through yields only
        /// the earlier entries.
        /// </summary>
        public static List<ArticleEntry> LoadIndex(string filename)
        {
            List<ArticleEntry> articles = new List<ArticleEntry>();
            try
            {
                log.DebugFormat("LoadIndex filename: {0}", filename);
                if (File.Exists(filename))
                {
                    IEnumerable<XElement> childElements = from stuff in XElement.Load(filename).Elements("a") select stuff;

                    foreach (XElement elem in childElements)
                    {
                        DateTime dt;
                        ArticleEntry article = new ArticleEntry();
                        // The compact layout needs every child to be present; a missing one
                        // throws, and the catch below then ends the whole load.
                        article.Id = elem.Attribute("id").Value;
                        article.Title = elem.Element("t").Value;
                        article.ModifyUser = elem.Element("mu").Value;
                        article.CreateUser = elem.Element("cu").Value;
                        if (DateTime.TryParse(elem.Element("md").Value, out dt))
                            article.ModifyDate = dt;

                        if (DateTime.TryParse(elem.Element("cd").Value, out dt))
                            article.CreateDate = dt;

                        articles.Add(article);
                    }

                    // Only when the compact layout produced nothing is the file read again for
                    // anyType records. There only Id is required, and a missing Title is replaced
                    // with CoreStrings.UnknownTitle.
                    if (articles.Count == 0)
                    {
                        childElements = from stuff in XElement.Load(filename).Elements("anyType") select stuff;

                        foreach (XElement elem in childElements)
                        {
                            DateTime dt;
                            ArticleEntry article = new ArticleEntry();

                            article.Id = elem.Element("Id").Value;

                            if (elem.Element("Title") != null)
                                article.Title = elem.Element("Title").Value;
                            else
                                article.Title = CoreStrings.UnknownTitle;

                            if (elem.Element("ModifyUser") != null)
                                article.ModifyUser = elem.Element("ModifyUser").Value;

                            if (elem.Element("ModifyDate") != null && DateTime.TryParse(elem.Element("ModifyDate").Value, out dt))
                                article.ModifyDate = dt;

                            if (elem.Element("CreateUser") != null)
                                article.CreateUser = elem.Element("CreateUser").Value;

                            if (elem.Element("CreateDate") != null && DateTime.TryParse(elem.Element("CreateDate").Value, out dt))
                                article.CreateDate = dt;

                            articles.Add(article);
                        }
                    }
                }
                log.DebugFormat("Returning {0} items.", articles.Count);
            }
            catch (Exception e) 
            { 
                log.Error("Exception in LoadIndex: ", e);
                // The file is read again in full for the log, so a large index makes a large log
                // entry; an exception from this read is not caught here.
                if (File.Exists(filename))
                {
                    log.Error(File.ReadAllText(filename));
                }
            }
            return articles;
        }

        #endregion

        /// <summary>
        /// Copies everything from readStream to writeStream in 256-byte chunks until Read returns
        /// 0, then closes both streams. Callers therefore hand over both streams and must not use
        /// them afterwards; an empty source still closes both.
        /// </summary>
        public static void ReadWriteStream(Stream readStream, Stream writeStream)
        {
            int Length = 256;
            Byte[] buffer = new Byte[Length];
            // Read may return fewer bytes than were asked for, so each write uses only bytesRead
            // bytes of the buffer.
            int bytesRead = readStream.Read(buffer, 0, Length);
            // write the required bytes
            while (bytesRead > 0)
            {
                writeStream.Write(buffer, 0, bytesRead);
                bytesRead = readStream.Read(buffer, 0, Length);
            }
            readStream.Close();
            writeStream.Close();
        }

        /// <summary>
        /// Returns the name of the directory that contains the given file,
        /// or null if the directory path holds no separator.
        /// </summary>
        /// <param name="projectFilename"></param>
        /// <returns></returns>
        public static string GetLastDirectoryName(string projectFilename)
        {
            // Returns the text after the last separator of the containing directory. With a
            // backslash separator, C:\data\proj\project.xml gives directory C:\data\proj and
            // returns proj, while proj\project.xml gives directory proj, which has no separator,
            // so the result is null. A root path or null input makes GetDirectoryName return null,
            // and LastIndexOf then throws.
            string pathToDictionaryDirectory = Path.GetDirectoryName(projectFilename);
            // Dictionary names shouldn't contain escaped directory separator

            int i = pathToDictionaryDirectory.LastIndexOf(Path.DirectorySeparatorChar);

            if (i >= 0)
                return pathToDictionaryDirectory.Substring(i + 1);
            else
                return null;
        }

    }
}
