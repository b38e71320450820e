/*
 * Keeps per-application values in a SQLite file named after the application code, inside the given
 * folder. The constructor opens the connection, creates a Data table of thirteen text columns if
 * it is missing, and inserts one empty row when the table is empty. Later reads and updates can
 * then rely on that row existing. GetValue and ExecuteSQL run caller-supplied SQL on the same open
 * connection, and the finalizer closes it.
 */
using System;
using Mono.Data.Sqlite;
using System.Security;
using System.Security.AccessControl;

namespace AppLicLibrary
{
	internal class CSecurityDatabase
	{
		private string strConnection;
		private SqliteConnection sqlConnection;

		public CSecurityDatabase(string sApplicationCode,string sPath)
		{
			try
			{   
				// The path is quoted so spaces survive; a path "/data" with code "APP" gives a
				// data source of "/data/APP.db".
				strConnection = "data source=\"" + sPath + "/" + sApplicationCode + ".db\"";
				sqlConnection = new SqliteConnection(strConnection);
				sqlConnection.Open();

				//Create the data table
				string sSql = "create table if not exists Data (HHJD4091 varchar(20), WW952DDN varchar(20), SD9917HH varchar(20), BA9923H7 varchar(20), BEBAX90S varchar(50), BBGB9877 varchar(20), HA76BK01 varchar(20), CT771X88 varchar(20), HG18HG19 varchar(50), AFG173I7 varchar(50), MMBD8899 varchar(50), ID173P5D varchar(50), R190TTJ1 varchar(1024))";
				SqliteCommand cmd = new SqliteCommand(sSql, sqlConnection);
				cmd.ExecuteNonQuery();

				//If no data in table, insert one row
				sSql = "SELECT Count(*) FROM Data";
				cmd = new SqliteCommand(sSql, sqlConnection);

				// The seed row is inserted only when the count is zero, so reopening an existing
				// file never adds a second row.
				if( System.Convert.ToInt16(cmd.ExecuteScalar())==0)
				{
					sSql = "INSERT INTO Data VALUES (\"\",\"\",\"\",\"\",\"\",\"\",\"\",\"\",\"\",\"\",\"\",\"\",\"\")";
					cmd = new SqliteCommand(sSql, sqlConnection);
					cmd.ExecuteNonQuery();
				}
			}
			catch (Exception ex)
			{
				// Failures while opening or setting up are logged as fatal and not rethrown, so
				// the object is still constructed.
				CLog.LOG_FATAL(ex.Message);
			}
		}

		public SqliteConnection Connection{get{return sqlConnection;}}
		
		public object GetValue(string sSelect)
		{
			try
			{
				SqliteCommand cmd = new SqliteCommand(sSelect, Connection);
				// Returns the first column of the first row; a SqliteException is logged and the
				// method gives null.
				return cmd.ExecuteScalar();
			}catch (SqliteException db)
			{
				CLog.LOG_ERR("CSecurityDatabase::GetValue" +  db.Message.ToString());
			} 

			return null;
		}

		public bool ExecuteSQL(string sSQL)
		{
			try
			{
				SqliteCommand cmd = new SqliteCommand(sSQL, Connection);				
				
				// True only when at least one row changed, so an UPDATE matching no row returns
				// false, as does a SqliteException.
				if( cmd.ExecuteNonQuery()>0)
					return true;
				return false;
			}
			catch (SqliteException db)
			{
				CLog.LOG_ERR("CSecurityDatabase::ExecuteSQL" +  db.Message.ToString());
			} 

			return false;
		}

		~CSecurityDatabase()
		{
			// Any exception while closing, including when the constructor never created the
			// connection, is swallowed.
			try
			{
				sqlConnection.Close();
				sqlConnection = null;				
			}catch(Exception)
			{
			}
		}	
	}
}
