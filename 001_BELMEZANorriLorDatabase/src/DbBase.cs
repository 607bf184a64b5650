using System;
using System.Data.Common;
using System.Globalization;

namespace BELMEZA.NorriLor.Database
{
    public class DbBase
    {
        private const string DbProvider = "System.Data.SQLite";
        internal const string DbConnectionString = "Data Source={0};Pooling=true;FailIfMissing=false";

        protected DbConnection _connection;
		private int _newVersion;    

        protected DbBase(string connectionString, int dbVersion)
        {
            // GetFactory looks the provider up by its invariant name, so the SQLite ADO.NET
            // provider must be registered or the constructor throws.
            DbProviderFactory factory = DbProviderFactories.GetFactory(DbProvider);
            _connection = factory.CreateConnection();
            _connection.ConnectionString = connectionString;

			_newVersion = dbVersion;
        }

		private int GetVersion()
		{
			// The version falls back to 0 on error, which Open treats as an empty database and
			// answers with OnCreate.
			int version = 0;
			try
			{
				using (DbCommand cmd = _connection.CreateCommand())
				{
					cmd.CommandType = System.Data.CommandType.Text;
					cmd.CommandText = "PRAGMA user_version";
					DbDataReader dataReader = cmd.ExecuteReader();
					if (dataReader.Read())
					{
						version = dataReader.GetInt32(0);
					}
					dataReader.Close();
				}
			}
            catch (Exception ex)
            {
				Console.WriteLine("{0} Exception caught.", ex);
            }
			return version;
		}
        
		private void SetVersion(int version)
		{
			try
			{
				using (DbCommand cmd = _connection.CreateCommand())
				{
					cmd.CommandText = string.Format(CultureInfo.InvariantCulture, "PRAGMA user_version={0}", version);
					cmd.ExecuteNonQuery();
				}
			}
			catch (Exception ex)
            {
                Console.WriteLine("{0} Exception caught.", ex);
            }
		}        
        
		protected virtual void OnCreate()
        {
        }

        protected virtual void OnUpgrade(int oldVersion, int newVersion)
        {
        }

		protected virtual void OnDowngrade(int oldVersion, int newVersion)
		{
		}
				
		internal int DatabaseVersion
		{
			get{ return _newVersion; }	
		}
		
		internal DbConnection Connection
		{
			get{ return _connection; }	
		}		

		protected void DropTable(string table)
		{
			using(DbCommand cmd = _connection.CreateCommand())
            {
				try
				{
					cmd.CommandText = string.Format("DROP TABLE IF EXISTS {0}", table);
					cmd.ExecuteNonQuery();
				}
				catch (Exception ex)
            	{
                	Console.WriteLine("{0} Exception caught.", ex);
            	}
			}
		}
        
		public string Open()
        {
			string ex = null;
			
			try
			{
            	_connection.Open();  
				
				int curVersion = GetVersion();
				// Nothing runs when the stored and target versions match; a new SQLite file
				// reports user_version 0 and takes the OnCreate branch.
				if(curVersion != _newVersion)
				{					
					DbTransaction tx = _connection.BeginTransaction();
					try
					{
						if(curVersion == 0)
						{
            				OnCreate();						
						}
						else if (curVersion > _newVersion)
						{
							OnDowngrade(curVersion, _newVersion);
						}
						else
						{
							OnUpgrade(curVersion, _newVersion);
						}
						// The version is recorded only after the hook returns. Table helpers catch
						// and log their own exceptions, so a failing CREATE or DROP inside a hook
						// does not stop this step.
						SetVersion(_newVersion);	
						tx.Commit();
					}
					catch (Exception exx)
					{
						Console.WriteLine("{0} Exception caught.", exx);
						ex = exx.ToString();
					}
					finally
					{
						// Disposing a transaction that was not committed rolls it back.
						tx.Dispose();
					}
				}	
			}
			catch(Exception exx)
			{
				Console.WriteLine("{0} Exception caught.", exx);
				ex = exx.ToString();
			}	
			
			// null means success; any other value is the exception text from opening or migrating.
			return ex;
		}
        
		public string Close()
		{
			try
			{
				_connection.Close();
				
				return null;
			}
			catch (Exception ex)
            {
                Console.WriteLine("{0} Exception caught.", ex);
				return ex.ToString();
            }	
		}
		
    }
}
