using System.Configuration;

namespace NewsletterStudio.Bll.Configuration
{
    /// <summary>
    /// Render tasks run in the order they are listed.
    /// </summary>
    public class ConfigurationRenderTaskCollection : ConfigurationCollectionBase<ConfigurationRenderTaskElement>
    {
        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((ConfigurationRenderTaskElement)element).Name;
        }
    }

    public class ConfigurationRenderTaskElement : ConfigurationElement
    {
        [ConfigurationProperty("name")]
        public string Name
        {
            get { return (string)this["name"]; }
            set { this["name"] = value; }
        }

        /// <summary>
        /// Assembly-qualified name of a RenderTask.
        /// </summary>
        [ConfigurationProperty("type")]
        public string Type
        {
            get { return (string)this["type"]; }
            set { this["type"] = value; }
        }
    }
}
