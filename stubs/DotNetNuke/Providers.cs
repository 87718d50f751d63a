// Stand-in for DotNetNuke: the provider configuration that DNN reads from the dotnetnuke section group of web.config.
using System.Collections;
using System.Collections.Specialized;
using System.Configuration;
using System.Xml;

namespace DotNetNuke.Framework.Providers
{
    public class ProviderConfiguration
    {
        private readonly Hashtable _providers = new Hashtable();

        public string DefaultProvider { get; set; }

        public Hashtable Providers
        {
            get { return _providers; }
        }

        public static ProviderConfiguration GetProviderConfiguration(string strProvider)
        {
            return (ProviderConfiguration)ConfigurationManager.GetSection("dotnetnuke/" + strProvider);
        }
    }

    public class Provider
    {
        private readonly NameValueCollection _attributes = new NameValueCollection();

        public Provider(XmlAttributeCollection attributes)
        {
            foreach (XmlAttribute attribute in attributes)
            {
                _attributes.Add(attribute.Name, attribute.Value);
            }
        }

        public string Name
        {
            get { return _attributes["name"]; }
        }

        public NameValueCollection Attributes
        {
            get { return _attributes; }
        }
    }

    /// <summary>
    /// Reads &lt;data defaultProvider="..."&gt;&lt;providers&gt;&lt;add name="..." ... /&gt;&lt;/providers&gt;&lt;/data&gt;
    /// </summary>
    public class ProviderConfigurationHandler : IConfigurationSectionHandler
    {
        public object Create(object parent, object configContext, XmlNode section)
        {
            ProviderConfiguration configuration = new ProviderConfiguration();
            configuration.DefaultProvider = section.Attributes["defaultProvider"].Value;
            foreach (XmlNode node in section.SelectNodes("providers/add"))
            {
                Provider provider = new Provider(node.Attributes);
                configuration.Providers[provider.Name] = provider;
            }
            return configuration;
        }
    }
}
