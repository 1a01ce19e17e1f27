/*
 * Enumerates four database provider kinds that callers can select by name.
 */
using System.Security.Cryptography;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.Common;

namespace PELDERIX.POST.Utility
{
    public enum DbProvider
    {
        SqlClient,
        OleDb,
        Odbc,
        Oracle
    }
}
