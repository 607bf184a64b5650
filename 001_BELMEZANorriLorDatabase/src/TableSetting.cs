/*
 * Stores user preferences as name/value text rows in the setting table and exposes each one as a
 * typed property with a default. Setters convert the value to text and upsert it through
 * ExecuteReplace. Getters read through ExecuteQuery, treat a missing or empty value as the default
 * and parse the rest, logging parse failures instead of throwing. The upgrade, upsert and query
 * logic mirrors TableConfig, against a different table.
 */
using System;
using System.Data.Common;
using BELMEZA.NorriLor.Base;

namespace BELMEZA.NorriLor.Database
{
    public class TableSetting : TableBase
    {
		/// <summary>
		/// These are the row keys in the name column, one for each property below.
		/// </summary>
		private const string _backupPath = "backup_path";
		private const string _backupTime = "backup_time";
		private const string _autoStart = "auto_start";
		private const string _desktopLNK = "desktop_lnk";
		private const string _closeAction = "close_action";

		public TableSetting(DbBase dbBase) : base(dbBase)
		{
			_tableName = "setting";
			_tableSchema = @"(name VARCHAR(64) PRIMARY KEY, value TEXT)";
		}
		
		internal override void OnUpgrade(int oldVersion, int newVersion)
        {   			
			int tmpOldVersion = oldVersion;
			// Only an oldVersion below 1 triggers the drop and rebuild; 1 or more is treated as
			// current.
			if(tmpOldVersion >= 1)
			{
				tmpOldVersion=this.DatabaseVersion;	
			}			
			
			if(tmpOldVersion != DatabaseVersion)
			{
				DropTable();				
				OnCreate();
			}
        }
		
		private int ExecuteReplace(string name, string value)
		{
			int nRet=0;
			
			try
			{
				using (DbCommand cmd = Connection.CreateCommand())
                {
                    cmd.CommandText = string.Format(
						"INSERT OR REPLACE INTO {0}(name, value) VALUES(@name, @value)"
						,_tableName);

					DbParameter nameParam = cmd.CreateParameter();
					nameParam.ParameterName = "@name";
					nameParam.Value = name;
					cmd.Parameters.Add(nameParam);

					DbParameter valueParam = cmd.CreateParameter();
					valueParam.ParameterName = "@value";
					// null is stored as an empty string, which every getter below treats as unset.
					valueParam.Value = value ?? string.Empty;
					cmd.Parameters.Add(valueParam);

                    nRet = cmd.ExecuteNonQuery();
                }
			}
			catch (Exception ex)
            {
                Console.WriteLine("{0} Exception caught.", ex);
            }
			return nRet;
		}
		
		private string ExecuteQuery(string name)
		{
			// null means no row or a failed query. The name is quoted into the SQL, and only the
			// constants above are passed.
			string retValue=null;
			
			try
			{
				using (DbCommand cmd = Connection.CreateCommand())
                {
                    cmd.CommandText = string.Format(
						"SELECT value From {0} WHERE name = '{1}'"
						,_tableName
						,name);                    
					
					using(DbDataReader dataReader = cmd.ExecuteReader())
					{
						if (dataReader.Read())
						{
							retValue = dataReader.GetString(0);
						}
					}
                }

			}
			catch (Exception ex)
            {
                Console.WriteLine("{0} Exception caught.", ex);
            }
			
			return retValue;
		}
        
		public string BackupPath
		{
			get
			{
				string path = ExecuteQuery(_backupPath);
	
				if(string.IsNullOrEmpty(path))
				{
					// An unset or cleared path falls back to the user's Personal folder, so
					// setting null restores that default.
					path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
				}
				
				return path;				
			}
			
			set
			{
				ExecuteReplace(_backupPath, value);
			}
		}
		
		public long BackupTime
		{
			get
			{					
				string backupTime = ExecuteQuery(_backupTime);
	
				if(string.IsNullOrEmpty(backupTime))
				{
					return 0;
				}
				
				long nRet = 0;
				try
				{
					// Non-numeric text is logged and reads as 0, the same as unset.
					nRet = Convert.ToInt64(backupTime);
				}
				
				catch (Exception ex)
            	{
                	Console.WriteLine("{0} Exception caught.", ex);
				}
				
				return nRet;
			}
			
			set
			{ 
				ExecuteReplace(_backupTime, Convert.ToString(value));
			}
		}
		
		public bool AutoStart
		{
			get
			{					
				string autoStart = ExecuteQuery(_autoStart);
	
				if(string.IsNullOrEmpty(autoStart))
				{
					return true;
				}
				
				// Only the exact text "0" means false; unset, empty or any other text, such as
				// "2", reads as true.
				if (autoStart.Equals("0"))
				{
					return false;
				}
				
				return true;
			}
			
			set
			{ 
				ExecuteReplace(_autoStart, value ? "1" : "0");
			}
		}

		public bool DesktopLNK
		{
			get
			{					
				string desktopLNK = ExecuteQuery(_desktopLNK);
	
				if(string.IsNullOrEmpty(desktopLNK))
				{
					return true;
				}
				
				// The same rule as AutoStart applies: only "0" gives false.
				if (desktopLNK.Equals("0"))
				{
					return false;
				}
				
				return true;
			}
			
			set
			{ 
				ExecuteReplace(_desktopLNK, value ? "1" : "0");
			}
		}
		
		public int CloseAction
		{
			get
			{					
				string closeAction = ExecuteQuery(_closeAction);	
				if(string.IsNullOrEmpty(closeAction))
				{
					return 0;
				}

				int nRet = 0;	
				try
				{
					// Unparsable text such as "abc", or a value beyond the Int32 range, is logged
					// and reads as 0.
					nRet = Convert.ToInt32(closeAction);
				} 
				catch (Exception ex)
            	{
                	Console.WriteLine("{0} Exception caught.", ex);
            	}
				return nRet;
			}
			
			set
			{ 
				ExecuteReplace(_closeAction, Convert.ToString(value));
			}
		}		
	}
}
