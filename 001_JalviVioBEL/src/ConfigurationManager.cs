/*
 * Holds application settings that are read once from the appSettings section into a single, lazily
 * created instance. Instance builds the object on first access, the private constructor runs
 * Populate, and each property then returns the cached value. The fixed file names and the dialog
 * filter come from field initializers, while the keyword lists, menu captions, connection string
 * and two diagnostic flags come from configuration keys. Since reading happens only in the
 * constructor, settings changed after the first Instance access are not seen. ApplicationTitle is
 * the only property that computes its value, choosing one of two titles from Ltd.
 */
namespace JalviVio.BEL
{
	using System;
	using System.Configuration;
    using System.Globalization;

	public sealed class ConfigurationManager
	{
		/// <summary>
		/// These file names begin with a backslash, so appending one to a folder path that has no
		/// trailing separator gives a full file path.
		/// </summary>
		private string         _userPreferencesInfoFile  = "\\UserPreferences.xml";
		private string         _EULAFile                 = "\\EULA.rtf";
		private string         _licenseKeyFile           = "\\LicenseKey.txt";
		private string         _manualKeyFile            = "\\ManualKey.txt";
		private string         _savedStateFile           = "\\state.xml";
		/// <summary>
		/// Uses the Windows Forms file-dialog filter format, a description and a wildcard pattern
		/// separated by a pipe, so it can be assigned to a FileDialog Filter unchanged.
		/// </summary>
		private string         _reportFileExtension      = "SolmeTra Shared Query Files (*.dsf)|*.dsf";
		private string         _datasourceInfoFile       = "\\DatasourcesInfo.xml";

		/// <summary>
		/// Each field from here down is filled by Populate from the appSettings key of the matching
		/// name; a key missing from the config leaves its string field null, and the property then
		/// returns null.
		/// </summary>
		private string         _reportDirectory;
		private string         _sQLServerKeywords;
		private string         _dB2Keywords;
		private string         _oracleKeywords;
		private string         _ANSI92Keywords;
		private string         _menuFile;
		private string         _menuNewReport;
		private string         _menuOpenReport;
		private string         _menuSaveReport;
		private string         _menuPreviewReport;
		private string         _menuExportReport;
		private string         _menuExportReportToReadyReports;
		private string         _menuExportReportToExcel;
		private string         _menuExportReportToExcelUsingSql;
		private string         _menuExportReportToXml;
		private string         _menuExportReportToCsv;
		private string         _menuExit;
		private string         _menuEdit;
		private string		   _menuDataSources;
		private string         _menuNewDataSource;
		private string         _menuEditDataSource;
		private string         _menuDeleteDataSource;
		private string         _menuView;
		private string         _menuViewSQL;
		private string         _menuRefreshSchema;
		private string         _menuTools;
		private string         _menuOptions;
		private string         _menuHelp;
		private string         _menuContents;
		private string         _menuAbout;
		private string         _menuQuickStartGuide;
		private string         _menuContextHelp;
		private string         _oleDBConnectionString;
		private bool           _performSchemaDiagnostics;
		private bool           _dumpTables;
		/// <summary>
		/// The single instance, created by the Instance getter on first use and then kept; the
		/// private constructor means no other copy can be made.
		/// </summary>
		private static ConfigurationManager _instance = null;
		/// <summary>
		/// Starts false and is read only by Ltd, which ApplicationTitle uses to pick its text.
		/// </summary>
		private bool			_ltd = false;


        /// <summary>
        /// Private so construction goes through Instance; reading configuration here means the cost
        /// is paid once, on the first Instance access.
        /// </summary>
        private ConfigurationManager()
        {
			Populate();
        }

		/// <summary>
		/// The first call constructs the object and runs Populate, and later calls return that same
		/// object. If Populate throws, _instance stays null and the next access tries again.
		/// </summary>
		public static ConfigurationManager Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new ConfigurationManager();
				}
				return _instance;
			}
		}

		#region Public Methods
		/// <summary>
		/// The file-name properties return the backslash-prefixed constants above and hold no
		/// directory part.
		/// </summary>
		public string DatasourceInfoFile
		{
			get
			{
				return (_datasourceInfoFile);
			}
		}

		public string UserPreferencesInfoFile
		{
			get
			{
				return (_userPreferencesInfoFile);
			}
		}

		public string EULAFile
		{
			get
			{
				return (_EULAFile);
			}
		}

		public string LicenseKeyFile
		{
			get
			{
				return (_licenseKeyFile);
			}
		}

		public string ManualKeyFile
		{
			get
			{
				return (_manualKeyFile);
			}
		}

		public string SavedStateFile
		{
			get
			{
				return (_savedStateFile);
			}
		}

		public string ReportDirectory 
		{
			get
			{
				return (_reportDirectory);
			}
		}

		public string ReportFileExtension
		{
			get
			{
				return (_reportFileExtension);
			}
		}

		/// <summary>
		/// Returns the raw appSettings string unchanged; nothing here splits it into separate
		/// keywords.
		/// </summary>
		public string SQLServerKeywords 
		{
			get
			{
				return (_sQLServerKeywords);
			}
		}

		public string DB2Keywords 
		{
			get
			{
				return (_dB2Keywords);
			}
		}

		public string OracleServerKeywords 
		{
			get
			{
				return (_oracleKeywords);
			}
		}

		public string ANSI92Keywords 
		{
			get
			{
				return (_ANSI92Keywords);
			}
		}

		/// <summary>
		/// Menu captions come straight from configuration, so editing the config file changes the
		/// menu text; a missing key yields null.
		/// </summary>
		public string MenuFile 
		{
			get
			{
				return (_menuFile);
			}
		}

		public string MenuNewReport 
		{
			get
			{
				return (_menuNewReport);
			}
		}

		public string MenuOpenReport 
		{
			get
			{
				return (_menuOpenReport);
			}
		}

		public string MenuSaveReport 
		{
			get
			{
				return (_menuSaveReport);
			}
		}

		public string MenuPreviewReport 
		{
			get
			{
				return (_menuPreviewReport);
			}
		}

		public string MenuExportReport 
		{
			get
			{
				return (_menuExportReport);
			}
		}

		public string MenuExportReportToReadyReports 
		{
			get
			{
				return (_menuExportReportToReadyReports);
			}
		}

		public string MenuExportReportToExcel 
		{
			get
			{
				return (_menuExportReportToExcel);
			}
		}

		public string MenuExportReportToExcelUsingSql 
		{
			get
			{
				return (_menuExportReportToExcelUsingSql);
			}
		}

		public string MenuExportReportToXml 
		{
			get
			{
				return (_menuExportReportToXml);
			}
		}

		public string MenuExportReportToCsv 
		{
			get
			{
				return (_menuExportReportToCsv);
			}
		}

		public string MenuExit 
		{
			get
			{
				return (_menuExit);
			}
		}

		public string MenuEdit 
		{
			get
			{
				return (_menuEdit);
			}
		}

		public string MenuDataSources 
		{
			get
			{
				return (_menuDataSources);
			}
		}

		public string MenuNewDataSource 
		{
			get
			{
				return (_menuNewDataSource);
			}
		}

		public string MenuEditDataSource 
		{
			get
			{
				return (_menuEditDataSource);
			}
		}

		public string MenuDeleteDataSource 
		{
			get
			{
				return (_menuDeleteDataSource);
			}
		}

		public string MenuView 
		{
			get
			{
				return (_menuView);
			}
		}

		public string MenuViewSQL 
		{
			get
			{
				return (_menuViewSQL);
			}
		}

		public string MenuRefreshSchema 
		{
			get
			{
				return (_menuRefreshSchema);
			}
		}

		public string MenuTools 
		{
			get
			{
				return (_menuTools);
			}
		}

		public string MenuOptions 
		{
			get
			{
				return (_menuOptions);
			}
		}

		public string MenuHelp 
		{
			get
			{
				return (_menuHelp);
			}
		}

		public string MenuContents 
		{
			get
			{
				return (_menuContents);
			}
		}

		public string MenuAbout 
		{
			get
			{
				return (_menuAbout);
			}
		}

		public string MenuQuickStartGuide 
		{
			get
			{
				return (_menuQuickStartGuide);
			}
		}

		public string MenuContextHelp 
		{
			get
			{
				return (_menuContextHelp);
			}
		}

		/// <summary>
		/// Reads Ltd through Instance rather than the field, which is the same object because only
		/// one instance exists; true gives the limited-edition title, false the plain one.
		/// </summary>
		public string ApplicationTitle
		{
			get
			{
				if (Instance.Ltd)
				{
					return ("SolmeTra Limited Edition");
				}
				else 
				{
					return ("SolmeTra");
				}
			}
		}

		/// <summary>
		/// Returned exactly as stored in appSettings; nothing here checks or opens the connection.
		/// </summary>
		public string OLEDBConnectionString
		{
			get
			{
				return (_oleDBConnectionString);
			}
		}

		public bool PerformSchemaDiagnostics
		{
			get
			{
				return (_performSchemaDiagnostics);
			}
		}

		public bool DumpTables
		{
			get
			{
				return (_dumpTables);
			}
		}
		
		public bool Ltd
		{
			get
			{
				return (_ltd);
			}
		}
		#endregion

		#region Private methods
		/// <summary>
		/// The config key names match the property names, except that OracleServerKeywords reads
		/// the OracleKeywords key. All string values are stored as given, with no trimming or
		/// defaults.
		/// </summary>
		void Populate()
		{
			_reportDirectory                    = ConfigurationSettings.AppSettings["ReportDirectory"];
			_sQLServerKeywords                  = ConfigurationSettings.AppSettings["SQLServerKeywords"];
			_dB2Keywords                        = ConfigurationSettings.AppSettings["DB2Keywords"];
			_oracleKeywords                     = ConfigurationSettings.AppSettings["OracleKeywords"];
			_ANSI92Keywords                     = ConfigurationSettings.AppSettings["ANSI92Keywords"];
			_menuFile                           = ConfigurationSettings.AppSettings["MenuFile"];
			_menuNewReport                      = ConfigurationSettings.AppSettings["MenuNewReport"];
			_menuOpenReport                     = ConfigurationSettings.AppSettings["MenuOpenReport"];
			_menuSaveReport                     = ConfigurationSettings.AppSettings["MenuSaveReport"];
			_menuPreviewReport                  = ConfigurationSettings.AppSettings["MenuPreviewReport"];
			_menuExportReport                   = ConfigurationSettings.AppSettings["MenuExportReport"];
			_menuExportReportToReadyReports     = ConfigurationSettings.AppSettings["MenuExportReportToReadyReports"];
			_menuExportReportToExcel            = ConfigurationSettings.AppSettings["MenuExportReportToExcel"];
			_menuExportReportToExcelUsingSql    = ConfigurationSettings.AppSettings["MenuExportReportToExcelUsingSql"];
			_menuExportReportToXml              = ConfigurationSettings.AppSettings["MenuExportReportToXml"];
			_menuExportReportToCsv              = ConfigurationSettings.AppSettings["MenuExportReportToCsv"];
			_menuExit                           = ConfigurationSettings.AppSettings["MenuExit"];
			_menuEdit                           = ConfigurationSettings.AppSettings["MenuEdit"];
			_menuDataSources                    = ConfigurationSettings.AppSettings["MenuDataSources"];
			_menuNewDataSource                  = ConfigurationSettings.AppSettings["MenuNewDataSource"];
			_menuEditDataSource                 = ConfigurationSettings.AppSettings["MenuEditDataSource"];
			_menuDeleteDataSource               = ConfigurationSettings.AppSettings["MenuDeleteDataSource"];
			_menuView                           = ConfigurationSettings.AppSettings["MenuView"];
			_menuViewSQL                        = ConfigurationSettings.AppSettings["MenuViewSQL"];
			_menuRefreshSchema                  = ConfigurationSettings.AppSettings["MenuRefreshSchema"];
			_menuTools                          = ConfigurationSettings.AppSettings["MenuTools"];
			_menuOptions                        = ConfigurationSettings.AppSettings["MenuOptions"];
			_menuHelp                           = ConfigurationSettings.AppSettings["MenuHelp"];
			_menuContents                       = ConfigurationSettings.AppSettings["MenuContents"];
			_menuAbout                          = ConfigurationSettings.AppSettings["MenuAbout"];
			_menuQuickStartGuide                = ConfigurationSettings.AppSettings["MenuQuickStartGuide"];
			_menuContextHelp                    = ConfigurationSettings.AppSettings["MenuContextHelp"];
			_oleDBConnectionString              = ConfigurationSettings.AppSettings["OLEDBConnectionString"];
			// Convert.ToBoolean on a string accepts only true or false, ignoring case and
			// surrounding white space. Null gives false, while a value such as 1 or yes throws
			// FormatException, which escapes the constructor and the Instance getter.
			_performSchemaDiagnostics           = Convert.ToBoolean(ConfigurationSettings.AppSettings["PerformSchemaDiagnostics"], CultureInfo.InvariantCulture);
			_dumpTables                         = Convert.ToBoolean(ConfigurationSettings.AppSettings["DumpTables"], CultureInfo.InvariantCulture);
		}
		#endregion
	}
}
