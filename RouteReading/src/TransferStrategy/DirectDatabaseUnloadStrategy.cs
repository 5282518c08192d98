/*
 * Unloads the route reading database by copying its file into the output directory as Current.sdf,
 * and reports what an unload would contain. The database location is read from the factory once,
 * at construction. Execute asks before wiping the output directory. It then releases the factory's
 * data service for the database file and copies the file. GetSummary opens a data service to read
 * the version and the service count.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CalvaVo.FieldSoftware.RouteReading.Properties;

namespace CalvaVo.FieldSoftware.RouteReading.TransferStrategy
{
  public class DirectDatabaseUnloadStrategy : IUnloadStrategy
  {
    #region private members

    private IRouteReadingDataServiceFactory routeReadingDataServiceFactory;
    private CalvaVo.FieldSoftware.View.ITextDialogDisplayer textDialogDisplayer;

    private DirectoryInfo outputDirectory;
    /// <summary>
    /// Fixed at construction from the factory's default location, so later changes to that default
    /// are not seen here.
    /// </summary>
    private FileInfo databaseFile;

    #endregion

    #region public members
    public DirectDatabaseUnloadStrategy(IRouteReadingDataServiceFactory routeReadingDataServiceFactory, View.ITextDialogDisplayer textDialogDisplayer, DirectoryInfo outputDirectory)
    {
      this.routeReadingDataServiceFactory = routeReadingDataServiceFactory;
      this.textDialogDisplayer = textDialogDisplayer;
      this.outputDirectory = outputDirectory;

      this.databaseFile = routeReadingDataServiceFactory.DefaultDatabaseLocation();
    }

    /// <summary>
    /// Empty, because Execute keeps no state of its own to release.
    /// </summary>
    public void CleanUp()
    {
    }

    public void Execute(IProgressReporter reporter, IList<Error> errorAggregator)
    {
      var outputFile = FileInfoExtensions.EnsureFileLocation(outputDirectory.FullName, "Current.sdf");

      // Remove existing files
      if (outputFile.Exists)
      {
        // Answering No throws, so the unload stops before anything is deleted or copied.
        if (textDialogDisplayer.Show(
          Resources.Are_you_sure_you_want_to_overwrite_the_existing_unload_files,
          Resources.Overwrite_Unload_Files,
          View.TextDialogButtons.YesNo) == View.TextDialogResult.Yes)
        {
          // Deletes every file in the output directory, not only Current.sdf.
          outputFile.Directory.GetFiles().ForEach(item => item.Delete());
        }
        else
        {
          // Terminate unload attempt
          throw new ApplicationException(Resources.Existing_unload_file_detected_Please_relocate_the_files_to_avoid_data_loss);
        }
      }

      reporter.ProgressText = Resources.Copying_database_file;
      // The factory's service for this file is released before the copy, and the copy overwrites
      // any existing output.
      this.routeReadingDataServiceFactory.ReleaseDataService(databaseFile.FullName);
      databaseFile.CopyTo(outputFile.FullName, true);
    }

    public TransferSummary GetSummary()
    {
      var summary = new TransferSummary();

      summary.StrategyName = "(SDF)";

      // Only the output directory is checked up front. The database is probed by creating a data
      // service, and any exception sets the summary to "unavailable".
      if (this.outputDirectory.Exists)
      {
        try
        {
          var dataService = this.routeReadingDataServiceFactory.CreateDataService(databaseFile.FullName);
          if (dataService != null)
          {
            summary.IsAvailable = true;
            summary.IconName = "Unload_SDF.png";
            // A Version metadata value of 4, for example, gives "(SDF v4)".
            summary.StrategyName = string.Format("(SDF v{0})", dataService.GetMetaData()["Version"]);
            summary.Text = string.Format(Resources.Services_N, dataService.GetServiceCount());
          }
          else
          {
            // A null service from the factory means no database is loaded.
            summary.IsAvailable = false;
            summary.Text = Resources.No_database_loaded;
          }
        }
        catch
        {
          summary.IsAvailable = false;
          summary.Text = Resources.Database_unavailable;
        }

      }
      else
      {
        summary.IsAvailable = false;
        summary.Text = Resources.Output_directory_unavailable;
      }
      return summary;
    }
    #endregion
  }
}
