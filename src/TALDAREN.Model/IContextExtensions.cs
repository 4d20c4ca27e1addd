using System.Data.Entity.Infrastructure;

namespace TALDAREN.Model
{
    /// <summary>
    /// What the controllers need from a context besides DbContext.
    /// </summary>
    public interface IContextExtensions
    {
        void UpdateEntityBeforeSaving(DbEntityEntry entry, string userName);
    }
}
