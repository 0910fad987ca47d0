// Stand-in for ADOX's Catalog (a COM library that does not exist here): Create makes a new, empty
// SQLite file under the .mdb name that the Jet connection string gives. See OleDb.cs.
using System;
using System.Data.OleDb;
using System.IO;
using Mono.Data.Sqlite;

namespace ADOX
{
	internal class Catalog
	{
		/// <summary>
		/// Fails, as Jet does, when the file is already there or its folder is missing.
		/// </summary>
		public object Create(string strConnection)
		{
			string strFile = JetSql.DataSourceFile(strConnection);
			if (File.Exists(strFile))
				throw new IOException("Database already exists: " + strFile);
			string strDir = Path.GetDirectoryName(strFile);
			if (strDir.Length > 0 && !Directory.Exists(strDir))
				throw new DirectoryNotFoundException("Could not find a part of the path '" + strFile + "'.");
			SqliteConnectionStringBuilder sbConnection = new SqliteConnectionStringBuilder();
			sbConnection.DataSource = strFile;
			using (SqliteConnection cn = new SqliteConnection(sbConnection.ToString()))
			{
				cn.Open();
				using (SqliteCommand cmd = new SqliteCommand("PRAGMA user_version=1", cn))
				{
					// Writes the file header, so the new file is a database and not an empty file.
					cmd.ExecuteNonQuery();
				}
			}
			return null;
		}
	}
}
