/*
 * Opens the shared application database, a file named by DbName inside the given folder, and
 * groups its five key/value and list tables on one connection. DbBase.Open drives schema setup.
 * OnCreate and OnUpgrade pass that step to every table in order, and the properties expose each
 * table for reads and writes once Open has succeeded.
 */
using System.IO;

namespace BELMEZA.NorriLor.Database
{
    public class DbCommon : DbBase
    {       
       
        private const string DbName = "qbbtools.data";
		private const int _databaseVersion = 1;
		
        private readonly TableSetting _setting;
		private readonly TableConfig _config;
		private readonly TableBabyList _babyList;
		private readonly TableLocalActivity _localActivity;
		private readonly TableBabySetting _babySetting;        
       
        /// <summary>
        /// The folder and DbName are joined with Path.Combine, and FailIfMissing=false in the
        /// connection string lets the file be created when it is absent.
        /// </summary>
        public DbCommon(string dbPath) :
			base(string.Format(DbConnectionString, System.IO.Path.Combine(dbPath, DbName)),
				_databaseVersion)
        {          
			_setting=new TableSetting(this);
			_config=new TableConfig(this);
			_babyList=new TableBabyList(this);			
			_localActivity=new TableLocalActivity(this);
			_babySetting=new TableBabySetting(this);			
		}

        protected override void OnCreate()
        {
            _setting.OnCreate();
			_config.OnCreate();
			_babyList.OnCreate();
			_localActivity.OnCreate();
			_babySetting.OnCreate();
        }

        protected override void OnUpgrade(int oldVersion, int newVersion)
        {   			
			_setting.OnUpgrade(oldVersion, newVersion);
			_config.OnUpgrade(oldVersion, newVersion);		
			_babyList.OnUpgrade(oldVersion, newVersion);
			_localActivity.OnUpgrade(oldVersion, newVersion);
			_babySetting.OnUpgrade(oldVersion, newVersion);
        }
        
		public TableSetting SettingTable
		{
			get{return _setting;}
		}
		
		public TableConfig ConfigTable
		{
			get{return _config;}	
		}
		
		public TableBabyList BabyListTable
		{
			get{return _babyList;}	
		}

		public TableLocalActivity LocalActivityTable
		{
			get{return _localActivity;}	
		}

		public TableBabySetting BabysettingTable
		{
			get { return _babySetting;}
		}
    }
}
