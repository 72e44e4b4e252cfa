/*
 * Describes one column of a table or a view: its name, an optional ID, its parent, its ADO data
 * type with size details, and flags for key, computed, row GUID and nullability. Every constructor
 * chains to the name-only one and then records a parent table or view. FullName and the four
 * type-category properties are worked out on each read from these stored values.
 */
using System;
using System.Globalization;
using ADODB;

namespace JalviVio.BEL.DataBaseModel
{

	/// <summary>
	/// Summary description for FieldInfo
	/// </summary>
    public class FieldInfo 
    { 
		private string _name;
		private int _id;
		private TableInfo _tableInfo;
		private ViewInfo _viewInfo;
		/// <summary>
		/// No constructor sets this flag, not even the view ones. FullName reads this flag rather
		/// than checking which parent is present, so callers must set it for view fields.
		/// </summary>
		private bool _isViewField = false;
		private bool _isInPrimaryKey = false;
		private bool _isComputed = false;
		/// <summary>
		/// Empty rather than null by default, unlike _computedText.
		/// </summary>
		private string _description = string.Empty;
		private bool _isRowGuid = false;
		private bool _allowsNulls = false;
		private string _computedText;
		private ADODB.DataTypeEnum _datatype;
		private int _length = 0;
		private int _numericPrecision = 0;
		private int _numericScale = 0;
		private ConstraintsCollection _constraints;
           
        /// <summary>
        /// Every other constructor reaches this one, so the constraints collection always exists.
        /// </summary>
        public FieldInfo(string Name)
        {
            _name = Name;
			_constraints = new ConstraintsCollection();
        }

		public FieldInfo(string Name, TableInfo ParentTable) : this(Name)
		{
			_tableInfo = ParentTable;
		}
		public FieldInfo(string Name, ViewInfo ParentView) : this(Name)
		{
			_viewInfo = ParentView;
		}

		public FieldInfo(string Name, int ID) : this(Name)
		{
			_id = ID;
		}

		public FieldInfo(string Name, int ID, TableInfo ParentTable) : this(Name, ID)
		{
			_tableInfo = ParentTable;
		}
		public FieldInfo(string Name, int ID, ViewInfo ParentView) : this(Name, ID)
		{
			_viewInfo = ParentView;
		}

		/// <summary>
		/// Joins the parent's full name and the field name with a dot, using invariant culture, so
		/// a parent full name "X" and field "Id" give "X.Id". When IsViewField is false the table
		/// parent is used, so a field built with only a view and the flag left false throws a
		/// NullReferenceException here.
		/// </summary>
		public string FullName
		{
			get
			{
				string fullname = "";
				if (IsViewField)
					fullname = String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}.{1}", ParentView.ViewName.FullName, Name);
				else
					fullname = String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}.{1}", ParentTable.TableName.FullName, Name);
				return fullname;
			}
		}

		public string Name
		{
			get
			{
				return _name;
			}
		}

		/// <summary>
		/// Stays 0 for fields built without an ID.
		/// </summary>
		public int ID
		{
			get
			{
				return _id;
			}
		}
		
		public TableInfo ParentTable
		{
			get
			{
				return _tableInfo;
			}
		}
		public ViewInfo ParentView
		{
			get
			{
				return _viewInfo;
			}
		}

		public bool IsInPrimaryKey
		{
			get
			{
				return _isInPrimaryKey;
			}
			set 
			{
				_isInPrimaryKey = value;
			}
		}

		public bool IsComputed
		{
			get
			{
				return _isComputed;
			}
			set 
			{
				_isComputed = value;
			}
		}

		public bool IsRowGuid
		{
			get
			{
				return _isRowGuid;
			}
			set 
			{
				_isRowGuid = value;
			}
		}

		public bool IsNullAllowed
		{
			get
			{
				return _allowsNulls;
			}
			set 
			{
				_allowsNulls = value;
			}
		}
		/// <summary>
		/// Null until set, and setting it does not change IsComputed.
		/// </summary>
		public string  ComputedText
		{
			get
			{
				return _computedText;
			}
			set 
			{
				_computedText = value;
			}
		}
		public ADODB.DataTypeEnum DataType
		{
			get
			{
				return _datatype;
			}
			set 
			{
				_datatype = value;
			}
		}
		public int Length
		{
			get
			{
				return _length;
			}
			set 
			{
				_length = value;
			}
		}
		public int NumericPrecision
		{
			get
			{
				return _numericPrecision;
			}
			set 
			{
				_numericPrecision = value;
			}
		}
		public int NumericScale
		{
			get
			{
				return _numericScale;
			}
			set 
			{
				_numericScale = value;
			}
		}
		public bool IsViewField
		{
			get
			{
				return _isViewField;
			}
			set 
			{
				_isViewField = value;
			}
		}

		public string Description
		{
			get
			{
				return _description;
			}
			set 
			{
				_description = value;
			}
		}
		/// <summary>
		/// Each of these four properties tests _datatype against a fixed list. The lists share no
		/// member, so at most one property is true. A type that appears in none of the lists, such
		/// as adBoolean or adGUID, makes all four false.
		/// </summary>
		public bool IsStringField
		{
			get
			{
				bool stringfield = false;
				if (
					(_datatype == ADODB.DataTypeEnum.adBSTR)
					||
					(_datatype == ADODB.DataTypeEnum.adChar)
					||
					(_datatype == ADODB.DataTypeEnum.adLongVarChar)
					||
					(_datatype == ADODB.DataTypeEnum.adLongVarWChar)
					||
					(_datatype == ADODB.DataTypeEnum.adVarChar)
					||
					(_datatype == ADODB.DataTypeEnum.adVarWChar)
					||
					(_datatype == ADODB.DataTypeEnum.adWChar)
				
				)
					stringfield = true;
				return stringfield;
			}
		}
		public bool IsDateField
		{
			get
			{
				bool datefield = false;
				if (
					(_datatype == ADODB.DataTypeEnum.adDate)
					||
					(_datatype == ADODB.DataTypeEnum.adDBDate)
					||
					(_datatype == ADODB.DataTypeEnum.adDBTime)
					||
					(_datatype == ADODB.DataTypeEnum.adDBTimeStamp)
									   
				)
					datefield = true;
				return datefield;
			}
		}
		public bool IsNumericField
		{
			get
			{
				bool numericfield = false;
				if (
					(_datatype == ADODB.DataTypeEnum.adBigInt)
					||
					(_datatype == ADODB.DataTypeEnum.adCurrency)
					||
					(_datatype == ADODB.DataTypeEnum.adDecimal)
					||
					(_datatype == ADODB.DataTypeEnum.adDouble)
					||
					(_datatype == ADODB.DataTypeEnum.adInteger)
					||
					(_datatype == ADODB.DataTypeEnum.adNumeric)
					||
					(_datatype == ADODB.DataTypeEnum.adSingle)
					||
					(_datatype == ADODB.DataTypeEnum.adSmallInt)
					||
					(_datatype == ADODB.DataTypeEnum.adTinyInt)
					||
					(_datatype == ADODB.DataTypeEnum.adUnsignedBigInt)
					||
					(_datatype == ADODB.DataTypeEnum.adUnsignedInt)
					||
					(_datatype == ADODB.DataTypeEnum.adUnsignedSmallInt)
					||
					(_datatype == ADODB.DataTypeEnum.adUnsignedTinyInt)
					||
					(_datatype == ADODB.DataTypeEnum.adVarNumeric)
				)
					numericfield = true;
				return numericfield;
			}
		}
		public bool IsBinaryField
		{
			get
			{
				bool binaryfield = false;
				if (
					(_datatype == ADODB.DataTypeEnum.adBinary)
					||
					(_datatype == ADODB.DataTypeEnum.adLongVarBinary)
					||
					(_datatype == ADODB.DataTypeEnum.adVarBinary)	   
				)
					binaryfield = true;
				return binaryfield;
			}
		}
	}
}
