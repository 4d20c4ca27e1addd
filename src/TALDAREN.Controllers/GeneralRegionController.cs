/*
 * Adds a region-aware rights check on top of the general one.
 */
using TALDAREN.Model;
using System.Linq;
using TALDAREN.Controllers.Configuration;


namespace TALDAREN.Controllers
{
	public class GeneralRegionController : GeneralController
	{
		public GeneralRegionController(ConnectionManager connectionManager, string userName) : base(connectionManager, userName)
		{
		}

		public GeneralRegionController(string userName) : base(userName)
		{
		}


		public bool HasRight(Rights right, Region region)
		{
			if (User == null)
				return false;

			string _right = right.ToString();
			if (region != null)
			{
				// With a region given, Acquisition rights for holders of Acquisition, and Projects
				// or ProjectOptions rights for holders of ModuleProject, skip the region test. Any
				// other right needs a role with no region or this region. A null region checks all
				// roles.
				if (!(_right.ToUpper().StartsWith("ACQUISITION") && HasRight(Rights.Acquisition)))
				{
					if (!(_right.ToUpper().StartsWith("PROJECTS") && HasRight(Rights.ModuleProject)))
					{
						if (!(_right.ToUpper().StartsWith("PROJECTOPTIONS") && HasRight(Rights.ModuleProject)))
						{
							return User.GeneralRoles.Any(x => (x.Region == null || x.Region.ID == region.ID) && x.Rights.Any(y => y.Name == _right));
						}
					}
				}
			}
			return User.GeneralRoles.Any(x => x.Rights.Any(y => y.Name == _right));
		}
	}

}
