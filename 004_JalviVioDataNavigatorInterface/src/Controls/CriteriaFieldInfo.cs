/*
 * Wraps a field in one of two read-only holder types, fixed at construction, so code that receives
 * one can tell its origin by type alone.
 */
using JalviVio.BEL.DataBaseModel;

namespace JalviVio.DataNavigatorInterface.Controls
{
	public class CriteriaFieldInfo
	{
		private JalviVio.BEL.DataBaseModel.FieldInfo _fieldInfo = null;

		public CriteriaFieldInfo ( JalviVio.BEL.DataBaseModel.FieldInfo fieldInfo )
		{
			_fieldInfo = fieldInfo;
		}

		public JalviVio.BEL.DataBaseModel.FieldInfo FieldInfo
		{
			get { return _fieldInfo; }
		}
	}

	/// <summary>
	/// The relationship grid's drag handlers test dropped data for this exact type.
	/// </summary>
	public class SelectionFieldInfo
	{
		private JalviVio.BEL.DataBaseModel.FieldInfo _fieldInfo = null;

		public SelectionFieldInfo ( JalviVio.BEL.DataBaseModel.FieldInfo fieldInfo )
		{
			_fieldInfo = fieldInfo;
		}

		public JalviVio.BEL.DataBaseModel.FieldInfo FieldInfo
		{
			get { return _fieldInfo; }
		}
	}
}
