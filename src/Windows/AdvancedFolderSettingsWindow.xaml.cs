/*
 * Code-behind for the advanced folder dialog. Its controls are collected once and validated
 * against the OK button. They are filled from RuntimeParameters.ParametersTable when the grid
 * initializes and gathered back on OK, which sets DialogResult to true; Cancel sets it to false.
 * SC_DBONLY hides the data grid, and SC_CLIENTONLY hides both the folder and database grids.
 */
using System.Collections.Generic;
using System.Windows;

using FenraLia.RuntimeInfo;
using FenraLia.Utils;
using FenraLia.Core.Tools.ControlTool;
using FenraLia.Constants;

namespace FenraLia.Windows
{
  public partial class AdvancedFolderSettingsWindow
  {
    private List<object> controls;

    public AdvancedFolderSettingsWindow()
    {
      this.InitializeComponent();
      this.Title = RuntimeParameters.GetStringParameter("mainWindow.Title");

      this.controls = ControlParser.GetPageControlsAndResources(this.advancedFolderGrid);
      ValidationUtil.Validate(this.controls, this.okButton);
    }

    private void okButton_Click(object sender, RoutedEventArgs e)
    {
        FrameworkElementUtil.GatherPageInfo(this.Controls);
        this.DialogResult = true;
        this.Close();
    }

    private void cancelButton_Click(object sender, RoutedEventArgs e)
    {
        this.DialogResult = false;
        this.Close();
    }

    private void databaseFolderTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
    {
      // A new database folder takes the MDF and LDF folders with it; the folders filled in on
      // opening, before the window is loaded, stay.
      if (this.IsLoaded)
      {
        // For example, a database folder of D:\Data gives D:\Data\MDF and D:\Data\LDF; each later
        // edit overwrites any custom MDF or LDF path.
        this.mdfTextBox.Text = this.databaseFolderTextBox.Text + @"\MDF";
        this.ldfTextBox.Text = this.databaseFolderTextBox.Text + @"\LDF";
      }
    }

    protected List<object> Controls
    {
      get
      {
        // The list is lazy because advancedFolderGrid_Initialized can fire inside
        // InitializeComponent, before the constructor assigns the field.
        return this.controls ?? (this.controls = ControlParser.GetPageControlsAndResources(this.advancedFolderGrid));
      }
    }

    private void advancedFolderGrid_Initialized(object sender, System.EventArgs e)
    {
      FrameworkElementUtil.FillFieldsNextPage(this.Controls, RuntimeParameters.ParametersTable);
    }

    protected override void OnInitialized(System.EventArgs e)
    {
      base.OnInitialized(e);
      // Only the exact string "1" triggers each layout change, and both changes can apply
      // together.
      if (RuntimeParameters.GetStringParameter("SC_DBONLY") == "1")
      {
          this.dataGrid.Visibility = System.Windows.Visibility.Hidden;
          this.FoldersGrid.Margin = new System.Windows.Thickness(30, 20, 0, 0);
      }
      if (RuntimeParameters.GetStringParameter("SC_CLIENTONLY") == "1")
      {
          this.FoldersGrid.Visibility = System.Windows.Visibility.Hidden;
          this.DatabaseGrid.Visibility = System.Windows.Visibility.Hidden;
      }
    }
  }
}
