using System.Linq;

namespace TALDAREN.Controllers
{
    public static class QueryExtensions
    {
        /// <summary>
        /// The first element of the query, or the default when it has none.
        /// </summary>
        public static T GetFirstOrDefault<T>(this IQueryable<T> query)
        {
            return query.FirstOrDefault();
        }
    }
}
