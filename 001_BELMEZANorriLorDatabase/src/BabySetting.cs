/*
 * Holds per-baby preferences and persists them as one row per baby id in the baby_setting table.
 * BabySetting is a plain value holder whose constructor supplies the defaults. TableBabySetting
 * reads a row into a fresh BabySetting, so a missing row or a read error comes back as those
 * defaults. Writes replace the whole row keyed by the baby id.
 */
using System;
using System.Data.Common;
using BELMEZA.NorriLor.Base;

namespace BELMEZA.NorriLor.Database
{
    public class BabySetting
	{
		public string folder;
		public bool autoBackup;
		public bool desktopLNK;  
		/// <summary>
		/// These are the defaults GetBabySetting returns when no row exists: no folder, and both
		/// flags on.
		/// </summary>
		public BabySetting()
		{
			folder=null;
			autoBackup=true;
			desktopLNK=true;
		}
	}
    public class TableBabySetting : TableBase
	{

		public TableBabySetting(DbBase dbBase) : base(dbBase)
		{   
			_tableName = "baby_setting";
			_tableSchema = @"(id INTEGER PRIMARY KEY,  folder TEXT, auto_backup INTEGER, lnk INTEGER)";
		}
		internal override void OnUpgrade(int oldVersion, int newVersion)
		{   
			int tmpOldVersion = oldVersion;
			// Any oldVersion of 1 or more is replaced by the current version, so the table is
			// dropped and rebuilt only when oldVersion is below 1; for example, 1 to 2 leaves it
			// untouched.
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

        public BabySetting GetBabySetting(long bid)
		{		
			BabySetting bs = new BabySetting();	
			try
			{
				using (DbCommand cmd = Connection.CreateCommand())
				{
					cmd.CommandText = string.Format("SELECT * From {0} WHERE id = {1}", _tableName, bid);
					using(DbDataReader dataReader = cmd.ExecuteReader())
					{
						if(dataReader.Read())
						{
							int nIndex = dataReader.GetOrdinal("auto_backup");
							// Stored integers map to bool as zero or non-zero, which matches the 1
							// or 0 that SetBabySetting writes.
							bs.autoBackup = (dataReader.GetInt64(nIndex) == 0) ? false : true;
							nIndex = dataReader.GetOrdinal("folder");
							bs.folder = dataReader.GetString(nIndex);
							nIndex = dataReader.GetOrdinal("lnk");
							bs.desktopLNK = (dataReader.GetInt64(nIndex) == 0) ? false : true;
						}
					}
					
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine("{0} Exception caught.", ex);
			}
			return bs;
		}
		
		public void SetBabySetting(long bid, BabySetting setting)
		{
			try
			{
				using (DbCommand cmd = Connection.CreateCommand())
				{
					cmd.CommandText = string.Format(
						"INSERT OR REPLACE INTO {0}(id, folder, auto_backup, lnk) VALUES({1}, @folder, {2}, {3})"
						, _tableName
						, bid
						, setting.autoBackup ? 1 : 0
						, setting.desktopLNK ? 1 : 0);

					DbParameter folderParam = cmd.CreateParameter();
					folderParam.ParameterName = "@folder";
					// A null folder is stored as an empty string, so after a round trip folder
					// reads back as "" rather than null.
					folderParam.Value = setting.folder ?? string.Empty;
					cmd.Parameters.Add(folderParam);

					cmd.ExecuteNonQuery();
				}
			}
		    catch (Exception ex)
			{
		        Console.WriteLine("{0} Exception caught.", ex);
		    }
		}
	}
}
