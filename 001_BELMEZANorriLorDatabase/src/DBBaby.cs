/*
 * Opens a per-baby SQLite file at the given path and owns five tables that share its connection.
 * On Open, the base class decides whether to create, upgrade or downgrade. The overrides here pass
 * that call on to each table in a fixed order, and the properties hand the table objects to
 * callers.
 */
namespace BELMEZA.NorriLor.Database
{
    public class DbBaby : DbBase
    {   
		private const int _databaseVersion = 2;		
		
         private readonly TableBackupStates _backupStates;        
        private readonly TableRelative _relative;
        private readonly TableVaccine _vaccine;
        private readonly TableGrowth _growth;
        private readonly TableActivity _activity;
        /// <summary>
        /// dbPath is used as the full data source, unlike DbCommon, which appends its own file name
        /// to a folder.
        /// </summary>
        public DbBaby(string dbPath) :
			base(string.Format(DbConnectionString, dbPath),
				_databaseVersion)
        {			
            _relative = new TableRelative(this);
            _vaccine=new TableVaccine(this);
            _growth=new TableGrowth(this);
            _activity=new TableActivity(this);
             _backupStates = new TableBackupStates(this);
        }

        protected override void OnCreate()
        {   
			_relative.OnCreate();    
			_vaccine.OnCreate();
			_growth.OnCreate();
			_activity.OnCreate();
			_backupStates.OnCreate();
        }

        protected override void OnUpgrade(int oldVersion, int newVersion)
        {              
			_relative.OnUpgrade(oldVersion, newVersion);    
			_vaccine.OnUpgrade(oldVersion, newVersion);
			_growth.OnUpgrade(oldVersion, newVersion);
			_activity.OnUpgrade(oldVersion, newVersion);    
			_backupStates.OnUpgrade(oldVersion, newVersion);    
            
        }
		
        public TableRelative RelativeTable
		{
			get{return _relative;}	
		}
        
		public TableVaccine VaccineTable
		{
			get{return _vaccine;}	
		}
		
		public TableGrowth GrowthTable
		{
			get{return _growth;}	
		}
		
		public TableActivity ActivityTable
		{
			get{return _activity;}	
		}
		
	     public TableBackupStates BackupStates
	    {   
	        get {return _backupStates; }   
	    }
    }
}
