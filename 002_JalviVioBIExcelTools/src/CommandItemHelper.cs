using System;
using System.Collections;
using Microsoft.Office.Core;
using JalviVio.BIExcelTools.Commands;
using System.Windows.Forms;
using Microsoft.Win32;


namespace JalviVio.BIExcelTools
{
    /// <summary>
    /// Captions for the menu and toolbar items; '&amp;' marks the access key letter.
    /// </summary>
    public sealed class CommandItemNames
    {
        #region constants
        public const string EditReport = "Launch Data&Links...";
        public const string EditSql = "Edit &Sql Statement...";
        public const string ShowReportWizard = "Launch Quick &Report Wizard...";
        public const string ShowDatabaseMergeWizard = "Cross Database &Merge...";
        public const string ShowSelectDistinctForm = "Select &Distinct...";
        #endregion

        #region structors
        private CommandItemNames() { }
        #endregion

    }
    ///
    /// <summary>CommandItemHelper.cs
    /// This class creates instances of Commands of custom type CommandItem
    /// and associates them with CommandBarButton instances
    /// which are direct controls on a menu bar named, say, "Report Macros"
    /// and also can be command based menu items named, "BIData Navigator Menu Item,"
    /// and toolbar buttons on toolbars that exist in the Excel Document.
    /// </summary>
    public sealed class CommandItemHelper
    {
        #region structors
        private CommandItemHelper() { }
        #endregion

        #region methods

        #region private functions

        private static CommandItem CreateEditReport(CommandBars commandBars, Object application, Object parentControl)
        {
            ICommand command = new EditReportButton(application);
            // The bitmap and mask file names must match an image and its mask shipped with the
            // add-in. The caption is passed twice as literals rather than through
            // CommandItemNames.
            CommandItem commandItem = new CommandItem(command, commandBars, parentControl, "datanavigator.bmp", "datanavigator_mask.bmp", "Launch Data&Links...", "Launch Data&Links...");

            return commandItem;
        }

        private static CommandItem CreateEditSql(CommandBars commandBars, Object application, Object parentControl)
        {
            ICommand command = new EditSqlButton(application);
            CommandItem commandItem = new CommandItem(command, commandBars, parentControl, "view sql.bmp", "view sql_mask.bmp", "Edit &Sql Statement...", "Edit &Sql Statement...");

            return commandItem;
        }

        private static CommandItem CreateShowQuickReportWizard(CommandBars commandBars, Object application, Object parentControl)
        {
            ICommand command = new ShowReportWizard(application);
            CommandItem commandItem = new CommandItem(command, commandBars, parentControl, "wizardwand.bmp", "wizardwand_mask.bmp", "Launch Quick &Report Wizard...", "Launch Quick &Report Wizard...");

            return commandItem;
        }

        private static CommandItem CreateShowDatabaseMerge(CommandBars commandBars, Object application, Object parentControl)
        {
            ICommand command = new ShowDatabaseMerge(application);
            CommandItem commandItem = new CommandItem(command, commandBars, parentControl, "dbmerge2.bmp", "dbmerge2_mask.bmp", "Cross Database &Merge...", "Cross Database &Merge...");
            // BeginGroup draws a separator before this item; the callers set it again after it is
            // created.
            commandItem.CommandBarButton.BeginGroup = true;

            return commandItem;
        }

        private static CommandItem CreateShowSelectDistinctForm(CommandBars commandBars, Object application, Object parentControl)
        {
            ICommand command = new ShowSelectDistinct(application);
            CommandItem commandItem = new CommandItem(command, commandBars, parentControl, "selectdistinct.bmp", "selectdistinct_mask.bmp", "Select &Distinct...", "Select &Distinct...");

            return commandItem;
        }
        #endregion

        #region public functions

        /// <summary>
        /// This sub is called from the Connect Class's OnConnection event handler.
        /// The first argument is an automation interface reference, of type _CommandBars, to an MSO Command Bar collection
        /// The second argument is an automation interface reference, of type Excel._Application, to an Excel.Application object
        /// The third argument is an automation interface reference, of type Microsoft.Office.Core.CommandBar, to the Command Bar created to hold our command bar buttons
        /// This routine creates command items of type Command Items which in turn create
        /// instances of their custom "catalog" commands. The ArrayList return value associates
        /// the functionality of various types of commands to the command item keys of each of
        /// the respective speific command buttons in the addin toolbar that is created.
        /// </summary>
        public static ArrayList CreateButtons(CommandBars commandBars, Object application, CommandBar solmeTraBar)
        {
            ArrayList catalog = new ArrayList();
            object[] reqObject = null;

            /* SAVE THE CLIPBOARD BEFORE THE SETTING ANY BUTTON FACES */
            IDataObject dataObject = Clipboard.GetDataObject();
            // Clipboard.GetDataObject returns null when the clipboard cannot be read; then nothing
            // is saved.
            string[] formats = dataObject != null ? dataObject.GetFormats() : null;
            int x;

            if (formats != null)
            {
                reqObject = new object[formats.Length];

                for (x = 0; x < formats.Length; x++)
                {
                    // Saved before the buttons are created, because setting button faces goes
                    // through the clipboard and overwrites whatever the user had placed there.
                    reqObject[x] = dataObject.GetData(formats[x]);
                }
            }

            // solmeTraBar
            CommandItem commandItem = CommandItemHelper.CreateEditReport(commandBars, application, solmeTraBar);
            catalog.Add(commandItem);

            commandItem = CommandItemHelper.CreateEditSql(commandBars, application, solmeTraBar);
            catalog.Add(commandItem);

            commandItem = CommandItemHelper.CreateShowDatabaseMerge(commandBars, application, solmeTraBar);
            // Repeats the BeginGroup already set inside CreateShowDatabaseMerge; this has no
            // further effect.
            commandItem.CommandBarButton.BeginGroup = true;
            catalog.Add(commandItem);

            commandItem = CommandItemHelper.CreateShowSelectDistinctForm(commandBars, application, solmeTraBar);
            catalog.Add(commandItem);

            /* RESTORE THE CLIPBOARD - TO HOLD WHATEVER HAS BEEN PUT THERE BY THE USER */
            if (reqObject != null)
            {
                // Each SetDataObject replaces the clipboard contents, so only the last non-null
                // format that succeeds is left; the other formats are lost.
                foreach (object data in reqObject)
                {
                    if (data != null)
                    {
                        try
                        {
                            // Some formats cannot be set back, so each failure is ignored and the
                            // next format is tried.
                            Clipboard.SetDataObject(data);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

            return catalog;
        }

        /// <summary>
        /// This sub is called from the Connect Class's OnConnection event handler.
        /// The first argument is an automation interface reference, of type _CommandBars, to an MSO Command Bar collection
        /// The second argument is an automation interface reference, of type Excel._Application, to an Excel.Application object
        /// The third argument is an automation interface reference, of type Microsoft.Office.Core.CommandBar, to the Command Bar created to hold our command bar buttons
        /// This routine creates command items of type Command Items which in turn create
        /// instances of their custom "catalog" commands. The ArrayList return value associates
        /// the functionality of various types of commands to the command item keys of each of
        /// the respective speific command buttons on a sub menu that also gets created on
        /// a command bar named, say, ("Report Macros").
        /// </summary>
        public static ArrayList CreateMenus(CommandBars commandBars, Object application, CommandBarPopup solmeTraMenu)
        {
            ArrayList catalog = new ArrayList();

            // solmeTraMenu
            CommandItem commandItem = CommandItemHelper.CreateEditReport(commandBars, application, solmeTraMenu);
            catalog.Add(commandItem);

            commandItem = CommandItemHelper.CreateEditSql(commandBars, application, solmeTraMenu);
            catalog.Add(commandItem);

            commandItem = CommandItemHelper.CreateShowDatabaseMerge(commandBars, application, solmeTraMenu);
            commandItem.CommandBarButton.BeginGroup = true;
            catalog.Add(commandItem);

            commandItem = CommandItemHelper.CreateShowSelectDistinctForm(commandBars, application, solmeTraMenu);
            catalog.Add(commandItem);

            // Unlike CreateButtons, this method does not save and restore the clipboard.
            return catalog;
        }

        #endregion
        #endregion
    }

    /// <summary>
    /// Collects COM objects so they can all be released together, for example when the add-in
    /// disconnects.
    /// </summary>
    public class ComReferenceHelper
    {
        #region attributes
        private ArrayList _COMObjects = null;
        #endregion

        #region structors
        public ComReferenceHelper()
        {
            _COMObjects = new ArrayList();
        }
        #endregion

        #region methods
        public void Add(object COMObject)
        {
            // Null references are not stored.
            if (COMObject != null)
            {
                _COMObjects.Add(COMObject);
            }
        }

        public void ReleaseAll()
        {
            foreach (object obj in _COMObjects)
            {
                if (obj != null)
                {
                    // ReleaseComObject decrements the runtime-callable wrapper's count once per
                    // call, so an object added twice is released twice.
                    if (System.Runtime.InteropServices.Marshal.IsComObject(obj))
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(obj);
                }
            }
            System.GC.Collect();
            // Collecting and then waiting for finalizers lets any remaining wrappers drop their
            // COM references now, rather than whenever the garbage collector next runs.
            System.GC.WaitForPendingFinalizers();

            // Clearing the list lets the helper be filled again and stops a second ReleaseAll from
            // releasing the same objects twice.
            this._COMObjects.Clear();
        }
        #endregion
    }
}
