/*
 * Pairs SQL query text with the list of SQLite parameters it uses.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.Windows;

namespace Zentanor.RennoVo.SQLiteManager
{
    public class DatabaseQuery
    {
        public string Query { get; set; }

        public List<SQLiteParameter> sParams { get; set; }
    }
}
