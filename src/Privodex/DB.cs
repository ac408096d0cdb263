/*
 * Opens a fresh ODBC connection to the .mdb file under the user's application data folder for each
 * call, runs one query, and disposes the connection before returning. query fills a DataTable from
 * any SQL text. getInteractionsTable appends the caller's text after the interactions select.
 * getInteractionDescription reads one description by id and decrypts it when Settings says the
 * database is encrypted.
 */
using System;
using System.Data;
using System.Data.Odbc;

namespace Privodex
{
    public static class DB
    {
        static OdbcConnection connect(){
            // The same path that Updater downloads the database to.
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Privodex.Net";
            // The connection string from settings is a format string whose {0} receives the full
            // path of the database file.
            OdbcConnection connection = new OdbcConnection(string.Format(Settings.DATABASE_CONNECTION_STRING, folder + "\\database.mdb"));
            connection.Open();
            return connection;
        }

        public static DataTable query(string sql){
            using(OdbcConnection connection = connect()){
                DataTable table = new DataTable();
                new OdbcDataAdapter(sql, connection).Fill(table);
                return table;
            }
        }

        public static DataSet getInteractionsTable(string filter){
            using(OdbcConnection connection = connect()){
                DataSet ds = new DataSet();
                new OdbcDataAdapter("SELECT idDroga1, idDroga2, idDescripcion, clasificacion FROM Interacciones " + filter, connection).Fill(ds);
                return ds;
            }
        }

        public static string getInteractionDescription(int id){
            using(OdbcConnection connection = connect()){
                OdbcCommand command = new OdbcCommand("SELECT Descripcion FROM descInteracciones WHERE id = ?", connection);
                command.Parameters.AddWithValue("id", id);
                string description = command.ExecuteScalar() as string;
                if(Settings.isDatabaseEncrypted) description = RC4.RC4Decrypt(description);
                return description;
            }
        }
    }
}
