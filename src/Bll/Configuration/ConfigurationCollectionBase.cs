using System.Configuration;

namespace NewsletterStudio.Bll.Configuration
{
    /// <summary>
    /// An add/remove/clear list of elements, kept in the order they were added.
    /// </summary>
    public abstract class ConfigurationCollectionBase<T> : ConfigurationElementCollection where T : ConfigurationElement, new()
    {
        public T this[int index]
        {
            get { return (T)BaseGet(index); }
        }

        public void Add(T element)
        {
            BaseAdd(element);
        }

        public void Clear()
        {
            BaseClear();
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new T();
        }
    }
}
