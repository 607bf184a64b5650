/*
 * Stores GrowthData records in the growth table as one JSON text per row. The class gives
 * TableBase the insert statement, the per-object fill step and the upgrade rule.
 */
using System.Data.Common;
using BELMEZA.NorriLor.Base;

namespace BELMEZA.NorriLor.Database
{
    public class TableGrowth : TableBase 
    {
        public TableGrowth(DbBase dbBase)
            : base(dbBase) 
        {
            _tableName = "growth";
            _tableSchema = "(id INTEGER PRIMARY KEY,  data TEXT)";
        }

        internal override void OnUpgrade(int oldVersion, int newVersion)
        {
            int version = oldVersion;

            // Any stored version of 1 or above counts as current. The table is dropped and
            // recreated, losing its rows, only when oldVersion is below 1 and differs from
            // DatabaseVersion.
            if (version >= 1)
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
            // No id is supplied, so SQLite assigns one to the INTEGER PRIMARY KEY. Saving the same
            // record twice therefore adds two rows.
            cmd.CommandText = string.Format("INSERT INTO {0} (data) values (@data)", _tableName);

            DbParameter paramData = cmd.CreateParameter();
            paramData.ParameterName = "@data";
            cmd.Parameters.Add(paramData);
        }

        protected override bool FillInsertCommandValues(DbCommand cmd, object obj)
        {
            if (obj == null)
            {
                return false;
            }

            GrowthData gData = obj as GrowthData;
            if (gData == null)
            {
                return false;
            }

            string json = Json.ToJson(gData);
            if (json == null)
            {
                return false;
            }

            cmd.Parameters["@data"].Value = json;
            return true;
        }
    }
}
