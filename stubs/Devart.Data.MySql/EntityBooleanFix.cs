/*
 * Part of the stand-in replacing Devart dotConnect for MySQL. In a query with several Includes, MySql.Data.Entity 6.9
 * joins the branches with UNION ALL; where a bit(1) column stands beside a NULL of another branch, the server sends
 * the column as text ("0", "1"), and EFMySqlDataReader.ChangeType fails to turn that text into a Boolean. A Harmony
 * prefix reads such text as the Boolean it stands for and leaves every other value to the original method.
 */
using System;
using HarmonyLib;
using MySql.Data.MySqlClient;

namespace Devart.Data.MySql
{
    internal static class EntityBooleanFix
    {
        internal static void Apply()
        {
            var readerType = typeof(MySqlProviderServices).Assembly.GetType("MySql.Data.Entity.EFMySqlDataReader", true);
            new Harmony("Devart.Data.MySql.EntityBooleanFix").Patch(AccessTools.Method(readerType, "ChangeType", new[] { typeof(object), typeof(Type) }),
                prefix: new HarmonyMethod(typeof(EntityBooleanFix), nameof(ChangeType)));
        }

        // Harmony prefix: returns false (skipping the original) only for text asked for as a Boolean
        private static bool ChangeType(object sourceValue, Type targetType, ref object __result)
        {
            if (!(sourceValue is string text) || (Nullable.GetUnderlyingType(targetType) ?? targetType) != typeof(bool))
                return true;
            __result = text == "1" || bool.TrueString.Equals(text, StringComparison.OrdinalIgnoreCase);
            return false;
        }
    }
}
