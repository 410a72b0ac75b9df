/*
 * Reads the PG_CONN_STRING app setting once, when the class is first used.
 */
using System.Configuration;

namespace LORVETRO.GenericBL
{
    public static class GenericConfigManager
    {
        public static readonly string PG_CONN_STRING = ConfigurationManager.AppSettings["PG_CONN_STRING"];
    }
}
