/*
 * Part of the stand-in replacing Devart dotConnect for MySQL. MySql.Data 6.9 cannot open a connection to
 * MariaDB 10.10 or newer: its Driver.LoadCharacterSets reads SHOW COLLATION, whose uca1400 rows have a NULL Id,
 * and it does not know the character set name utf8mb3. A Harmony prefix replaces that method: it reads only the
 * collations with an Id, maps utf8mb3 to utf8 and stores the map in the driver's field charSets.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using HarmonyLib;
using MySql.Data.MySqlClient;

namespace Devart.Data.MySql
{
    internal static class MariaDBCharacterSetFix
    {
        private static readonly Type driverType = typeof(MySqlConnection).Assembly.GetType("MySql.Data.MySqlClient.Driver", true);

        internal static void Apply()
        {
            var harmony = new Harmony("Devart.Data.MySql.MariaDBCharacterSetFix");
            harmony.Patch(AccessTools.Method(driverType, "LoadCharacterSets", new[] { typeof(MySqlConnection) }),
                prefix: new HarmonyMethod(typeof(MariaDBCharacterSetFix), nameof(LoadCharacterSets)));
        }

        // Harmony prefix: returns false, so the original method is skipped
        private static bool LoadCharacterSets(object __instance, MySqlConnection connection)
        {
            var charSets = new Dictionary<int, string>();
            using (var command = new MySqlCommand("SHOW COLLATION WHERE Id IS NOT NULL", connection))
            using (MySqlDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    string charSet = reader.GetString(reader.GetOrdinal("Charset"));
                    charSets[Convert.ToInt32(reader["Id"], CultureInfo.InvariantCulture)] = charSet == "utf8mb3" ? "utf8" : charSet;
                }
            }
            AccessTools.Field(driverType, "charSets").SetValue(__instance, charSets);
            return false;
        }
    }
}
