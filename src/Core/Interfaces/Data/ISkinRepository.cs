/*
 * Declares storage for skins keyed by a string alias rather than an integer id, so it does not
 * extend the generic repository.
 */
using System.Collections.Generic;
using NewsletterStudio.Core.Model;

namespace NewsletterStudio.Core.Interfaces.Data
{
    public interface ISkinRepository
    {
        IList<Skin> GetAll(bool includeContent);

        bool Save(Skin obj);

        bool Remove(string alias);

        Skin GetByAlias(string alias);
    }
}
