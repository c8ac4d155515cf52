using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using System.IO;

namespace IO.Swagger.Client
{
	public class Configuration
	{
		public const string Version = "1.0.0";
		/// <summary>
		/// "o" is the .NET round-trip pattern, which keeps fractional seconds and the offset or
		/// kind.
		/// </summary>
		private const string ISO8601_DATETIME_FORMAT = "o";

		/// <summary>
		/// Read once at type initialization; changes to the system temp path afterwards are not
		/// picked up.
		/// </summary>
		private static string m_tempFolderPath = Path.GetTempPath ();
		private static string m_dateTimeFormat = ISO8601_DATETIME_FORMAT;

		/// <summary>
		/// Gets or sets the temp folder path.
		/// 
		/// Temp folder path used for file IO
		/// </summary>
		/// <value>Folder path.</value>
		public static String TempFolderPath
		{
			get { return m_tempFolderPath; }

			// Creates the folder if it is missing and ensures a trailing separator, e.g. "/tmp/x"
			// becomes "/tmp/x/" where the separator is '/'.
			set {
				// Null or empty is stored as given, with no directory created and no separator
				// appended.
				if (String.IsNullOrEmpty (value))
				{
					m_tempFolderPath = value;
					return;
				}

				// create the directory if it doesn't exist
				if (!Directory.Exists (value))
					Directory.CreateDirectory(value);

				// Make sure that the value ends with a DIRECTORY_SEPARATOR https://msdn.microsoft.com/fr-fr/library/941s23ya(v=vs.90).aspx
				if (value [value.Length - 1].Equals (Path.DirectorySeparatorChar))
					m_tempFolderPath = value;
				else
					m_tempFolderPath = value + Path.DirectorySeparatorChar;
			}
		}

		/// <summary>
		/// Gets or sets DateTime format used when serializing DateTime type to string
		/// </summary>
		/// <value>DateTime format string</value>
		public static String DateTimeFormat
		{
			get { return m_dateTimeFormat; }

			set {
				m_dateTimeFormat = value;

				// Null or empty falls back to "o", so the getter never returns an empty format.
				if (String.IsNullOrEmpty (value))
					m_dateTimeFormat = ISO8601_DATETIME_FORMAT;
			}
		}

		public Configuration()
		{}

		/// <summary>
		/// Default api client for making HTTP calls
		/// </summary>
		/// <value>The API client.</value>
		public static ApiClient DefaultApiClient = new ApiClient();

		/// <summary>
		/// Api key values for Api key Authentication
		/// </summary>
		/// <value>Api key value.</value>
		public static Dictionary<String, String> ApiKey = new Dictionary<string, string>();

		/// <summary>
		/// Api key prefix for Api key Authentication
		/// </summary>
		/// <value>Api key prefix.</value>
		public static Dictionary<String, String> ApiKeyPrefix = new Dictionary<string, string>();

		/// <summary>
		/// Username for HTTP Basic Authentication
		/// </summary>
		/// <value>Username.</value>
		public static String Username;

		/// <summary>
		/// Password for HTTP Basic Authentication
		/// </summary>
		/// <value>Password.</value>
		public static String Password;

		/// <summary>
		/// Builds a report of the environment for debugging
		/// </summary>
		/// <returns>The report.</returns>
		public static string ToDebugReport()
		{
			string report = "C# SDK (IO.Swagger) Debug Report:\n";
			report += "    OS: " + Environment.OSVersion + "\n";
			// First() throws InvalidOperationException when System.Core is not among the
			// referenced assemblies.
			report += "    .NET Framework Version: " + Assembly
				.GetExecutingAssembly()
				.GetReferencedAssemblies()
				.Where(x => x.Name == "System.Core")
				.First().Version + "\n";
			report += "    Version of the API: 0.0.1\n";
			report += "    SDK Package Version: 1.0.0\n";

			return report;
		}
	}
}
