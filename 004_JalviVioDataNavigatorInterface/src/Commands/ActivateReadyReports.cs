/*
 * Toggles the selection grid between a plain layout and a ready-reports layout, using whether the
 * QuickFind column is hidden as the current state. The first branch shows the QuickFind, QuickSum,
 * ReportBy and ReadyReportsOptions columns, switches to fixed headers and shows the first export
 * menu item. The second branch hides those columns and that item again. Successive calls alternate
 * the column visibility, header line count and menu item.
 */
using System;
using JalviVio.DataNavigatorInterface.Forms;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using JalviVio.ReportEngine;
using System.Globalization;

namespace JalviVio.DataNavigatorInterface.Commands
{
    public class ActivateReadyReports : ICommand
    {
        private DataNavigatorUserInterface _mainUI;
        public ActivateReadyReports(Form form)
        {
            // The form must be a DataNavigatorUserInterface, or the cast throws at construction
            // rather than in Execute.
            _mainUI = (DataNavigatorUserInterface)form;
        }

        public void Execute()
        {
            UltraGrid grid = _mainUI.SelectionGrid;

            // Each enum value is turned into an int and used as a column index in band 0. A hidden
            // QuickFind column means the ready-report columns are currently off, so this branch
            // turns them on.
            if (grid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(SelectionDataTableColumns.QuickFind, CultureInfo.InvariantCulture)].Hidden)
            {
                // Auto-fit is switched off in this layout so that the fixed Field header and the
                // set ReportBy width can apply.
                grid.DisplayLayout.AutoFitColumns = false;
                grid.DisplayLayout.UseFixedHeaders = true; ;

                grid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(SelectionDataTableColumns.Field, CultureInfo.InvariantCulture)].Header.Fixed = true;
                grid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(SelectionDataTableColumns.QuickFind, CultureInfo.InvariantCulture)].Hidden = false;
                grid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(SelectionDataTableColumns.QuickSum, CultureInfo.InvariantCulture)].Hidden = false;
                grid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(SelectionDataTableColumns.ReportBy, CultureInfo.InvariantCulture)].Hidden = false;
                grid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(SelectionDataTableColumns.ReadyReportsOptions, CultureInfo.InvariantCulture)].Hidden = false;
                grid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(SelectionDataTableColumns.ReportBy, CultureInfo.InvariantCulture)].Width = 50;

                // Headers get two text lines in this layout. The other branch sets them back to
                // one.
                grid.DisplayLayout.Bands[0].ColHeaderLines=2;
                // The first export menu item is visible only while the ready-report columns are
                // shown.
                _mainUI.contextMenu_ExportToolbarOptions.MenuItems[0].Visible = true;
               
            }
            else
            {

                // Turning the layout back off restores auto-fit and unfixed headers before the
                // extra columns are hidden.
                grid.DisplayLayout.AutoFitColumns = true;
                grid.DisplayLayout.UseFixedHeaders = false; ;

                grid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(SelectionDataTableColumns.QuickFind, CultureInfo.InvariantCulture)].Hidden = true;
                grid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(SelectionDataTableColumns.QuickSum, CultureInfo.InvariantCulture)].Hidden = true;
                grid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(SelectionDataTableColumns.ReportBy, CultureInfo.InvariantCulture)].Hidden = true;
                grid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(SelectionDataTableColumns.ReadyReportsOptions, CultureInfo.InvariantCulture)].Hidden = true;
                grid.DisplayLayout.Bands[0].ColHeaderLines = 1;
                _mainUI.contextMenu_ExportToolbarOptions.MenuItems[0].Visible = false;

            }
        }
    }
}
