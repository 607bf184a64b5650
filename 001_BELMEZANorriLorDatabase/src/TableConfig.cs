/*
 * Keeps application configuration as name/value text pairs in the config table, one row per fixed
 * key. Each setter turns its value into text (JSON, number text or the token itself) and upserts
 * it through ExecuteReplace. Each getter reads the value back through ExecuteQuery and turns an
 * absent or empty value into null or -1. Because null values are written as empty strings, a
 * cleared setting and one that was never set read back the same way.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using BELMEZA.NorriLor.Base;

namespace BELMEZA.NorriLor.Database
{
    public class TableConfig : TableBase
    {
		/// <summary>
		/// These are the row keys in the name column; each public getter/setter pair uses exactly
		/// one of them.
		/// </summary>
		private const string _fieldToken = "token";
		private const string _fieldUser = "user";
		private const string _fieldFileType = "file_type";
		private const string _fieldFarmData = "farm_data";
		private const string _fieldDefaultBaby = "default_baby";
		
        public TableConfig(DbBase dbBase) : base(dbBase)
        {
			_tableName = "config";
			_tableSchema = @"(name VARCHAR(64) PRIMARY KEY, value TEXT)";			
		}
		
		internal override void OnUpgrade(int oldVersion, int newVersion)
        {   			
			int tmpOldVersion = oldVersion;
			// Any oldVersion of 1 or more compares equal, so only an oldVersion below 1 drops and
			// rebuilds the table.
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

		/// <summary>
		/// INSERT OR REPLACE on the name primary key keeps one row per name; the method returns the
		/// affected-row count, or 0 when the command fails.
		/// </summary>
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
		
		/// <summary>
		/// Returns null when the name has no row or the query fails. The name is written into the
		/// SQL between single quotes, and here it always comes from the field constants.
		/// </summary>
		private string ExecuteQuery(string name)
		{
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
        
		public void SetToken(string token)
		{
			ExecuteReplace(_fieldToken, token);
		}
        
		public string GetToken()
		{
			return ExecuteQuery(_fieldToken);
		}
		
		public void SetUserData(UserData userData)
		{
			string v = null;
			if(userData != null)
			{
				v = Json.ToJson(userData);
			}
			ExecuteReplace(_fieldUser, v);
		}
		
		public UserData GetUserData()
		{
			string jsonUserData = ExecuteQuery(_fieldUser);
			if(string.IsNullOrEmpty(jsonUserData))
			{
				return null;
			}
				
			UserData userData = Json.FromJson<UserData>(jsonUserData);
			return userData;
		}
		
		public void SetFileTypeList(List<FileType> list)
		{
			string v = Json.ToJson(list);
			
			ExecuteReplace(_fieldFileType, v);
		}
		
		public List<FileType> GetFileTypeList()
		{
			string jsonList = ExecuteQuery(_fieldFileType);
			if(string.IsNullOrEmpty(jsonList))
			{
				return null;
			}
				
			List<FileType> list = Json.FromJson<List<FileType>>(jsonList);
			return list;
		}		
		
		public void SetFarmDataList(List<FarmData> list)
		{
			string v = Json.ToJson(list);
			
			ExecuteReplace(_fieldFarmData, v);
		}
		
		public List<FarmData> GetFarmDataList()
		{
			string jsonList = ExecuteQuery(_fieldFarmData);
			if(string.IsNullOrEmpty(jsonList))
			{
				return null;
			}
				
			List<FarmData> list = Json.FromJson<List<FarmData>>(jsonList);
			return list;
		}
		
		public void SetDefaultBaby(long babyID)
		{
			// The id is stored as decimal text, so 42 becomes "42".
			string v = Convert.ToString(babyID);
			
			ExecuteReplace(_fieldDefaultBaby, v);			
		}
	
		public long GetDefaultBaby()
		{
			string v = ExecuteQuery(_fieldDefaultBaby);
			if(string.IsNullOrEmpty(v))
			{
				// -1 means no default baby is stored; non-numeric stored text makes
				// Convert.ToInt64 throw to the caller.
				return -1;
			}
			
			return Convert.ToInt64(v);
		}
        
	}
}
