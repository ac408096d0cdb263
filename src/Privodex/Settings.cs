/*
 * Reads fixed values from the application's appSettings once, when the class is first used; a
 * missing or non-boolean isDatabaseEncrypted makes bool.Parse throw, which fails that first
 * access.
 */
using System.Configuration;

namespace Privodex
{
    public static class Settings
    {
        public const int INTERNAL_ENGINE_VERSION = 1;

        public static readonly string UPDATE_SERVICE_URL         = ConfigurationManager.AppSettings["UPDATE_SERVICE_URL"];
        public static readonly string REGISTER_INSTALL_TIME_URL  = ConfigurationManager.AppSettings["REGISTER_INSTALL_TIME_URL"];
        public static readonly string DATABASE_CONNECTION_STRING = ConfigurationManager.AppSettings["DATABASE_CONNECTION_STRING"];
        public static readonly bool   isDatabaseEncrypted        = bool.Parse(ConfigurationManager.AppSettings["isDatabaseEncrypted"]);
    }
}
