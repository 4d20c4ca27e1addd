/*
 * Gives intranet callers a read-right check and the application's single settings row.
 * GetApplicationSettings never returns null. When the table is empty, it adds a row with a fixed
 * front-page URL and saves it at once, so later calls find that row.
 */
using TALDAREN.Controllers.Configuration;
using TALDAREN.Model;
using System.Data.Entity;
using System.Linq;

namespace TALDAREN.Controllers.Intranet
{
    public class IntranetController : GeneralController
    {
        public IntranetController(ConnectionManager connectionManager, string userName) : base(connectionManager, userName)
        {
        }

        public IntranetController(string userName) : base(userName)
        {
        }

        public bool CanShow()
        {
            return HasRight(Rights.ReadIntranet);
        }

        public ApplicationSetting GetApplicationSettings()
        {
            var query = from i in context.ApplicationSettings
                        select i;
            var result = query.GetFirstOrDefault();
            if (result == null)
            {
                result = new ApplicationSetting { FrontPageURL = "http://www.frontpage.example/" };
                context.ApplicationSettings.Add(result);
                SaveChanges();
            }
            return result;
        }

    }
}
