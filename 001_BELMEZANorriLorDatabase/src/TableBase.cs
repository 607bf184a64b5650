/*
 * Provides the shared table plumbing: DDL built from a name and schema that subclasses set in
 * their constructors, JSON-row reads, and insert, update and delete flows built on overridable
 * hooks. Insert and Update call Init*Command once to set the SQL text and empty parameters, then
 * call Fill*Values for each object and execute only when the fill returns true. List inserts and
 * deletes run in a transaction that is rolled back on any exception. Every method logs and
 * swallows exceptions and signals failure through its return value.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using BELMEZA.NorriLor.Base;

namespace BELMEZA.NorriLor.Database
{
    public class TableBase
    {
        private readonly DbBase _dbBase;
        /// <summary>
        /// Subclass constructors set _tableSchema and _tableName, and CreateTable joins them, for
        /// example "CREATE TABLE config (name VARCHAR(64) PRIMARY KEY, value TEXT)".
        /// </summary>
        protected string _tableSchema;
        protected string _tableName;
        public TableBase(DbBase dbBase)
        {
            _dbBase = dbBase;
        }
        
		protected int DatabaseVersion
		{
			get { return _dbBase.DatabaseVersion; }
		}
	
		protected DbConnection Connection
		{
			get { return _dbBase.Connection;}
		}
        
		protected void CreateTable()
		{   
			DbConnection conn = _dbBase.Connection;
            try
            {
                using (DbCommand cmd = conn.CreateCommand())
                {
                    // This is a plain CREATE TABLE without IF NOT EXISTS, so calling it on an
                    // existing table fails, and the error is only logged.
                    cmd.CommandText = string.Format("CREATE TABLE {0} {1}", _tableName, _tableSchema);
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("{0} Exception caught.", ex);
            }
		}
		
		protected void DropTable()
		{
			DbConnection conn = _dbBase.Connection;
            try
            {
                using (DbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = string.Format("DROP TABLE IF EXISTS {0}", _tableName);
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("{0} Exception caught.", ex);
            }
		}	
        
		internal virtual void OnCreate()
		{
			CreateTable();	
        }
        
		/// <summary>
		/// The base keeps the table unchanged on upgrade; subclasses override this to drop and
		/// rebuild.
		/// </summary>
		internal virtual void OnUpgrade(int oldVersion, int newVersion)
		{   
        }

		protected virtual void InitInsertCommand(DbCommand cmd)
		{
		}
		
		/// <summary>
		/// Returning false means the object is skipped; the base skips everything, so a subclass
		/// that does not override this inserts nothing.
		/// </summary>
		protected virtual bool FillInsertCommandValues(DbCommand cmd, object obj)
		{
			return false;
		}		
		
		protected virtual void InitUpdateCommand(DbCommand cmd)
		{
		}
		
		protected virtual bool FillUpdateCommandValues(DbCommand cmd, object obj)
		{
			return false;
		}
		
		/// <summary>
		/// The returned text must follow "DELETE FROM table" directly, including its own leading
		/// space and WHERE; return null to skip the object.
		/// </summary>
		protected virtual string GetDeleteCommand(object obj)
		{
			return null;
		}

		/// <summary>
		/// Every row must have a data column that holds JSON for T; each row's text is deserialized
		/// in row order, so two rows give a two-element list.
		/// </summary>
		protected List<T> covertListResult<T>(DbDataReader dataReader)
        {
            List<T> list = new List<T>();
            if (dataReader != null)
            {
                while (dataReader.Read())
                {
                    int dateIndex = dataReader.GetOrdinal("data");
                    string data = dataReader.GetString(dateIndex);
                    if (data != null)
                    {
                        T obj = Json.FromJson<T>(data);
                        list.Add(obj);
                    }
                }
            }
            return list;
        }
        
		public int Insert<T>(T obj)
        {
    	    if (obj == null)
            {
                return 0;
            }
			
			DbConnection conn = _dbBase.Connection;
			int rowCount = 0;
            try
            {
                using (DbCommand cmd = conn.CreateCommand())
                {
					InitInsertCommand(cmd);
					
					// Returns 1 if the fill accepted the object and the command executed; a
					// rejected object or an exception both give 0.
					if(FillInsertCommandValues(cmd, obj))
					{   
						// Counted after executing, so a failed execute reports 0.
			   	 		cmd.ExecuteNonQuery();
						rowCount++;
					}
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("{0} Exception caught.", ex);
            }
			
			return rowCount;			
        }
		
		public int Insert<T>(List<T> list)
		{
			if(list == null)
			{
				return 0;
			}
			
			int rowCount = 0;
            DbConnection conn = _dbBase.Connection;
            DbTransaction tx = null;
            try
            {
                // One transaction and one command serve the whole list; the parameters set up once
                // are refilled for each item.
                tx = conn.BeginTransaction();
                using(DbCommand cmd = conn.CreateCommand())
				{
					cmd.Transaction = tx;
					InitInsertCommand(cmd);
			
					foreach (var obj in list)
					{
						if(FillInsertCommandValues(cmd, obj))
						{   
							// The row is counted before executing, but any exception leads to the
							// rollback below, which resets the total to 0.
							rowCount++;
				   			cmd.ExecuteNonQuery();             
						}
					}
                }

                tx.Commit();
				// Clearing tx marks success, so the finally block skips the rollback.
				tx = null;
            }
			catch (Exception ex)
            {
                Console.WriteLine("{0} Exception caught.", ex);
            }
            finally
            {
                if(tx != null)
                {
                    tx.Rollback();
                    tx = null;
					rowCount=0;
                }                
            }
			return rowCount;	
		}
		
		public int Update(object obj)
        {
    	   	if (obj == null)
            {
                return 0;
            }
			
			DbConnection conn = _dbBase.Connection;
			int rowCount = 0;
            try
            {
                using (DbCommand cmd = conn.CreateCommand())
                {
					InitUpdateCommand(cmd);
					
					if(FillUpdateCommandValues(cmd, obj))
					{   
			   	 		cmd.ExecuteNonQuery();
						// This counts one whenever the command runs, not the number of rows
						// ExecuteNonQuery reports, so an update that matches no id still returns
						// 1.
						rowCount++;
					}
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("{0} Exception caught.", ex);
            }
			
			return rowCount;			
        }        
		
		public List<T> QueryList<T>(string where, string orderBy)
		{
			List<T> list = new List<T>();
			
			// where and orderBy are appended as raw SQL fragments; for example, ("local > 0",
			// "actiTime ASC") gives SELECT * FROM loacl_acti WHERE local > 0 ORDER BY actiTime
			// ASC.
			string sqlCmd=string.Format("SELECT * FROM {0}", _tableName);

			if(!string.IsNullOrEmpty(where))
			{
				sqlCmd+=" WHERE "+where;
			}	
			
			if(!string.IsNullOrEmpty(orderBy))
			{
				sqlCmd+=" ORDER BY "+orderBy;
			}
			 
			DbConnection conn = _dbBase.Connection;
            try
            {
                using (DbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = sqlCmd;
                    using (DbDataReader dataReader = cmd.ExecuteReader())
                    {
                        // The list is replaced only after all rows convert, so a failure anywhere
                        // returns an empty list.
                        list = this.covertListResult<T>(dataReader);
                        dataReader.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("{0} Exception caught.", ex);
            }
			
			return list;
		}

        public void Delete(string where)
        {
            string sqlCmd = string.Format("DELETE FROM {0}", _tableName);
            // A null or empty where deletes every row, the same as DeleteAll.
            if (!string.IsNullOrEmpty(where))
            {
                sqlCmd += " WHERE " + where;
            }

            DbConnection conn = _dbBase.Connection;
            try
            {
                using (DbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = sqlCmd;
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("{0} Exception caught.", ex);
            }
        }

		public void Delete<T>(List<T> list)
        {
            if (list == null)
            {
                return;
            }

            DbConnection conn = _dbBase.Connection;
            DbTransaction tx = null;
            try
            {
                tx = conn.BeginTransaction();
                using (DbCommand cmd = conn.CreateCommand())
                {
                    cmd.Transaction = tx;
                    cmd.CommandType = System.Data.CommandType.Text;
                    foreach (var obj in list)
                    {
						string sqlCond = GetDeleteCommand(obj);
						if(sqlCond != null)
						{
							// The text is rebuilt for each object because the condition is
							// appended to it.
							cmd.CommandText = string.Format("DELETE FROM {0}", _tableName);
							cmd.CommandText += sqlCond;
							cmd.ExecuteNonQuery();
						}
                    }
                }

                tx.Commit();
                tx = null;
            }
            catch (Exception ex)
            {
                Console.WriteLine("{0} Exception caught.", ex);
            }
            finally
            {
                if (tx != null)
                {
                    // Any exception rolls back the deletions already made for earlier items.
                    tx.Rollback();
                    tx = null;
                }
            }
        }
        
        public void DeleteAll()
        {
            DbConnection conn = _dbBase.Connection;
            try
            {
                using (DbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = string.Format("DELETE FROM {0}", _tableName);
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
