/*
 * Stores Skin records in ns_Templates through the shared _db adaptor, saving by Id and looking up
 * or deleting by Alias.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Umbraco.Core.Persistence;
using Umbraco.Core.Persistence.Querying;
using NewsletterStudio.Core.Model;
using NewsletterStudio.Core.Interfaces.Data;
using NewsletterStudio.Infrastucture.Data.PetaPoco;
using NewsletterStudio.Core.Interfaces;

namespace NewsletterStudio.Infrastucture.Data
{
    public class SkinRepository : PPRepositoryBase, ISkinRepository
    {              
        public bool Save(Skin skin)
        {
            
            // An Id of 0 marks a new skin; success is judged by the Id being positive after
            // Insert, and for an update by at least one changed row.
            if (skin.Id == 0)
            {
                _db.Insert("ns_Templates", "Id", skin);             

                return skin.Id > 0;
            }
            else
            {
                var rows = _db.Update("ns_Templates", "Id", skin);

                return rows > 0;
            }
        }

        public bool Remove(string alias)
        {
            _db.Execute("DELETE FROM ns_Templates WHERE Alias = @0", alias);

            // Returns true whatever the number of deleted rows, including when no template has
            // that alias.
            return true;
        }

        public Skin GetByAlias(string alias)
        {
            return _db.First<Skin>("SELECT * FROM ns_Templates WHERE Alias = @0", alias);
        }

        public IList<Skin> GetAll(bool includeContent)
        {
            // Loads every template row with all columns, sorted by name descending.
            return _db.Fetch<Skin>("SELECT * FROM ns_Templates ORDER BY name DESC");
        }
    }
}
