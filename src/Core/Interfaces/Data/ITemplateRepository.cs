/*
 * Read-only access to templates, either by alias or as a full list with a content flag.
 */
using System.Collections.Generic;
using NewsletterStudio.Core.Model;

namespace NewsletterStudio.Core.Interfaces.Data
{
    public interface ITemplateRepository
    {
        IList<Template> GetAll(bool includeContent);
        Template GetByAlias(string alias);
    }
}
