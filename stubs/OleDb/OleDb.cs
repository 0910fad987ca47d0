// Stand-in for the Jet 4.0 OLE DB provider (System.Data.OleDb), which Mono does not implement.
// The calls the suite makes are handed to SQLite through Mono.Data.Sqlite; the files keep their
// .mdb names. Compiled as internal source into each project that uses System.Data.OleDb (see
// OleDb.props). The SQL is changed only where SQLite would read Jet's SQL otherwise (JetSql).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	internal class OleDbConnection : DbConnection
	{
		private string strConnectionString = "";
		private SqliteConnection cnSqlite;

		public override string ConnectionString
		{
			get { return strConnectionString; }
			set
			{
				if (State != ConnectionState.Closed)
					throw new InvalidOperationException("The ConnectionString cannot be changed while the connection is open.");
				strConnectionString = value ?? "";
			}
		}

		public override ConnectionState State
		{
			get { return (cnSqlite == null) ? ConnectionState.Closed : ConnectionState.Open; }
		}

		internal SqliteConnection SqliteConnection
		{
			get { return cnSqlite; }
		}

		public override void Open()
		{
			if (cnSqlite != null)
				throw new InvalidOperationException("The connection is already open.");
			string strFile = JetSql.DataSourceFile(strConnectionString);
			// A missing file gives InvalidOperationException in this stub, while the Jet provider
			// reports a missing database with OleDbException.
			if (!File.Exists(strFile))
				throw new InvalidOperationException("Could not find file '" + strFile + "'.");
			SqliteConnectionStringBuilder sbConnection = new SqliteConnectionStringBuilder();
			sbConnection.DataSource = strFile;
			sbConnection.FailIfMissing = true;
			SqliteConnection cnNew = new SqliteConnection(sbConnection.ToString());
			cnNew.Open();
			cnSqlite = cnNew;
		}

		public override void Close()
		{
			if (cnSqlite != null)
			{
				cnSqlite.Dispose();
				cnSqlite = null;
			}
		}

		protected override void Dispose(bool bDisposing)
		{
			if (bDisposing)
				Close();
			base.Dispose(bDisposing);
		}

		public override string Database { get { return ""; } }
		public override string DataSource { get { return JetSql.DataSourceFile(strConnectionString); } }
		public override string ServerVersion { get { return "04.00.0000"; } }
		public override void ChangeDatabase(string strDatabaseName) { throw new NotSupportedException(); }
		/// <summary>
		/// Transactions throw NotSupportedException in this stub, while the real OleDbConnection
		/// starts a provider transaction.
		/// </summary>
		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { throw new NotSupportedException(); }
		protected override DbCommand CreateDbCommand() { return new OleDbCommand { Connection = this }; }
	}

	internal class OleDbCommand : DbCommand
	{
		private OleDbParameterCollection colParameters = new OleDbParameterCollection();

		public override string CommandText { get; set; }
		public override int CommandTimeout { get; set; } = 30;
		public override CommandType CommandType { get; set; } = CommandType.Text;
		public new OleDbConnection Connection { get; set; }
		public new OleDbParameterCollection Parameters { get { return colParameters; } }
		public override bool DesignTimeVisible { get; set; }
		public override UpdateRowSource UpdatedRowSource { get; set; }

		protected override DbConnection DbConnection
		{
			get { return Connection; }
			set { Connection = (OleDbConnection)value; }
		}
		protected override DbParameterCollection DbParameterCollection { get { return colParameters; } }
		protected override DbTransaction DbTransaction { get; set; }

		public override int ExecuteNonQuery()
		{
			using (SqliteCommand cmd = CreateSqliteCommand("ExecuteNonQuery"))
			{
				return cmd.ExecuteNonQuery();
			}
		}

		public override object ExecuteScalar()
		{
			using (SqliteCommand cmd = CreateSqliteCommand("ExecuteScalar"))
			{
				return JetSql.JetValue(cmd.ExecuteScalar());
			}
		}

		public new OleDbDataReader ExecuteReader()
		{
			return ExecuteReader(CommandBehavior.Default);
		}

		public new OleDbDataReader ExecuteReader(CommandBehavior behavior)
		{
			SqliteCommand cmd = CreateSqliteCommand("ExecuteReader");
			// Of the CommandBehavior flags, only CloseConnection has an effect in this stub: the
			// reader closes the connection when it closes. The real OleDbCommand also passes the
			// other flags, such as SingleRow or SchemaOnly, to the provider.
			return new OleDbDataReader(cmd, cmd.ExecuteReader(), ((behavior & CommandBehavior.CloseConnection) != 0) ? Connection : null);
		}

		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			return ExecuteReader(behavior);
		}

		// The Jet text becomes SQLite text, and the values bind to the ? markers in order.
		private SqliteCommand CreateSqliteCommand(string strMethod)
		{
			if (Connection == null || Connection.State != ConnectionState.Open)
				throw new InvalidOperationException(strMethod + " requires an open and available Connection.");
			// Only CommandType.Text runs in this stub; the real OleDbCommand also accepts
			// StoredProcedure and TableDirect.
			if (CommandType != CommandType.Text)
				throw new NotSupportedException("Only CommandType.Text is supported.");
			SqliteCommand cmd = new SqliteCommand(JetSql.ToSqlite(CommandText), Connection.SqliteConnection);
			cmd.CommandTimeout = CommandTimeout;
			foreach (DbParameter prm in colParameters)
			{
				SqliteParameter prmSqlite = new SqliteParameter();
				// Only each parameter's Value is copied, in list order, and null becomes DBNull.
				// The real provider also binds by position, but it uses each parameter's type,
				// size and direction. Here those are ignored, so output parameters never receive
				// values.
				prmSqlite.Value = prm.Value ?? DBNull.Value;
				cmd.Parameters.Add(prmSqlite);
			}
			return cmd;
		}

		/// <summary>
		/// Cancel and Prepare do nothing in this stub, while the real OleDbCommand tries to cancel
		/// or prepare the command through the provider.
		/// </summary>
		public override void Cancel() { }
		public override void Prepare() { }
		/// <summary>
		/// CreateParameter returns a SqliteParameter in this stub, not the OleDbParameter the real
		/// class returns, so casting the result to OleDbParameter fails.
		/// </summary>
		protected override DbParameter CreateDbParameter() { return new SqliteParameter(); }
	}

	internal class OleDbParameterCollection : DbParameterCollection
	{
		private List<DbParameter> lstParameters = new List<DbParameter>();

		public DbParameter AddWithValue(string strName, object oValue)
		{
			// The returned parameter is a SqliteParameter typed as DbParameter, while the real
			// AddWithValue returns an OleDbParameter.
			SqliteParameter prm = new SqliteParameter(strName, oValue);
			lstParameters.Add(prm);
			return prm;
		}

		public override int Count { get { return lstParameters.Count; } }
		public override object SyncRoot { get { return lstParameters; } }
		public override int Add(object oValue) { lstParameters.Add((DbParameter)oValue); return lstParameters.Count - 1; }
		public override void AddRange(Array arrValues) { foreach (object o in arrValues) Add(o); }
		public override void Clear() { lstParameters.Clear(); }
		public override bool Contains(object oValue) { return lstParameters.Contains((DbParameter)oValue); }
		public override bool Contains(string strName) { return IndexOf(strName) >= 0; }
		public override void CopyTo(Array arr, int nIndex) { ((ICollection)lstParameters).CopyTo(arr, nIndex); }
		public override IEnumerator GetEnumerator() { return lstParameters.GetEnumerator(); }
		public override int IndexOf(object oValue) { return lstParameters.IndexOf((DbParameter)oValue); }
		public override int IndexOf(string strName) { return lstParameters.FindIndex(p => p.ParameterName == strName); }
		public override void Insert(int nIndex, object oValue) { lstParameters.Insert(nIndex, (DbParameter)oValue); }
		public override void Remove(object oValue) { lstParameters.Remove((DbParameter)oValue); }
		public override void RemoveAt(int nIndex) { lstParameters.RemoveAt(nIndex); }
		public override void RemoveAt(string strName) { RemoveAt(IndexOf(strName)); }
		protected override DbParameter GetParameter(int nIndex) { return lstParameters[nIndex]; }
		protected override DbParameter GetParameter(string strName) { return lstParameters[IndexOf(strName)]; }
		protected override void SetParameter(int nIndex, DbParameter prm) { lstParameters[nIndex] = prm; }
		protected override void SetParameter(string strName, DbParameter prm) { lstParameters[IndexOf(strName)] = prm; }
	}

	/// <summary>
	/// A reader over SQLite's that reports integers as Jet does (Int32).
	/// </summary>
	internal class OleDbDataReader : DbDataReader
	{
		private SqliteCommand cmdSqlite;
		private SqliteDataReader rdrSqlite;
		private OleDbConnection cnToClose;

		internal OleDbDataReader(SqliteCommand cmd, SqliteDataReader rdr, OleDbConnection cnClose)
		{
			cmdSqlite = cmd;
			rdrSqlite = rdr;
			cnToClose = cnClose;
		}

		public override void Close()
		{
			if (rdrSqlite.IsClosed)
				return;
			rdrSqlite.Close();
			cmdSqlite.Dispose();
			if (cnToClose != null)
				cnToClose.Close();
		}

		protected override void Dispose(bool bDisposing)
		{
			if (bDisposing)
				Close();
			base.Dispose(bDisposing);
		}

		public override object GetValue(int i) { return JetSql.JetValue(rdrSqlite.GetValue(i)); }
		public override int GetValues(object[] arrValues)
		{
			int nCount = Math.Min(arrValues.Length, FieldCount);
			for (int i = 0; i < nCount; i++)
				arrValues[i] = GetValue(i);
			return nCount;
		}
		public override Type GetFieldType(int i)
		{
			Type t = rdrSqlite.GetFieldType(i);
			return (t == typeof(long)) ? typeof(int) : t;
		}
		public override int GetInt32(int i) { return Convert.ToInt32(rdrSqlite.GetValue(i)); }
		public override DateTime GetDateTime(int i) { return rdrSqlite.GetDateTime(i); }
		public override string GetString(int i) { return rdrSqlite.GetString(i); }
		public override bool IsDBNull(int i) { return rdrSqlite.IsDBNull(i); }
		public override bool Read() { return rdrSqlite.Read(); }
		public override bool NextResult() { return rdrSqlite.NextResult(); }
		public override int FieldCount { get { return rdrSqlite.FieldCount; } }
		public override string GetName(int i) { return rdrSqlite.GetName(i); }
		public override int GetOrdinal(string strName) { return rdrSqlite.GetOrdinal(strName); }
		public override string GetDataTypeName(int i) { return rdrSqlite.GetDataTypeName(i); }
		public override DataTable GetSchemaTable() { return rdrSqlite.GetSchemaTable(); }
		public override bool HasRows { get { return rdrSqlite.HasRows; } }
		public override bool IsClosed { get { return rdrSqlite.IsClosed; } }
		public override int RecordsAffected { get { return rdrSqlite.RecordsAffected; } }
		public override int Depth { get { return 0; } }
		public override object this[int i] { get { return GetValue(i); } }
		public override object this[string strName] { get { return GetValue(GetOrdinal(strName)); } }
		public override bool GetBoolean(int i) { return Convert.ToBoolean(GetValue(i)); }
		public override byte GetByte(int i) { return Convert.ToByte(GetValue(i)); }
		public override char GetChar(int i) { return Convert.ToChar(GetValue(i)); }
		public override short GetInt16(int i) { return Convert.ToInt16(GetValue(i)); }
		public override long GetInt64(int i) { return Convert.ToInt64(GetValue(i)); }
		public override double GetDouble(int i) { return Convert.ToDouble(GetValue(i)); }
		public override float GetFloat(int i) { return Convert.ToSingle(GetValue(i)); }
		public override decimal GetDecimal(int i) { return Convert.ToDecimal(GetValue(i)); }
		public override Guid GetGuid(int i) { return rdrSqlite.GetGuid(i); }
		public override long GetBytes(int i, long nOffset, byte[] arrBuffer, int nBufferOffset, int nLength) { return rdrSqlite.GetBytes(i, nOffset, arrBuffer, nBufferOffset, nLength); }
		public override long GetChars(int i, long nOffset, char[] arrBuffer, int nBufferOffset, int nLength) { return rdrSqlite.GetChars(i, nOffset, arrBuffer, nBufferOffset, nLength); }
		public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }
	}

	/// <summary>
	/// Fill(DataTable) and TableMappings come from DbDataAdapter; only the typed commands are added.
	/// </summary>
	internal class OleDbDataAdapter : DbDataAdapter
	{
		public new OleDbCommand SelectCommand
		{
			get { return (OleDbCommand)base.SelectCommand; }
			set { base.SelectCommand = value; }
		}

		public new OleDbCommand UpdateCommand
		{
			get { return (OleDbCommand)base.UpdateCommand; }
			set { base.UpdateCommand = value; }
		}
	}

	/// <summary>
	/// What Jet does with the suite's SQL and values, where SQLite would do otherwise.
	/// </summary>
	internal static class JetSql
	{
		private const string ISODATE = "yyyy-MM-dd HH:mm:ss";

		private static readonly Regex rxDeleteStar = new Regex(@"^\s*DELETE\s+\*\s+FROM\b", RegexOptions.IgnoreCase);
		private static readonly Regex rxCreateTable = new Regex(@"^\s*CREATE\s+TABLE\b", RegexOptions.IgnoreCase);
		private static readonly Regex rxCounter = new Regex(@"\bCOUNTER\b", RegexOptions.IgnoreCase);
		private static readonly Regex rxPrimaryKey = new Regex(@",\s*CONSTRAINT\s+\S+\s+PRIMARY\s+KEY\s*\([^)]*\)", RegexOptions.IgnoreCase);

		/// <summary>
		/// The file named by "Data Source=" in a Jet connection string, with '/' separators.
		/// </summary>
		public static string DataSourceFile(string strConnection)
		{
			Match m = Regex.Match(strConnection ?? "", @"(?:^|;)\s*Data Source\s*=\s*([^;]*)", RegexOptions.IgnoreCase);
			if (!m.Success || m.Groups[1].Value.Trim().Length == 0)
				throw new ArgumentException("The connection string names no Data Source.");
			string strFile = m.Groups[1].Value.Trim().Replace('\\', '/');
			while (strFile.Contains("//"))
				strFile = strFile.Replace("//", "/");
			return strFile;
		}

		/// <summary>
		/// Jet has no 64-bit integers: SQLite's Int64 comes back as Int32.
		/// </summary>
		public static object JetValue(object oValue)
		{
			if (oValue is long && (long)oValue >= int.MinValue && (long)oValue <= int.MaxValue)
				return (int)(long)oValue;
			return oValue;
		}

		public static string ToSqlite(string strJet)
		{
			string strSql = rxDeleteStar.Replace(strJet ?? "", "DELETE FROM");
			if (rxCreateTable.IsMatch(strSql) && rxCounter.IsMatch(strSql))
			{
				// COUNTER is Jet's auto-numbered key; AUTOINCREMENT keeps numbers from being reused.
				strSql = rxPrimaryKey.Replace(strSql, "");
				strSql = rxCounter.Replace(strSql, "INTEGER PRIMARY KEY AUTOINCREMENT");
			}
			return RewriteDates(strSql);
		}

		// #date# literals (en-US) and quoted dates in the culture's "G" form become ISO text,
		// which SQLite sorts in time order and Mono.Data.Sqlite reads back as DateTime.
		private static string RewriteDates(string strSql)
		{
			StringBuilder sb = new StringBuilder(strSql.Length);
			int i = 0;
			while (i < strSql.Length)
			{
				char c = strSql[i];
				if (c == '[' || c == '`')
				{
					int nEnd = strSql.IndexOf(c == '[' ? ']' : '`', i + 1);
					nEnd = (nEnd < 0) ? strSql.Length - 1 : nEnd;
					sb.Append(strSql, i, nEnd - i + 1);
					i = nEnd + 1;
				}
				else if (c == '\'')
				{
					int nEnd = i + 1;
					while (nEnd < strSql.Length && !(strSql[nEnd] == '\'' && (nEnd + 1 >= strSql.Length || strSql[nEnd + 1] != '\'')))
						nEnd += (strSql[nEnd] == '\'') ? 2 : 1;
					string strLiteral = strSql.Substring(i + 1, Math.Min(nEnd, strSql.Length) - i - 1);
					DateTime dt;
					if (DateTime.TryParseExact(strLiteral, CultureInfo.CurrentCulture.DateTimeFormat.GetAllDateTimePatterns('G'),
						CultureInfo.CurrentCulture, DateTimeStyles.None, out dt))
						strLiteral = dt.ToString(ISODATE, CultureInfo.InvariantCulture);
					sb.Append('\'').Append(strLiteral).Append('\'');
					i = nEnd + 1;
				}
				else if (c == '#' && strSql.IndexOf('#', i + 1) > i)
				{
					int nEnd = strSql.IndexOf('#', i + 1);
					DateTime dt = DateTime.Parse(strSql.Substring(i + 1, nEnd - i - 1), new CultureInfo("en-US", false));
					sb.Append('\'').Append(dt.ToString(ISODATE, CultureInfo.InvariantCulture)).Append('\'');
					i = nEnd + 1;
				}
				else
				{
					sb.Append(c);
					i++;
				}
			}
			return sb.ToString();
		}
	}
}
