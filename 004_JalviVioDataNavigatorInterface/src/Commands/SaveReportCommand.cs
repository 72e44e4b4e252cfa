using System;
using System.Globalization;
using System.Xml;
using System.Windows.Forms;
using JalviVio.DataNavigatorInterface.Forms;
using JalviVio.BEL;
using JalviVio.ReportEngine;

namespace JalviVio.DataNavigatorInterface.Commands
{
	/// <summary>
	/// Saves the current query as an indented XML file with a .dsf extension. Other commands also
	/// use it to offer a save before discarding changes.
	/// </summary>
	public class SaveReportCommand : ICommand
	{
		private Form _form;
		private bool bSaveSuccessful = false;
		private string _dsfXMLString = string.Empty;

		public SaveReportCommand(Form form)
		{
			// Store the form
			_form = form;
		}

		public static void SaveBeforeAction(DataNavigatorUserInterface ui)
		{
			SaveBeforeAction(ui, "The current query has been changed since last being saved. Would you like to save the changes?");
		}

		/// <summary>
		/// Throws ApplicationException when the user cancels or a chosen save does not succeed.
		/// Choosing No returns normally, and the changes are discarded.
		/// </summary>
		public static void SaveBeforeAction(DataNavigatorUserInterface ui, string message)
		{
			// For some commands (LOAD, VIEW, PREVIEW AND EXPORT) , if thare are pending changes to the query 
			//	then the user should be prompted to save else changes will be lost				
			bool bSaveCanceled = false;
			DialogResult savechanges = MessageBox.Show(message, "Warning", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
			if (savechanges == DialogResult.Yes)
			{
				JalviVio.DataNavigatorInterface.Commands.SaveReportCommand saveReportCommand = new JalviVio.DataNavigatorInterface.Commands.SaveReportCommand(ui);

				// Cancel the command while opening a file. if it was called by open report command 
				saveReportCommand.Execute();
				// Validation failures and errors caught inside Execute leave SaveSuccessful false,
				// so they also abort the caller.
				if(saveReportCommand.SaveSuccessful == false)
				{
					bSaveCanceled = true;
				}
				saveReportCommand = null;
			}
			// Clicked cancel, stop executing
			else if (savechanges == DialogResult.Cancel)
			{
				bSaveCanceled = true;
			}

			if(bSaveCanceled)
			{
				throw new System.ApplicationException("Action aborted");
			}
		}

		public void Execute()
		{
			// Set save successful to false at the beginning of this command
			bSaveSuccessful = false;

			// Get the interface
			DataNavigatorUserInterface ui = (DataNavigatorUserInterface)_form;

			try
			{
				// Validate the report
				ValidateReport.Validate(ui);
				try
				{
					// Create the save file dialogue and set it up
					System.Windows.Forms.SaveFileDialog saveFileDialog = new SaveFileDialog();

					// added a drop downlist to save the query as drf
					saveFileDialog.Filter = JalviVio.BEL.ConfigurationManager.Instance.ReportFileExtension;
					// The filter is ReportFileExtension alone, so it must be a complete
					// "description|pattern" filter string.
					saveFileDialog.Title = string.Format(CultureInfo.InvariantCulture, "Save a {0} Query", ConfigurationManager.Instance.ApplicationTitle);

					// Dsfile will already have extension typicaly we dont set the filename if we 
					// are saving a data source query for the first time
					if(ui.QueryFileName.Length > 0)
						saveFileDialog.FileName = ui.QueryFileName;

					// Display the file save dialogue
					DialogResult result = saveFileDialog.ShowDialog();
				
					// If the user click ok and has entered a filename then proceed with save else bypass
					if(saveFileDialog.FileName.Length > 0 && result == DialogResult.OK) 
					{
						// Create the XML document we will save
						XmlDocument doc = new XmlDocument();

						// Remove the extension of the filename if drf_format is selected
						string strFileName = saveFileDialog.FileName;

						// Forces a .dsf extension. Example: "a.drf" becomes "a.dsf", and "a"
						// becomes "a.dsf". The check is case-sensitive, so "a.DSF" becomes
						// "a.DSF.dsf".
						if(!strFileName.EndsWith(".dsf"))
						{
							if (strFileName.EndsWith(".drf"))
							{
								strFileName = strFileName.Remove(strFileName.Length - 4, 4);
								strFileName = strFileName + ".dsf";
							}
							else
							{
								strFileName = strFileName + ".dsf";
							}
						}
						// Fill in the report
						ui.ReportDataSet.SaveToXml(doc, ui.DataSourceInfo);

						// Write out the XML file
						XmlTextWriter writer = new XmlTextWriter(strFileName, null);
						writer.Formatting = Formatting.Indented;
						writer.Indentation = 4;
						doc.Save(writer);
						writer.Close();
						// Kept so callers can read the saved XML through DsfXmlString without
						// rereading the file.
						_dsfXMLString = doc.OuterXml;

						bSaveSuccessful = true;

						MessageBox.Show("Query " + strFileName + " was saved successfully.", "Save Report", MessageBoxButtons.OK);

						// Set the new query file name
						ui.QueryFileName = strFileName;
					}
				}
				catch (Exception err)
				{
					// Any failure during the save is reported here, and bSaveSuccessful stays
					// false.
					MessageBox.Show("Error while saving Query, Error: " + err.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			catch (ValidateReportException err)
			{
				ValidateReport.DisplayReportError(err.Message);
			}
		}

		public bool SaveSuccessful
		{
			get
			{
				return bSaveSuccessful;
			}
		}

		public string DsfXmlString
		{
			get
			{
				return _dsfXMLString;
			}
		}
	}
}
