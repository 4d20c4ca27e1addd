/*
 * The other half of DBControllerBase<T>: the context, created on first use from the controller's ConnectionManager,
 * or, for controllers made without one, from the current connection of Definitions.Config.
 */
using TALDAREN.Controllers.Configuration;

namespace TALDAREN.Controllers
{
    public partial class DBControllerBase<T>
    {
        protected internal T context
        {
            get
            {
                if (dbContext == null)
                {
                    if (connectionManager == null)
                    {
                        connectionManager = new ConnectionManager(Definitions.Config.GetCurrentConnection());
                    }
                    dbContext = (T)(object)connectionManager.GetTALDARENContext();
                }
                return dbContext;
            }
        }
    }
}
