/*
 * Holds Activity records in the loacl_acti table, keyed by each activity's actid. Each row keeps
 * the full object as JSON, plus copies of owner, first-time flag, time and local marker in their
 * own columns for filtering and sorting. TableBase's Insert and Update drive the paired Init/Fill
 * hooks here, which bind the same six values. QueryLocalActivityList reads back rows whose local
 * marker is positive, oldest first, and Delete removes one row by id.
 */
using System;
using System.Data.Common;
using System.Collections.Generic;
using BELMEZA.NorriLor.Base;

namespace BELMEZA.NorriLor.Database
{
    public class TableLocalActivity: TableBase
    {
        public TableLocalActivity(DbBase dbBase) : base(dbBase)
		{   
			_tableName = "loacl_acti";
			_tableSchema = @"(id INTEGER PRIMARY KEY,  data TEXT, owner INTEGER, type INTEGER, actiTime INTEGER, local INTEGER)";
		}
		
		internal override void OnUpgrade(int oldVersion, int newVersion)
		{   
			int tmpOldVersion = oldVersion;
			// Only an oldVersion below 1 drops and rebuilds the table; any other value compares
			// equal to the current version.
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
		
		public List<Activity> QueryLocalActivityList()
		{
			// Rows stored with local 0 are left out, including activities whose local value was
			// null.
			string where = "local > 0";
			string orderBy = "actiTime ASC";
			return QueryList<Activity>(where, orderBy);
		}
		
		public void Delete(long actId)
		{
			// Builds a condition such as id=7 for the inherited Delete(string).
			string t = "id=" + actId;
			Delete(t);
		}
		
		protected override void InitInsertCommand(DbCommand cmd)
		{
			// This is a plain INSERT, so an actid that is already present violates the primary
			// key, and Insert returns 0 after logging.
			cmd.CommandText = string.Format("INSERT INTO {0} (id, owner, data, type, actiTime, local) values (@id, @owner, @data, @type, @actiTime, @local)", _tableName);
				
            DbParameter param = cmd.CreateParameter();				
            param.ParameterName = "@id";
			cmd.Parameters.Add(param);
			
			param = cmd.CreateParameter();				
            param.ParameterName = "@owner";
			cmd.Parameters.Add(param);
			
			param = cmd.CreateParameter();				
            param.ParameterName = "@data";
			cmd.Parameters.Add(param);
			
			param = cmd.CreateParameter();				
            param.ParameterName = "@type";
			cmd.Parameters.Add(param);

			param = cmd.CreateParameter();				
            param.ParameterName = "@actiTime";
			cmd.Parameters.Add(param);
			
			param = cmd.CreateParameter();				
            param.ParameterName = "@local";
			cmd.Parameters.Add(param);
		}
		
		protected override bool FillInsertCommandValues(DbCommand cmd, object obj)
		{
			if (obj == null)
            {
                return false;
            }
					
			Activity activity = obj as Activity;
			if(activity == null)
			{
				return false;
			}
			
			String jsonData = Json.ToJson(activity);
            if (jsonData == null)
            {
                return false;
            }
			
			// actid.Value throws when actid is null; the exception leaves this method, and Insert
			// reports 0.
			cmd.Parameters["@id"].Value = activity.actid.Value;
			// Null owner, local and actiTime are stored as 0, so a null and a real 0 look the same
			// in these columns.
			cmd.Parameters["@owner"].Value = activity.owner.HasValue ? activity.owner.Value : 0;
			cmd.Parameters["@local"].Value = activity.local.HasValue ? activity.local.Value : 0;
			cmd.Parameters["@data"].Value = jsonData;
			cmd.Parameters["@type"].Value = activity.IsFirstTime() ? 1 : 0;
			cmd.Parameters["@actiTime"].Value = activity.actiTime.HasValue ? activity.actiTime.Value : 0;

			return true;
		}
		
		protected override void InitUpdateCommand(DbCommand cmd)
		{
			// Rewrites every column except id for the row that matches actid; TableBase.Update
			// returns 1 even when no row has that id.
			cmd.CommandText = string.Format("UPDATE {0} SET owner=@owner, data=@data, type=@type, actiTime=@actiTime, local=@local WHERE id=@id;", _tableName);
				
            DbParameter param = cmd.CreateParameter();				
            param.ParameterName = "@id";
			cmd.Parameters.Add(param);
			
			param = cmd.CreateParameter();				
            param.ParameterName = "@owner";
			cmd.Parameters.Add(param);
			
			param = cmd.CreateParameter();				
            param.ParameterName = "@data";
			cmd.Parameters.Add(param);
			
			param = cmd.CreateParameter();				
            param.ParameterName = "@type";
			cmd.Parameters.Add(param);
			
			param = cmd.CreateParameter();				
            param.ParameterName = "@actiTime";
			cmd.Parameters.Add(param);
			
			param = cmd.CreateParameter();				
            param.ParameterName = "@local";
			cmd.Parameters.Add(param);
		}
				
		protected override bool FillUpdateCommandValues(DbCommand cmd, object obj)
		{
			if (obj == null)
            {
                return false;
            }
					
			Activity activity = obj as Activity;
			if(activity == null)
			{
				return false;
			}
			
			String jsonData = Json.ToJson(activity);
            if (jsonData == null)
            {
                return false;
            }
			
			// These are the same bindings as the insert fill, including the throw on a null actid.
			cmd.Parameters["@id"].Value = activity.actid.Value;
			cmd.Parameters["@owner"].Value = activity.owner.HasValue ? activity.owner.Value : 0;
			cmd.Parameters["@local"].Value = activity.local.HasValue ? activity.local.Value : 0;
			cmd.Parameters["@data"].Value = jsonData;
			cmd.Parameters["@type"].Value = activity.IsFirstTime() ? 1 : 0;
			cmd.Parameters["@actiTime"].Value = activity.actiTime.HasValue ? activity.actiTime.Value : 0;
 
			return true;
		}        
    }
}
