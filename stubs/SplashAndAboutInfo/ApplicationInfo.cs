// Stand-in for the Pelrenor about-info shared library (SplashAndAboutInfo): written from this project's callers.
namespace SplashAndAboutInfo
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;

    /// <summary>
    /// What the splash and about boxes show for one application.
    /// </summary>
    public class ApplicationInfo
    {
        public ApplicationInfo(string id, string release, string otherSoftwareInfo, string aboutBoxIconResource, string licenceRegKey)
        {
            Id = id;
            Release = release;
            OtherSoftwareInfo = otherSoftwareInfo;
            AboutBoxIconResource = aboutBoxIconResource;
            LicenceRegKey = licenceRegKey;
        }

        public string Id { get; private set; }

        /// <summary>Release name shown under the product name.</summary>
        public string Release { get; private set; }

        /// <summary>Third-party copyright notices.</summary>
        public string OtherSoftwareInfo { get; private set; }

        /// <summary>Resource key of the about box's icon (a ControlTemplate).</summary>
        public string AboutBoxIconResource { get; private set; }

        /// <summary>Full registry key (hive first) holding the licensee's CompanyName and UserName.</summary>
        public string LicenceRegKey { get; private set; }
    }

    /// <summary>
    /// The applications' about info, read from the App elements of the embedded ApplicationInfos.xml.
    /// </summary>
    public static class ApplicationInfos
    {
        private static readonly Lazy<Dictionary<string, ApplicationInfo>> _infos =
            new Lazy<Dictionary<string, ApplicationInfo>>(Load);

        /// <summary>
        /// Returns the about info of the application with this id; an unknown id throws.
        /// </summary>
        public static ApplicationInfo Get(string appId)
        {
            ApplicationInfo info;
            if (appId == null || !_infos.Value.TryGetValue(appId, out info))
                throw new KeyNotFoundException("No about info for application '" + appId + "'.");
            return info;
        }

        private static Dictionary<string, ApplicationInfo> Load()
        {
            XDocument document;
            using (var stream = typeof(ApplicationInfos).Assembly.GetManifestResourceStream("SplashAndAboutInfo.ApplicationInfos.xml"))
                document = XDocument.Load(stream);
            return document.Root.Elements("App").ToDictionary(
                app => (string)app.Attribute("Id"),
                app => new ApplicationInfo(
                    (string)app.Attribute("Id"),
                    (string)app.Attribute("Release") ?? "",
                    (string)app.Element("OtherSoftwareInfo") ?? "",
                    (string)app.Attribute("AboutBoxIconResource"),
                    (string)app.Attribute("LicenceRegKey")));
        }
    }
}
