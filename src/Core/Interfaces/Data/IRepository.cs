/*
 * Generic contract for saving, deleting and fetching entities of type T by integer id.
 */
namespace NewsletterStudio.Core.Interfaces.Data
{
    public interface IRepository<T>
    {
        int Save(T obj);

        bool Remove(int id);

        T GetById(int id);
    }
}
