/*
 * Persists a BackupInfo as a small key-value table with one row per field. The name column holds a
 * fixed key, and the value column holds an integer that is either a time or a BackupState number.
 * GetBackupInfo builds a default BackupInfo and overlays whatever rows it finds. UpdateBackupInfo
 * upserts all eight keys in one transaction. Both methods catch every exception and print it to
 * the console instead of throwing, so on failure a caller gets defaults or a write that did not
 * happen, with no error raised.
 */
using System;
using System.Data.Common;

namespace BELMEZA.NorriLor.Database
{
    public class TableBackupStates : TableBase
    {
        /// <summary>
        /// Row keys for the name column. Each key maps to one BackupInfo field, and the same
        /// constants drive both reading and writing.
        /// </summary>
        private const string _fieldLastStartTime = "last_start_time";
        private const string _fieldLastFinishedTime = "last_finished_time";
        private const string _fieldStartTime = "start_time";
        private const string _fieldVaccine = "vaccine";
        private const string _fieldRelative = "relative";
        private const string _fieldGrowth = "growth";
        private const string _fieldActivity = "activity";
        private const string _fieldActiUpdatedTime = "update_time";

        public TableBackupStates(DbBase dbBase)
            : base(dbBase)
        {
            _tableName = "backup_states";
            _tableSchema = "(name VARCHAR(64) PRIMARY KEY, value INTEGER)";
        }

        /// <summary>
        /// Any stored version above 1 is treated as current. A lower one that differs from
        /// DatabaseVersion drops and recreates the table, discarding the saved backup progress.
        /// </summary>
        internal override void OnUpgrade(int oldVersion, int newVersion)
        {
            int version = oldVersion;

            if (version > 1)
            {
                version = DatabaseVersion;
            }

            if (version != DatabaseVersion)
            {
                DropTable();
                OnCreate();
            }
        }

        public BackupInfo GetBackupInfo()
        {
            // Because the result starts from defaults, an empty table, a missing key or an
            // exception leaves those fields at zero times and Wait states.
            BackupInfo info = new BackupInfo();

            try
            {
                using (DbCommand cmd = Connection.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = string.Format("SELECT * FROM {0}", _tableName);

                    using (DbDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                int nameIndex = reader.GetOrdinal("name");
                                string name = reader.GetString(nameIndex);
                                // Rows with an empty name are skipped. Names that match no
                                // constant fall to the default case and are ignored.
                                if (string.IsNullOrEmpty(name))
                                {
                                    continue;
                                }

                                int valueIndex = reader.GetOrdinal("value");
                                // Every row is read with GetInt64, since times and states alike
                                // are stored as integers.
                                long value = reader.GetInt64(valueIndex);

                                switch (name)
                                {
                                    // 各项值的赋值
                                    case _fieldLastStartTime: 
                                        info.lastStartTime = value;
                                        break;
                                    case _fieldLastFinishedTime:
                                        info.lastFinishedTime = value;
                                        break;
                                    case _fieldStartTime:
                                        info.startTime = value;
                                        break;
                                    case _fieldActiUpdatedTime:
                                        info.updateTime = value;
                                        break;
                                    case _fieldVaccine:
                                        // Stored numbers with no BackupState member, such as 7 or
                                        // 19, fail this check. The field then stays at Wait
                                        // instead of holding an undefined value.
                                        if (Enum.IsDefined(typeof(BackupState), value)) 
                                        {
                                            info.vaccine = (BackupState)value;
                                        }
                                        break;
                                    case _fieldRelative:
                                        if (Enum.IsDefined(typeof(BackupState), value))
                                        {
                                            info.relative = (BackupState)value;
                                        }
                                        break;
                                    case _fieldGrowth:
                                        if (Enum.IsDefined(typeof(BackupState), value))
                                        {
                                            info.growth = (BackupState)value;
                                        }
                                        break;
                                    case _fieldActivity: 
                                        if (Enum.IsDefined(typeof(BackupState), value))
                                        {
                                            info.activity = (BackupState)value;
                                        }
                                        break;
                                    default: 
                                        break;
                                }
                            }
                        }

                        reader.Close();
                    }
                }
            }
            catch (Exception e)
            {
                // The error is only printed, and the info is still returned with whatever fields
                // were assigned before the failure.
                Console.WriteLine("{0} Exception caught.", e);
            }

            return info;
        }

        public void UpdateBackupInfo(BackupInfo info)
        {
            // trans stays non-null until Commit succeeds, which lets the finally block tell a
            // failed run from a committed one.
            DbTransaction trans = null;
            try{
                trans = Connection.BeginTransaction();

                using (DbCommand cmd = Connection.CreateCommand())
                {
                    cmd.Transaction = trans;
                    
                    // One parameterized upsert is built once and executed eight times with
                    // different values. INSERT OR REPLACE on the name primary key overwrites the
                    // previous row for each field.
                    cmd.CommandText = string.Format("INSERT OR REPLACE INTO {0}(name, value) VALUES(@name, @value)", _tableName);

                    DbParameter paramName = cmd.CreateParameter();
                    paramName.ParameterName = "@name";
                    cmd.Parameters.Add(paramName);

                    DbParameter paramValue = cmd.CreateParameter();
                    paramValue.ParameterName = "@value";
                    cmd.Parameters.Add(paramValue);

                    // 各项值的赋值
                    cmd.Parameters["@name"].Value = _fieldLastStartTime;
                    cmd.Parameters["@value"].Value = info.lastStartTime;
                    // Every ExecuteNonQuery runs inside the same transaction. If any of the eight
                    // writes throws, none of them is kept.
                    cmd.ExecuteNonQuery();

                    cmd.Parameters["@name"].Value = _fieldLastFinishedTime;
                    cmd.Parameters["@value"].Value = info.lastFinishedTime;
                    cmd.ExecuteNonQuery();

                    cmd.Parameters["@name"].Value = _fieldStartTime;
                    cmd.Parameters["@value"].Value = info.startTime;
                    cmd.ExecuteNonQuery();

                    cmd.Parameters["@name"].Value = _fieldVaccine;
                    cmd.Parameters["@value"].Value = info.vaccine;
                    cmd.ExecuteNonQuery();

                    cmd.Parameters["@name"].Value = _fieldRelative;
                    cmd.Parameters["@value"].Value = info.relative;
                    cmd.ExecuteNonQuery();

                    cmd.Parameters["@name"].Value = _fieldGrowth;
                    cmd.Parameters["@value"].Value = info.growth;
                    cmd.ExecuteNonQuery();

                    cmd.Parameters["@name"].Value = _fieldActivity;
                    cmd.Parameters["@value"].Value = info.activity;
                    cmd.ExecuteNonQuery();

                    cmd.Parameters["@name"].Value = _fieldActiUpdatedTime;
                    cmd.Parameters["@value"].Value = info.updateTime;
                    cmd.ExecuteNonQuery();
                }

                trans.Commit();
                // Clearing trans after a successful Commit stops the finally block from calling
                // Rollback on a transaction that is already committed.
                trans = null;
            }
            catch(Exception e)
            {
                Console.WriteLine("{0} Exception caught.", e);
            }
            finally
            {
                if (trans != null)
                {
                    // Reached only when an exception interrupted the writes or the commit. It
                    // undoes any rows already written in this call.
                    trans.Rollback();
                    trans = null;
                }
            }
        }
    }
}
