/*
 * Points the shared database's licence server at the LocalHosts server, which refuses every
 * request, and checks that LicenseController grants, stores and synchronises no licence while
 * passing the server's message to DataError. Taking and releasing a user licence is then checked
 * through fresh database contexts.
 */
using System.Collections.Generic;
using System.Linq;
using TALDAREN.Controllers.License;
using TALDAREN.Model;
using Xunit;

namespace TALDAREN.Tests.TALDARENControllers
{
    [Collection("Core")]
    public class LicenseControllerTests : IClassFixture<LocalHosts>
    {
        private readonly CoreDatabase db;
        private readonly LocalHosts hosts;

        public LicenseControllerTests(CoreDatabase db, LocalHosts hosts)
        {
            this.db = db;
            this.hosts = hosts;
        }

        [Fact]
        public void RefusingLicenseServer_GrantsNoLicense()
        {
            // Set on the shared connection, so the controller made below reaches the fixture's
            // server.
            db.Connection.LicenseServer = "http://127.0.0.1:" + hosts.LicenseServerPort;
            using (var controller = new LicenseController())
            {
                var errors = new List<string>();
                controller.DataError += (s, e) => errors.Add(e.ErrorException.Message);

                Assert.Null(controller.ActivateLicense(new SyncLicenseDTO { Company = "Test GmbH", Code = "CODE" }));
                Assert.Null(controller.RequestTrialLicense(new RequestLicenseDTO { Company = "Test GmbH", Name = "Anna", EmailAddress = "anna@example.com" }));
                // The server's message reaches the DataError handlers.
                Assert.Equal(new[] { "This licence server stand-in grants no licences." }, errors.Distinct());
                // Distinct leaves one message, and the count of two shows that each refused
                // request raised it once.
                Assert.Equal(2, errors.Count);

                // No licence was stored, so none is synchronised and no module is available.
                Assert.Null(controller.SyncLicense(true));
                Assert.Equal(0, LicenseController.GetLicenses(ModuleType.Projects));
                Assert.False(controller.LicenseAvailable(ModuleType.Projects));
                Assert.False(controller.LicenseAvailable(ModuleType.AddressBook));
                // Modules without licences stay available.
                Assert.True(controller.LicenseAvailable(ModuleType.Help));

                // Each check opens a new context, so it reads what the controller saved; the user
                // with key 1 is the one checked for admin.
                controller.TakeLicense(ModuleType.Projects, "admin");
                using (var context = db.NewContext())
                    Assert.True(LicenseController.UserHasLicense(ModuleType.Projects, context.Users.Find(1)));
                controller.ReleaseUserLicenses("admin");
                using (var context = db.NewContext())
                    Assert.False(LicenseController.UserHasLicense(ModuleType.Projects, context.Users.Find(1)));
            }
        }
    }
}
