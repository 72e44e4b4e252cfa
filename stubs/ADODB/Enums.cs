// Stands in for the ADO (ActiveX Data Objects) COM library: the enumerations the code uses,
// with ADO's documented numeric values.
namespace ADODB
{
	public enum SchemaEnum
	{
		adSchemaProviderSpecific = -1, adSchemaAsserts = 0, adSchemaCatalogs = 1, adSchemaCharacterSets = 2,
		adSchemaCollations = 3, adSchemaColumns = 4, adSchemaCheckConstraints = 5, adSchemaConstraintColumnUsage = 6,
		adSchemaConstraintTableUsage = 7, adSchemaKeyColumnUsage = 8, adSchemaReferentialConstraints = 9,
		adSchemaTableConstraints = 10, adSchemaColumnsDomainUsage = 11, adSchemaIndexes = 12,
		adSchemaColumnPrivileges = 13, adSchemaTablePrivileges = 14, adSchemaUsagePrivileges = 15,
		adSchemaProcedures = 16, adSchemaSchemata = 17, adSchemaSQLLanguages = 18, adSchemaStatistics = 19,
		adSchemaTables = 20, adSchemaTranslations = 21, adSchemaProviderTypes = 22, adSchemaViews = 23,
		adSchemaViewColumnUsage = 24, adSchemaViewTableUsage = 25, adSchemaProcedureParameters = 26,
		adSchemaForeignKeys = 27, adSchemaPrimaryKeys = 28, adSchemaProcedureColumns = 29,
		adSchemaDBInfoKeywords = 30, adSchemaDBInfoLiterals = 31, adSchemaCubes = 32, adSchemaDimensions = 33,
		adSchemaHierarchies = 34, adSchemaLevels = 35, adSchemaMeasures = 36, adSchemaProperties = 37,
		adSchemaMembers = 38, adSchemaTrustees = 39
	}

	/// <summary>
	/// This stub lacks adArray (0x2000), which ADO ORs onto a type to mark an array.
	/// </summary>
	public enum DataTypeEnum
	{
		adEmpty = 0, adSmallInt = 2, adInteger = 3, adSingle = 4, adDouble = 5, adCurrency = 6, adDate = 7,
		adBSTR = 8, adIDispatch = 9, adError = 10, adBoolean = 11, adVariant = 12, adIUnknown = 13, adDecimal = 14,
		adTinyInt = 16, adUnsignedTinyInt = 17, adUnsignedSmallInt = 18, adUnsignedInt = 19, adBigInt = 20,
		adUnsignedBigInt = 21, adFileTime = 64, adGUID = 72, adBinary = 128, adChar = 129, adWChar = 130,
		adNumeric = 131, adUserDefined = 132, adDBDate = 133, adDBTime = 134, adDBTimeStamp = 135,
		adChapter = 136, adPropVariant = 138, adVarNumeric = 139, adVarChar = 200, adLongVarChar = 201,
		adVarWChar = 202, adLongVarWChar = 203, adVarBinary = 204, adLongVarBinary = 205
	}

	/// <summary>
	/// This stub lacks ADO's adModeRecursive (0x400000).
	/// </summary>
	public enum ConnectModeEnum
	{
		adModeUnknown = 0, adModeRead = 1, adModeWrite = 2, adModeReadWrite = 3, adModeShareDenyRead = 4,
		adModeShareDenyWrite = 8, adModeShareExclusive = 12, adModeShareDenyNone = 16
	}

	public enum ConnectPromptEnum
	{
		adPromptAlways = 1, adPromptComplete = 2, adPromptCompleteRequired = 3, adPromptNever = 4
	}

	public enum ConnectOptionEnum
	{
		adConnectUnspecified = -1, adAsyncConnect = 16
	}

	public enum CursorTypeEnum
	{
		adOpenUnspecified = -1, adOpenForwardOnly = 0, adOpenKeyset = 1, adOpenDynamic = 2, adOpenStatic = 3
	}

	public enum LockTypeEnum
	{
		adLockUnspecified = -1, adLockReadOnly = 1, adLockPessimistic = 2, adLockOptimistic = 3,
		adLockBatchOptimistic = 4
	}

	public enum CommandTypeEnum
	{
		adCmdUnspecified = -1, adCmdText = 1, adCmdTable = 2, adCmdStoredProc = 4, adCmdUnknown = 8,
		adCmdFile = 256, adCmdTableDirect = 512
	}

	public enum ObjectStateEnum
	{
		adStateClosed = 0, adStateOpen = 1, adStateConnecting = 2, adStateExecuting = 4, adStateFetching = 8
	}

	public enum PersistFormatEnum
	{
		adPersistADTG = 0, adPersistXML = 1
	}
}
