// Stand-in for DataDynamics Reports: a report definition that loads and saves its XML, and the resource
// locators that find the files a report names (shared data sources, subreports).
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using DataDynamics.Reports.Extensibility;

namespace DataDynamics.Reports.Extensibility
{
    public sealed class ResourceInfo
    {
        public ResourceInfo(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    /// <summary>A resource's content, and the address it came from (null when none).</summary>
    public sealed class Resource
    {
        public Resource(Stream stream, Uri parentUri)
        {
            Stream = stream;
            ParentUri = parentUri;
        }

        internal Stream Stream { get; private set; }

        internal Uri ParentUri { get; private set; }
    }

    public abstract class ResourceLocator
    {
        /// <summary>The folder relative names are found in.</summary>
        public Uri BaseUri { get; set; }

        public abstract Resource GetResource(ResourceInfo resourceInfo);
    }

    /// <summary>Finds a resource as a file, its name taken relative to BaseUri.</summary>
    internal sealed class FileResourceLocator : ResourceLocator
    {
        public FileResourceLocator(Uri baseUri)
        {
            BaseUri = baseUri;
        }

        public override Resource GetResource(ResourceInfo resourceInfo)
        {
            Uri uri = new Uri(BaseUri, resourceInfo.Name);
            if (!uri.IsFile || !File.Exists(uri.LocalPath))
                throw new FileNotFoundException("Resource not found: " + resourceInfo.Name, uri.ToString());
            return new Resource(File.OpenRead(uri.LocalPath), uri);
        }
    }
}

namespace DataDynamics.Reports
{
    using DataDynamics.Reports.ReportObjectModel;

    public class ReportDefinition
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(Report));

        public ReportDefinition()
        {
            Report = new Report();
            ResourceLocator = new FileResourceLocator(new Uri(AppDomain.CurrentDomain.BaseDirectory));
        }

        public Report Report { get; private set; }

        public ResourceLocator ResourceLocator { get; set; }

        /// <summary>A new report from a master report's file: its items and data sources, and its folder for resources.</summary>
        public static ReportDefinition CreateFromMaster(Uri masterUri)
        {
            ReportDefinition definition = new ReportDefinition();
            using (TextReader reader = File.OpenText(masterUri.LocalPath))
                definition.Load(reader);
            definition.ResourceLocator.BaseUri = new Uri(masterUri, ".");
            return definition;
        }

        public void Load(TextReader reader)
        {
            Report = (Report)Serializer.Deserialize(reader);
        }

        public string ToRdlString()
        {
            StringBuilder text = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true };
            XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
            namespaces.Add(string.Empty, string.Empty);
            using (XmlWriter writer = XmlWriter.Create(text, settings))
                Serializer.Serialize(writer, Report, namespaces);
            return text.ToString();
        }
    }
}
