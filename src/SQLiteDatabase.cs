/*
 * Runs single-value SQLite queries against a database file under the user's roaming application
 * data folder. The constructor builds the connection string once. Each ExecuteScalar call opens
 * its own connection, runs the SQL, and returns the first column of the first row as text, or an
 * empty string when there is no row or any exception occurs.
 */
using System;
using System.Data.SQLite;
using System.Windows;

namespace DalvoVel
{
    public class SQLiteDatabase
    {
        private string connectionString = "";
        private string popuDBconnection = "";

        public SQLiteDatabase()
        {
            try
            {
                string syncAppFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                string AppFolder = syncAppFolderPath + "\\RennoVo\\daldavo\\";
                string dbfile = System.IO.Path.Combine(AppFolder, "bramevio.db");
                // If building the path throws, connectionString stays empty and every later query
                // fails into ExecuteScalar's catch.
                connectionString = "Data Source=" + dbfile;
            }
            catch(Exception ex)
            {
                
            }
                
        }

        public string ExecuteScalar(string sql)
        {
            try
            {
                using (SQLiteConnection cn = new SQLiteConnection(connectionString))
                using (SQLiteCommand cmd = new SQLiteCommand(cn))
                {
                    cn.Open();
                    cmd.CommandText = sql;
                    object value = cmd.ExecuteScalar();
                    cn.Close();
                    // A null result means the query returned no rows. A DBNull value also gives an
                    // empty string through ToString.
                    if (value != null)
                    {                    
                        return value.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return "";
        }
    }
}
