/*
 * Holds the terms of a signed XML licence and moves them in both directions. Loading from a stream
 * or a file path first verifies the XML signature against a public key embedded as a manifest
 * resource. Only if that check passes are the element texts copied into the properties; otherwise
 * every property keeps its default and IsValid is false. Signing goes the other way: GenerateXML
 * builds the element tree from the properties, and SignXML wraps it in a signed object and saves
 * the signature element. HasExpired, IsInvalidStartDate and the feature-bit helpers then read the
 * loaded properties.
 */
using System.Xml;
using System.Security.Cryptography.Xml;
using System.IO;
using System.Globalization;
using System;
using System.CodeDom;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace Lormezo.Core
{
	public class License
	{
		public string UserID { get; set; }
		public DateTime ValidFrom { get; set; }
        /// <summary>
        /// A ValidFrom earlier than this threshold makes IsInvalidStartDate true for licences not
        /// loaded as server licences.
        /// </summary>
        public static DateTime VersionStartDate = new DateTime(2022, 10, 1);
		/// <summary>
		/// The same threshold, used instead of VersionStartDate when the licence was loaded as a
		/// server licence.
		/// </summary>
		public static DateTime ServerVersionStartDate = new DateTime(2019, 6, 1);
		public DateTime ValidUntil { get; set; }
		public string Editor { get; set; }
		public string RealName { get; set; }
		public string Options { get; set; }
        public string AuxInfo { get; set; }
        /// <summary>
        /// Bit set of LicenseFeatures values, changed through SetFeatureOn and SetFeatureOff and
        /// tested with IsFeatureOn.
        /// </summary>
        public ulong Features { get; set; } = 0;
		[Obsolete]
		public int NamedUsersCount { get; set; } = 0;
		[Obsolete]
		public int ConcurrentUsersCount { get; set; } = 0;
		[Obsolete]
		public int ReadersCount { get; set; } = 0;
		[Obsolete]
		public int ConcurrentReadersCount { get; set; } = 0;
		public bool HasUnlimitedReaders { get; set; } = false;
		public string Version { get; set; } = null;
		/// <summary>
		/// -1 remains when the element was absent on load. GenerateXML writes this value only when
		/// it is positive, so both 0 and -1 are left out of a generated licence.
		/// </summary>
		public int MaxArticles { get; set; } = -1;
		public int MaxProjects { get; set; } = -1;
		/// <summary>
		/// On load this is the sum of the namedusercount and concurrentusercount elements, and
		/// GenerateXML writes the whole sum back as namedusercount. For example, 3 named plus 2
		/// concurrent load as 5, are written as namedusercount 5, and reload as 5.
		/// </summary>
		public int CalsCount { get; set; } = 0;
		/// <summary>
		/// Built the same way from readercount plus concurrentreadercount, and written back whole
		/// as readercount.
		/// </summary>
		public int RcalsCount { get; set; } = 0;
		public string Id { get; set; } = null;

		public static readonly string ANONYMOUS_USER = "ANONYMOUS";
		public static readonly string DEMO_USER = "DEMO";
		/// <summary>
		/// Name of the root element written by GenerateXML, and also the Id of the signed
		/// DataObject, which the signature reference addresses as #licence.
		/// </summary>
		private static readonly string LICENCES_NODE = "licence";
		private static readonly string USER_NODE = "userid";
		private static readonly string VALIDFROM_NODE = "validfrom";
		private static readonly string VALIDUNTIL_NODE = "validuntil";
		private static readonly string EDITOR_NODE = "editor";
		private static readonly string REALNAME_NODE = "realname";
		private static readonly string OPTIONS_NODE = "options";
		private static readonly string INFO_NODE = "auxinfo";
		private static readonly string FEATURES_NODE = "features";
		private static readonly string NamedUserCountNode = "namedusercount";
		private static readonly string VersionNode = "version";
		private static readonly string MaxArticlesNode = "maxarticles";
		private static readonly string MaxProjectsNode = "maxProjects";
		private static readonly string IdNode = "id";

		private static readonly string ConcurrentUserCountNode = "concurrentusercount";
        private static readonly string ReaderCountNode = "readercount";
        private static readonly string ConcurrentReaderCountNode = "concurrentreadercount";
		private static readonly string UnlimitedReaderNode = "unlimitedreader";

		/// <summary>
		/// Set only after a load from a path succeeds; it stays null for stream loads and for the
		/// empty constructor.
		/// </summary>
		private string filename;
		/// <summary>
		/// Becomes true only when the signature check in OpenLicenseFile passes.
		/// </summary>
		private bool isValid = false;
		/// <summary>
		/// Selects which embedded public key ValidateXML uses and which threshold
		/// IsInvalidStartDate compares against.
		/// </summary>
		private bool isServerLicense = false;

		/// <summary>
		/// Creates an empty licence whose properties are filled in before GenerateXML or SignXML;
		/// IsValid stays false.
		/// </summary>
		public License()
		{
		}

		public License(Stream stream) : this(stream, false)
		{
		}

		/// <summary>
		/// Unlike the path constructor, this one lets exceptions from loading the XML or parsing a
		/// field propagate to the caller.
		/// </summary>
		public License(Stream stream, bool isServerLicense)
		{
			this.isServerLicense = isServerLicense;
            XmlDocument doc = new XmlDocument();
            // With no resolver, the loader does not fetch external resources such as DTDs that the
            // licence XML refers to.
            doc.XmlResolver = null;
            // Whitespace nodes are part of the signed content, so dropping them would change the
            // digest and make CheckSignature fail.
            doc.PreserveWhitespace = true;
            doc.Load(stream);
            OpenLicenseFile(doc);
        }

        public License(string xmlfile) : this(xmlfile, false)
		{
		}

		/// <summary>
		/// A missing file, or any failure while loading, leaves an invalid licence with default
		/// properties instead of throwing. filename is recorded only after the whole parse
		/// succeeds.
		/// </summary>
		public License(string xmlfile, bool isServerLicense)
		{
			this.isServerLicense = isServerLicense;
			if (File.Exists(xmlfile))
			{
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.PreserveWhitespace = true;
                    doc.Load(xmlfile);
                    OpenLicenseFile(doc);
                    this.filename = xmlfile;
                }
				catch (Exception)
				{
					// This also resets the flag when OpenLicenseFile had already set it to true
					// and a later field failed to parse, so a half-read licence from a path is
					// never reported valid.
					isValid = false;
				}
			}
		}

        /// <summary>
        /// Fills the properties only after the signature check passes. Each element is found by tag
        /// name anywhere in the document, only its first occurrence is used, and an absent element
        /// leaves its property at the default.
        /// </summary>
        private void OpenLicenseFile(XmlDocument xmlDocument)
        {
            bool validated = ValidateXML(xmlDocument, isServerLicense);
            isValid = validated;

            if (validated)
            {
                XmlNodeList list = null;
                // Dates are parsed with German culture, so a numeric date is read day first, then
                // month.
                IFormatProvider format = new CultureInfo("de-DE", true);

                list = xmlDocument.GetElementsByTagName(USER_NODE);
                if (list != null && list.Count > 0)
                {
                    this.UserID = list.Item(0).InnerText;
                }

                list = xmlDocument.GetElementsByTagName(VALIDFROM_NODE);
                if (list != null && list.Count > 0)
                {
                    ValidFrom = DateTime.Parse(list.Item(0).InnerText, format);
                }

                list = xmlDocument.GetElementsByTagName(VALIDUNTIL_NODE);
                if (list != null && list.Count > 0)
                {
                    ValidUntil = DateTime.Parse(list.Item(0).InnerText, format);
                }

                list = xmlDocument.GetElementsByTagName(EDITOR_NODE);
                if (list != null && list.Count > 0)
                {
                    Editor = list.Item(0).InnerText;
                }

                list = xmlDocument.GetElementsByTagName(REALNAME_NODE);
                if (list != null && list.Count > 0)
                {
                    RealName = list.Item(0).InnerText;
                }

                list = xmlDocument.GetElementsByTagName(OPTIONS_NODE);
                if (list != null && list.Count > 0)
                {
                    Options = list.Item(0).InnerText;
                }

                list = xmlDocument.GetElementsByTagName(INFO_NODE);
                if (list != null && list.Count > 0)
                {
                    AuxInfo = list.Item(0).InnerText;
                }

                list = xmlDocument.GetElementsByTagName(FEATURES_NODE);
                if (list != null && list.Count > 0)
                    Features = Convert.ToUInt64(list.Item(0).InnerText);

                list = xmlDocument.GetElementsByTagName(VersionNode);
                if (list != null && list.Count > 0)
                    Version = list.Item(0).InnerText;

                list = xmlDocument.GetElementsByTagName(MaxArticlesNode);
                if (list != null && list.Count > 0)
                    MaxArticles = int.Parse(list.Item(0).InnerText);

                list = xmlDocument.GetElementsByTagName(MaxProjectsNode);
                if (list != null && list.Count > 0)
                    MaxProjects = int.Parse(list.Item(0).InnerText);

                list = xmlDocument.GetElementsByTagName(NamedUserCountNode);
                if (list != null && list.Count > 0)
                    CalsCount = int.Parse(list.Item(0).InnerText);

                list = xmlDocument.GetElementsByTagName(ConcurrentUserCountNode);
                // Adds to the named count read just before instead of replacing it; for example, 3
                // named and 2 concurrent give CalsCount 5.
                if (list != null && list.Count > 0)
                    CalsCount += int.Parse(list.Item(0).InnerText);

                list = xmlDocument.GetElementsByTagName(ReaderCountNode);
                if (list != null && list.Count > 0)
                    RcalsCount = int.Parse(list.Item(0).InnerText);

                list = xmlDocument.GetElementsByTagName(ConcurrentReaderCountNode);
                // Accumulates onto the readercount value in the same way as CalsCount.
                if (list != null && list.Count > 0)
                    RcalsCount += int.Parse(list.Item(0).InnerText);

                list = xmlDocument.GetElementsByTagName(UnlimitedReaderNode);
                // Boolean.Parse accepts True or False in any letter case, which matches the text
                // that GenerateXML writes.
                if (list != null && list.Count > 0)
                    HasUnlimitedReaders = Boolean.Parse(list.Item(0).InnerText);

                list = xmlDocument.GetElementsByTagName(IdNode);
                if (list != null && list.Count > 0)
                    Id = list.Item(0).InnerText;
            }
        }


        /// <summary>
        /// Loads the embedded public key, using the server variant when requested, and checks the
        /// document's first Signature element against it. Every exception, such as a missing
        /// resource, a missing Signature element or a malformed key, ends in false.
        /// </summary>
        private static bool ValidateXML(XmlDocument xmlDocument, bool isServerLicense)
        {
            try
            {
                string publicFileName = "Lormezo.Core.public.xml";
                if (isServerLicense)
                    publicFileName = "Lormezo.Core.server.public.xml";

				Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(publicFileName);
				XmlDocument pubDoc = new XmlDocument();
                pubDoc.Load(stream);

                string keyPair = pubDoc.InnerXml;

                SignedXml signedXml = new SignedXml();
                DSA dsa = DSA.Create();
                // The resource's XML is read as DSA key parameters; CheckSignature needs only the
                // public part.
                dsa.FromXmlString(keyPair);

                XmlNodeList signatureList = xmlDocument.GetElementsByTagName("Signature");

                // Only the first Signature element is checked. CheckSignature also verifies the
                // reference digests, so a licence whose elements were altered fails.
                signedXml.LoadXml((XmlElement)signatureList[0]);
                return signedXml.CheckSignature(dsa);
            }
            catch (Exception)
            {
            }
            return false;
        }

		/// <summary>
		/// Reads a DSA key pair from keyPairStream, signs the output of GenerateXML as an
		/// enveloping signature and saves only the Signature element to outfile. The licence
		/// elements sit inside its Object element, which is why loading finds them by tag name
		/// anywhere in the document.
		/// </summary>
		public void SignXML(string outfile, Stream keyPairStream)
		{
			XmlDocument doc = new XmlDocument();
            doc.Load(keyPairStream);
			string keyPair = doc.InnerXml;

			SignedXml signedXml = new SignedXml();
            DSA dsa = DSA.Create();
			dsa.FromXmlString(keyPair);
			signedXml.SigningKey = dsa;

			// GenerateXML assigns a new Guid Id when none is set, so signing changes this
			// instance.
			XmlDocument licenceDocument = GenerateXML();
			DataObject dataObject = new DataObject();
			dataObject.Data = licenceDocument.ChildNodes;
			// The object Id and the reference Uri must match; if only one of them changes,
			// ComputeSignature cannot resolve the reference.
			dataObject.Id = LICENCES_NODE;
			signedXml.AddObject(dataObject);

			Reference reference = new Reference();
			reference.Uri = "#" + LICENCES_NODE;
			signedXml.AddReference(reference);

			signedXml.ComputeSignature();

			XmlElement xmlSignature = signedXml.GetXml();

			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.LoadXml(xmlSignature.OuterXml);
			// Set after LoadXml, so it affects only Save: the file is written without added
			// indentation, which would otherwise become whitespace inside the signed content.
			xmlDocument.PreserveWhitespace = true;
			xmlDocument.Save(outfile);
		}

		/// <summary>
		/// Builds the unsigned licence tree. An Id is always present, optional strings appear only
		/// when non-null, numeric limits only when positive, and the two dates, the
		/// unlimited-reader flag and the features are always written.
		/// </summary>
		public XmlDocument GenerateXML()
		{
			XmlDocument doc = new XmlDocument();

			// Root
			XmlElement root = doc.CreateElement(LICENCES_NODE);
			doc.AppendChild(root);
			XmlNode docElement = doc.DocumentElement;
			XmlElement element = null;

            // Id
            if (string.IsNullOrEmpty(Id))
                Id = Guid.NewGuid().ToString();
            element = doc.CreateElement(IdNode);
            element.InnerText = Id;
            docElement.AppendChild(element);

			// Name
			if (UserID != null)
			{
				element = doc.CreateElement(USER_NODE);
				element.InnerText = UserID;
				docElement.AppendChild(element);
			}

            // From Date
            element = doc.CreateElement(VALIDFROM_NODE);
            // This text must be readable by the de-DE parse in OpenLicenseFile, or the licence
            // cannot be loaded again.
            element.InnerText = ValidFrom.ToLongDateString();
            docElement.AppendChild(element);

            // Until Date
            element = doc.CreateElement(VALIDUNTIL_NODE);
            element.InnerText = ValidUntil.ToLongDateString();
            docElement.AppendChild(element);

			// Editor
			if (Editor != null)
			{
				element = doc.CreateElement(EDITOR_NODE);
				element.InnerText = Editor;
				docElement.AppendChild(element);
			}

            // RealName
            if (RealName != null)
            {
                element = doc.CreateElement(REALNAME_NODE);
                element.InnerText = RealName;
                docElement.AppendChild(element);
            }

            // Options
            if (Options != null)
            {
                element = doc.CreateElement(OPTIONS_NODE);
                element.InnerText = Options;
                docElement.AppendChild(element);
            }

            // Info
            if (AuxInfo != null)
            {
                element = doc.CreateElement(INFO_NODE);
                element.InnerText = AuxInfo;
                docElement.AppendChild(element);
            }

			if (Version != null)
			{
				element = doc.CreateElement(VersionNode);
				element.InnerText = Version;
				docElement.AppendChild(element);
			}

			if (MaxArticles > 0)
			{
				element = doc.CreateElement(MaxArticlesNode);
				element.InnerText = MaxArticles.ToString();
				docElement.AppendChild(element);
			}

            if (MaxProjects > 0)
            {
                element = doc.CreateElement(MaxProjectsNode);
                element.InnerText = MaxProjects.ToString();
                docElement.AppendChild(element);
            }

			if (CalsCount > 0)
			{
				element = doc.CreateElement(NamedUserCountNode);
				element.InnerText = CalsCount.ToString();
				docElement.AppendChild(element);
			}

            if (RcalsCount > 0)
            {
                element = doc.CreateElement(ReaderCountNode);
                element.InnerText = RcalsCount.ToString();
                docElement.AppendChild(element);
            }

            element = doc.CreateElement(UnlimitedReaderNode);
            // bool.ToString gives True or False, which Boolean.Parse reads back on load.
            element.InnerText = HasUnlimitedReaders.ToString();
            docElement.AppendChild(element);

			// Features
			element = doc.CreateElement(FEATURES_NODE);
			// Written as a decimal number, which matches Convert.ToUInt64 on load.
			element.InnerText = Features.ToString();
			docElement.AppendChild(element);

			return doc;
		}

        public bool IsValid
        {
            get { return isValid; }
        }

        public bool HasExpired
        {
            // True when the current local time is past ValidUntil or the start date is before the
            // threshold. A licence whose dates were never loaded has the default ValidUntil, so it
            // counts as expired.
            get { return DateTime.Now.CompareTo(ValidUntil) > 0 || IsInvalidStartDate; }
        }

        public bool IsInvalidStartDate
        {
            get
            {
                // True when ValidFrom is earlier than the threshold that matches how the licence
                // was loaded.
                if (isServerLicense)
                    return ServerVersionStartDate.CompareTo(ValidFrom) > 0;
                else
                    return VersionStartDate.CompareTo(ValidFrom) > 0;
            }
        }

        public bool IsValidVersion(string checkVersion)
        {
            return true;
        }


        public string Filename
        {
            get { return filename; }
        }

        /// <summary>
        /// ORs in the feature's bits; setting a feature that is already on changes nothing.
        /// </summary>
        public void SetFeatureOn(LicenseFeatures feature)
        {
            Features = Features | (ulong)feature;
        }

        public void SetFeatureOff(LicenseFeatures feature)
        {
            // Clears the feature's bits with AND NOT and leaves all other bits as they were.
            Features = Features & ~(ulong)feature;
        }

        public bool IsFeatureOn(LicenseFeatures feature)
        {
            // True if any bit of the feature value is set, so a value that combines several flags
            // counts as on when only one of them is set.
            return (Features & (ulong)feature) != 0;
        }

        
    }
}
