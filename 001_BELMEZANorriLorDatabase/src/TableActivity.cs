/*
 * Maps Activity objects onto the activity table. Each row is keyed by the activity's own id and
 * holds the serialized JSON, a first-time flag and two timestamps kept as separate columns. The
 * class supplies the TableBase hooks: the insert statement and its parameters, filling them from
 * one object, the WHERE clause for deleting one row, and the upgrade rule.
 */
using System.Data.Common;
using BELMEZA.NorriLor.Base;

namespace BELMEZA.NorriLor.Database
{
    public class TableActivity : TableBase
    {
        public TableActivity(DbBase dbBase)
            : base(dbBase)
        {
            _tableName = "activity";
            _tableSchema = "(id INTEGER PRIMARY KEY,  data TEXT, type INTEGER, actiTime INTEGER, updateTime INTEGER)";
        }

        /// <summary>
        /// A stored version of 2 or above counts as current. A lower one that differs from
        /// DatabaseVersion drops and recreates the table, and its rows are lost. For example,
        /// oldVersion 1 triggers a rebuild unless DatabaseVersion is 1.
        /// </summary>
        internal override void OnUpgrade(int oldVersion, int newVersion)
        {
            int version = oldVersion;

            if (version >= 2)
            {
                version = DatabaseVersion;
            }

            if (version != DatabaseVersion)
            {
                DropTable();
                OnCreate();
            }
        }

        protected override void InitInsertCommand(DbCommand cmd)
        {
            // INSERT OR REPLACE on the id primary key means that saving an activity whose actid
            // already exists overwrites that row instead of failing.
            cmd.CommandText = string.Format("INSERT OR REPLACE INTO {0} (id, data, type, actiTime, updateTime) values (@id, @data, @type, @actiTime, @updateTime)", _tableName);

            DbParameter paramId = cmd.CreateParameter();
            paramId.ParameterName = "@id";
            cmd.Parameters.Add(paramId);

            DbParameter paramData = cmd.CreateParameter();
            paramData.ParameterName = "@data";
            cmd.Parameters.Add(paramData);

            DbParameter paramType = cmd.CreateParameter();
            paramType.ParameterName = "@type";
            cmd.Parameters.Add(paramType);
            
            DbParameter actiTimeType = cmd.CreateParameter();
            actiTimeType.ParameterName = "@actiTime";
            cmd.Parameters.Add(actiTimeType);

            DbParameter updateTimeType = cmd.CreateParameter();
            updateTimeType.ParameterName = "@updateTime";
            cmd.Parameters.Add(updateTimeType);
        }

        protected override bool FillInsertCommandValues(DbCommand cmd, object obj)
        {
            if (obj == null)
            {
                return false;
            }

            Activity act = obj as Activity;
            // Without an actid there is no value for the id key, so the object is rejected and no
            // parameter is set.
            if (act == null || act.actid == null)
            {
                return false;
            }

            string json = Json.ToJson(act);
            if (json == null)
            {
                return false;
            }

            cmd.Parameters["@id"].Value = act.actid;
            cmd.Parameters["@data"].Value = json;
            // Type is 1 when IsFirstTime() is true and 0 otherwise. A missing actiTime or
            // updateTime is stored as 0.
            cmd.Parameters["@type"].Value = act.IsFirstTime() ? 1 : 0;
            cmd.Parameters["@actiTime"].Value = act.actiTime == null ? (long)0 : (long)act.actiTime;
            cmd.Parameters["@updateTime"].Value = act.updateTime == null ? (long)0 : (long)act.updateTime;
            return true;
        }

        protected override string GetDeleteCommand(object obj)
        {
            if (obj == null)
            {
                return null;
            }

            Activity act = obj as Activity;
            if (act == null || act.actid == null)
            {
                return null;
            }

            // Returns only a WHERE fragment, with a leading space, that matches the row by actid.
            // Null means no row can be identified.
            return " WHERE id=" + act.actid;
        }
    }
}
