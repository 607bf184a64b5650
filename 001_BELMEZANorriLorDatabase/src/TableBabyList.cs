/*
 * Stores baby records as JSON text in the babylist table, with the baby id copied into its own
 * column. It supplies only the insert hooks that TableBase.Insert uses, so Update on this table
 * returns 0 without running any SQL.
 */
using System;
using System.Data.Common;
using BELMEZA.NorriLor.Base;

namespace BELMEZA.NorriLor.Database
{
    public class TableBabyList: TableBase
    {
        public TableBabyList(DbBase dbBase) : base(dbBase)
		{   
			_tableName = "babylist";
			_tableSchema = @"(id INTEGER PRIMARY KEY,  bid INTEGER, data TEXT)";
		}

		internal override void OnUpgrade(int oldVersion, int newVersion)
		{   
			int tmpOldVersion = oldVersion;
			// As in the other tables, only an oldVersion below 1 leads to a drop and rebuild.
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
		
		protected override void InitInsertCommand(DbCommand cmd)
		{
			cmd.CommandText = string.Format("INSERT INTO {0} (bid, data) values (@bid, @data)", _tableName);
				
            DbParameter bidParam = cmd.CreateParameter();
			DbParameter dataParam = cmd.CreateParameter();
				
            bidParam.ParameterName = "@bid";				
			dataParam.ParameterName = "@data";

			cmd.Parameters.Add(bidParam);
			cmd.Parameters.Add(dataParam);
		}
		
		protected override bool FillInsertCommandValues(DbCommand cmd, object obj)
		{
			if (obj == null)
            {
                return false;
            }
			
			BabyData babyData = obj as BabyData;
			// Records without a bid are skipped and are not counted by Insert.
			if(babyData == null || !babyData.bid.HasValue)
			{
				return false;
			}
			
			// A null result from Json.ToJson also skips the record.
			String jsonData = Json.ToJson(babyData);
            if (jsonData == null)
            {
                return false;
            }
			
			cmd.Parameters["@bid"].Value = babyData.bid;
			cmd.Parameters["@data"].Value = jsonData;
			
			return true;
		}
    }
}
