/*
 * Checks UserController with the seeded administrator and a plain user added without a password.
 * It covers password checks, the process-wide UserSession filled by SetUserData, the online flag
 * set by login and logout, and the session lifecycle. A raw read at the end confirms the stored
 * login record and that the user row has been reset.
 */
using System.Linq;
using System.Security;
using TALDAREN.Controllers;
using TALDAREN.Controllers.Users;
using TALDAREN.Model;
using Xunit;

namespace TALDAREN.Tests.TALDARENControllers
{
    [Collection("Core")]
    public class UserControllerTests
    {
        private readonly CoreDatabase db;

        public UserControllerTests(CoreDatabase db) => this.db = db;

        [Fact]
        public void Password_Login_Logout_AndSession()
        {
            using (var context = db.NewContext())
            {
                context.Users.Add(new User { UserName = "Anna", FullName = "Anna A." });
                context.SaveChanges();
            }

            using (var users = new UserController(db.Manager))
            {
                // The seeded administrator logs in with the seeded password; names are matched ignoring case.
                Assert.True(users.IsPasswordValid("ADMIN", TALDARENInitializer.AdminPassword));
                Assert.False(users.HasPassword("Anna"));
                // A user without a password accepts a null password. Once a password is set, null
                // fails.
                Assert.True(users.IsPasswordValid("anna", null));

                users.SetPassword("anna", "secret");
                Assert.True(users.SaveChanges());
                Assert.True(users.HasPassword("Anna"));
                Assert.True(users.IsPasswordValid("Anna", "secret"));
                // User names are matched ignoring case, but the password is compared
                // case-sensitively.
                Assert.False(users.IsPasswordValid("Anna", "Secret"));
                Assert.False(users.IsPasswordValid("Anna", null));
                Assert.False(users.IsPasswordValid("nobody", "secret"));

                // A wrong password throws SecurityException. A correct one fills the shared
                // UserSession, with the language stored in lower case.
                Assert.Throws<SecurityException>(() => users.SetUserData("admin", "wrong", "EN"));
                users.SetUserData("admin", TALDARENInitializer.AdminPassword, "EN");
                Assert.Equal("admin", UserSession.Instance.UserName);
                Assert.Equal("en", UserSession.Instance.Language);
                Assert.True(UserSession.Instance.IsAdmin);

                // This is called before LoginUser, and the login record checked at the end holds
                // the entry assembly's three-part version.
                EntryAssembly.Ensure(db.Folder);
                users.LoginUser("Anna");
                Assert.True(users.GetUser("Anna").Online);
                users.LogoutUser("Anna");
                Assert.False(users.GetUser("Anna").Online);

                Assert.True(users.CanCreateSession("Anna"));
                users.RefreshSession("Anna");
                // A refreshed session blocks a new one until CloseSession releases it.
                Assert.False(users.CanCreateSession("Anna"));
                users.CloseSession("Anna");
                Assert.True(users.CanCreateSession("Anna"));
            }

            using (var context = db.NewContext())
            {
                // Single requires exactly one login row for the user, so the login and logout
                // above update the same record.
                var login = context.Logins.Single(x => x.User == "Anna");
                Assert.NotNull(login.LoginDate);
                Assert.NotNull(login.LogoutDate);
                Assert.Equal(System.Environment.MachineName, login.Host);
                Assert.Equal(System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString(3), login.Version);
                var anna = context.Users.Single(x => x.UserName == "Anna");
                Assert.False(anna.Online);
                // After CloseSession the user's Session column is null.
                Assert.Null(anna.Session);
            }
        }
    }
}
