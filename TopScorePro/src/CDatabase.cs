/*
 * Wraps one SQLite connection to a database file inside the app bundle, opened when an instance is
 * built and closed only by the finalizer. Callers run SQL through it: scalar reads, readers they
 * must close, non-query statements with or without bound parameters, and a blob read turned into
 * an NSImage. Each query method catches its errors, shows them in a modal alert through
 * MessageBox, and returns null or false instead of throwing, so callers have to check what comes
 * back.
 */
using System;
using System.IO;
using Mono.Data.Sqlite;
using MonoMac.Foundation;
using MonoMac.AppKit;

namespace TopScorePro
{
    class CDatabase
    {
        #region Instance Variables

        string strConnection;
        /// <summary>
        /// The one open connection that every query method runs on; it stays open for the whole
        /// life of the object.
        /// </summary>
        SqliteConnection sqlConnection;

        #endregion

        #region Constructor and Destructor

        /// <summary>
        /// Nothing here catches errors, so any failure to open the connection throws from the
        /// constructor instead of showing an alert.
        /// </summary>
        public CDatabase()
        {
            string strHome = Path.Combine(NSBundle.MainBundle.BundlePath, @"Contents/MonoBundle/TopScoreProData.db");
            strConnection = "data source=" + strHome;
            sqlConnection = new SqliteConnection(strConnection);
            sqlConnection.Open();
        }

        /// <summary>
        /// This is the only place the connection is closed, so it stays open until the garbage
        /// collector finalizes the object; the class offers no other way to close it.
        /// </summary>
        ~CDatabase()
        {
            try
            {
                sqlConnection.Close();
                sqlConnection = null;
            }
            catch
            {
                //Closing may fail during finalization, so the error is ignored
            }
        }


        #endregion
        #region Properties

        public SqliteConnection Connection
        {
            get { return sqlConnection; }
        }

        #endregion

        #region General DB methods

        /// <summary>
        /// Returns the first column of the first row. Null comes back both when the query yields no
        /// rows and after an error alert, so the result alone can't tell the two apart.
        /// </summary>
        public object GetValue(string sSelect)
        {
            try
            {
                using (SqliteCommand cmd = new SqliteCommand(sSelect, Connection))
                {
                    return cmd.ExecuteScalar();
                }
            }
            catch (SqliteException ex) { MessageBox.Show(ex.Message, "CDatabase::GetValue"); return null; }
        }

        public SqliteDataReader GetReader(string sSelect)
        {
            try
            {
                using (SqliteCommand cmd = new SqliteCommand(sSelect, Connection))
                {
                    // The caller owns the returned reader and must close it; it comes back null
                    // after an error alert. Disposing the command while its reader is open leaves
                    // the command to be released when the reader closes.
                    return cmd.ExecuteReader();
                }
            }
            catch (SqliteException ex) { MessageBox.Show(ex.Message, "CDatabase::GetValue"); return null; }
        }

        /// <summary>
        /// True only when at least one row changed. A statement that runs without error but touches
        /// no rows, such as an UPDATE on an empty table, also returns false.
        /// </summary>
        public bool ExecuteSQL(string sSQL)
        {
            try
            {
                using (SqliteCommand cmd = new SqliteCommand(sSQL, Connection))
                {
                    if (cmd.ExecuteNonQuery() > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (SqliteException ex) { MessageBox.Show(ex.Message, "CDatabase::ExecuteSQL"); return false; }
        }

        /// <summary>
        /// Works like the overload above, but binds each parameter by name before running, so
        /// values never have to be written into the SQL text. A null array adds no parameters.
        /// </summary>
        public bool ExecuteSQL(string sSQL, params SqliteParameter[] parameters)
        {
            try
            {
                using (SqliteCommand cmd = new SqliteCommand(sSQL, Connection))
                {
                    if (parameters != null)
                    {
                        foreach (SqliteParameter parameter in parameters)
                        {
                            cmd.Parameters.Add(parameter);
                        }
                    }

                    return cmd.ExecuteNonQuery() > 0;
                }
            }
            catch (SqliteException ex) { MessageBox.Show(ex.Message, "CDatabase::ExecuteSQL"); return false; }
        }

        #endregion

        #region Special DB methods

        //Meant to call images from the database to display in a NSImageView.
        public NSImage GetImage(string sTable, string sColumn, string sIDColumn, long lID)
        {
            NSImage image = null;
            string sSql = "SELECT " + sColumn + " FROM " + sTable + " WHERE " + sIDColumn + "=" + lID;
            SqliteCommand cmd = new SqliteCommand(sSql, sqlConnection);
            try
            {
                // Only the first row is used; if the query finds no row, image stays null and no
                // alert is shown.
                System.Data.IDataReader rdr = cmd.ExecuteReader();
                try
                {
                    if (rdr.Read())
                    {
                        // The column value must be a byte array. A null or non-blob value throws
                        // here and is shown as an alert, leaving image null.
                        byte[] imgByte = (byte[])rdr[0];
                        NSData data = NSData.FromArray(imgByte);
                        image = new NSImage(data);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "GetImage");
                }
                // Runs after the inner catch, so the reader is closed even when decoding fails. An
                // error thrown by ExecuteReader itself skips this step.
                rdr.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "GetImage");
            }
            // Reached on every path, because both catches let control fall through to here.
            cmd.Dispose();
            cmd = null;

            return image;
        }

        #endregion
    }
}
