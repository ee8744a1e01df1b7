using System;
using System.IO;
using System.Threading.Tasks;

using VELVEREN.Win32.Agent.Entity.FileWatcher;

namespace VELVEREN.Win32.Utilities.FileWatcher
{
	public class FileWatcherModel
	{
		/// <summary>
		/// Gets or sets the file path.
		/// </summary>
		/// <value>
		/// The file path.
		/// </value>
		public string FilePath { get; set; }

		/// <summary>
		/// Gets or sets the action method.
		/// </summary>
		/// <value>
		/// The action method.
		/// </value>
		public Func<Task> ActionMethod { get; set; }

		/// <summary>
		/// Gets or sets the type.
		/// </summary>
		/// <value>
		/// The type.
		/// </value>
		public FileWatcherEnum Type { get; set; }

		/// <summary>
		/// Gets or sets a value indicating the type of change to watch for. 
		/// The NotifyFilter values can be combined to watch for a combination of change types. 
		/// For example, the NotifyFilter property may be set to a combination of the 
		/// values LastWrite, FileName, and DirectoryName to watch for changes in file or 
		/// folder names or for changes in the date a file or folder was last written. 
		/// Specify the types of changes to watch for; for instance, 
		/// changes in Size, LastWrite, or Security. FileSystemWatcher monitors 
		/// the string value of NotifyFilter for changes notifications.
		/// </summary>
		/// <value>
		/// The notify filter.
		/// </value>
		public NotifyFilters NotifyFilter { get; set; }

		/// <summary>
		/// Gets or sets the filter. The filter string, used to determine what 
		/// files are monitored in a directory. For example, "Test*.*" watches 
		/// for all files that start with the word "Test". The default is an 
		/// empty string (""), which watches all files. If there are two files 
		/// named "FileOne" and "FileTwo", you can watch only "FileOne" by 
		/// setting the Filter property to "FileOne". Or you can watch 
		/// "FileOne and FileTwo" by setting the Filter property to "File*" 
		/// or "File*.*".
		/// </summary>
		/// <value>
		/// The filter.
		/// </value>
		public string Filter { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether subdirectories within the specified 
		/// path should be monitored. The IncludeSubdirectories property gets or sets 
		/// a value indicating whether subdirectories within the specified 
		/// path should be monitored.
		/// </summary>
		/// <value>
		/// <c>true</c> if [include subdirectories]; otherwise, <c>false</c>.
		/// </value>
		public bool IncludeSubdirectories { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether to begin watching files. 
		/// true if the component is enabled; otherwise, false. The default is false. 
		/// Note that once the FileSystemWatcher object is disposed, the EnableRaisingEvents 
		/// property of the FileSystemWatcher class will be reset to the default value and 
		/// events will not be raised until you re-enable EnableRaisingEvent.
		/// </summary>
		/// <value>
		///   <c>true</c> if [enable raising events]; otherwise, <c>false</c>.
		/// </value>
		public bool EnableRaisingEvents { get; set; }
	}
}
