/*
 * Keeps one process-wide static list of RuntimeParameter entries, looked up by key without regard
 * to letter case, plus a set of static file and setup settings. AddParameter replaces an entry
 * with a matching key in place, and SetParameter deletes the key instead when given null or an
 * empty string. The typed getters all go through GetStringParameter and return null when the key
 * is missing or the text doesn't parse. Assigning LogFile expands one %VAR% and creates or empties
 * the file, and assigning HistoryFile creates the history file if it is missing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using FenraLia.Core.Tools.DataFile;
using FenraLia.Utils;
using System.Xml;
using System.IO;
using System;

namespace FenraLia.RuntimeInfo
{
    public class RuntimeParameters
    {
        /// <summary>
        /// ParametersTable hands out this same list instance, so callers who change it directly
        /// skip the key replacement done by AddParameter.
        /// </summary>
        private static readonly List<RuntimeParameter> parametersTable = new List<RuntimeParameter>();

        private static string _logFile;
        private static string _historyFile;
        private static string _configurationFile;
        private static string _prerequisiteFile;
        private static bool _closeTargetWindow;
        private static string _msiDatabaseName;

        public static RuntimeParameter GetParameter(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }

            // Both sides are lower-cased, so "LogLevel" finds an entry stored as "loglevel"; the
            // first match in list order wins.
            return ParametersTable.FirstOrDefault(x => x.Key.ToLower() == key.ToLower());
        }

        /// <summary>
        /// Callers must handle two "not found" results: null for a null or empty key, and -1 from
        /// FindIndex when no key matches.
        /// </summary>
        public static int? GetParameterIndex(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return default(int?);
            }
            
            return ParametersTable.FindIndex(x => x.Key.ToLower() == key.ToLower());
        }

        public static string GetStringParameter(string key)
        {
            var parameter = GetParameter(key);

            return parameter != null && parameter.Value != null ? parameter.Value.ToString() : null;
        } 
      
        /// <summary>
        /// Only text that bool.TryParse accepts counts, so "True" gives true, while "yes", "1" or a
        /// missing key all give null.
        /// </summary>
        public static bool? GetBoolParameter(string key)
        {
            var parameter = GetStringParameter(key);

            if (!string.IsNullOrEmpty(parameter))
            {
                bool boolParameter;

                if (bool.TryParse(parameter, out boolParameter))
                {
                    return boolParameter;
                }
            }

            return default(bool?);
        }

		/// <summary>
		/// Compares the stored text case-insensitively, so IsParameter("Mode", "silent") is true
		/// for "SILENT"; a missing or empty value gives false.
		/// </summary>
		public static bool IsParameter(string key, string value)
		{
			var parameterValue = GetStringParameter(key);

			return !string.IsNullOrEmpty(parameterValue) && parameterValue.ToLower() == value.ToLower();
		}

        /// <summary>
        /// "42" gives 42, while "4.2", a value beyond the int range or a missing key gives null.
        /// </summary>
        public static int? GetIntParameter(string key)
        {
            var parameter = GetStringParameter(key);

            if (parameter != null)
            {
                int intParameter;

                if (int.TryParse(parameter, out intParameter))
                {
                    return intParameter;
                }
            }

            return default(int?);
        }

        /// <summary>
        /// The as-cast gives null when the stored value is of some other type.
        /// </summary>
        public static ArrayList GetArrayListParameter(string key)
        {
            var parameter = GetParameter(key);

            return parameter != null ? parameter.Value as ArrayList : null;
        }

        /// <summary>
        /// string.Empty.Equals(value) holds only when value is the string "", so SetParameter("k",
        /// "") deletes k; any other value goes through AddParameter and replaces an existing entry.
        /// </summary>
        public static void SetParameter(string key, object value)
        {
            if (string.IsNullOrEmpty(key))
            {
                return;
            }
            else if (value == null || string.Empty.Equals(value))
            {
                RemoveParameter(key);
            }
            else
            {
                AddParameter(new RuntimeParameter(key, value));
            }
        }

        /// <summary>
        /// Changes only an entry that already exists; a missing key is ignored, and a null value is
        /// stored rather than removing the entry.
        /// </summary>
        public static void UpdateParameterValue(string key, object value)
        {
            if (string.IsNullOrEmpty(key))
            {
                return;
            }

            var index = ParametersTable.FindIndex(x => x.Key.ToLower() == key.ToLower());

            if (index > -1)
            {
                ParametersTable[index].Value = value;
            }
        }

        /// <summary>
        /// Overwriting Description also decides whether the entry appears in DescriptionTable,
        /// which skips null or empty descriptions.
        /// </summary>
        public static void UpdateParameterValue(string key, object value, string description)
        {
            if (string.IsNullOrEmpty(key))
            {
                return;
            }

            var index = ParametersTable.FindIndex(x => x.Key.ToLower() == key.ToLower());

            if (index > -1)
            {
                ParametersTable[index].Value       = value;
                ParametersTable[index].Description = description;
            }
        }

        /// <summary>
        /// Entries are added in list order, so a later entry with the same key replaces an earlier
        /// one.
        /// </summary>
        public static void SetParameters(List<RuntimeParameter> parameters)
        {
            if (parameters == null)
            {
                return;
            }
            
            foreach (var parameter in parameters)
            {
                AddParameter(parameter);
            }
        }

        /// <summary>
        /// A parameter whose key is null or empty makes GetParameter return null, so it is appended
        /// without any duplicate check.
        /// </summary>
        public static void AddParameter(RuntimeParameter parameter)
        {
            if (parameter == null)
            {
                return;
            }
            
            RuntimeParameter existingParameter = GetParameter(parameter.Key);

            if (existingParameter != null)
            {
                var parameterIndex = GetParameterIndex(parameter.Key);

                if (parameterIndex.HasValue && parameterIndex.Value > -1)
                {
                    // The replacement keeps the old entry's list position but takes the new
                    // instance, including its key casing.
                    ParametersTable[parameterIndex.Value] = parameter;
                }
            }
            else
            {
                ParametersTable.Add(parameter);
            }
        }

        /// <summary>
        /// Removes only the first entry whose key matches.
        /// </summary>
        public static void RemoveParameter(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return;
            }
            
            var parameter = GetParameter(key);

            if (parameter != null)
            {
                ParametersTable.Remove(parameter);
            }
        }

        /// <summary>
        /// RuntimeParameter doesn't override Equals, so this removes that exact instance, not
        /// another entry with the same key.
        /// </summary>
        public static void RemoveParameter(RuntimeParameter parameter)
        {
            if (parameter == null)
            {
                return;
            }

            ParametersTable.Remove(parameter);
        }

        public static List<RuntimeParameter> ParametersTable { get { return parametersTable; } }
        
        public static string LogFile 
        {
            get
            {
                return _logFile;
            }

            // The pattern takes "%" plus a run of word, "^" or "%" characters, so
            // "%TEMP%\setup.log" matches "%TEMP%", the trimmed name "TEMP" is looked up, and the
            // match is replaced with its value. Only the first match is expanded, and an unset
            // variable leaves the text as it was.
            set
            {
                _logFile = value;

                var match = Regex.Match(_logFile, @"%[\w^%]+");

                if (match.Success)
                {
                    var variableValue = Environment.GetEnvironmentVariable(match.Value.Trim('%'));

                    if (!string.IsNullOrEmpty(variableValue))
                    {
                        _logFile = _logFile.Replace(match.Value, variableValue);
                    }
                }

                CreateLog();
            }
        }

        /// <summary>
        /// File.Create empties an existing file to zero length, and Close releases the handle at
        /// once, so each LogFile assignment starts a fresh log.
        /// </summary>
        private static void CreateLog()
        {
            if (!string.IsNullOrEmpty(LogFile))
            {
                System.IO.File.Create(LogFile).Close();
            }
        }

        public static string HistoryFile
        {
            get
            {
                return _historyFile;
            }

            // An existing file is left untouched; only a missing file gets the two DataFile calls,
            // in this order.
            set
            {
                _historyFile = value;

                if (!System.IO.File.Exists(_historyFile))
                {
                    DataFile.CreateFile(_historyFile);
                    DataFile.CreateHistoryFile(_historyFile);

                }
            }
        }

		public static string ConfigurationFile
		{
			get
			{
				return _configurationFile;
			}

			set
			{
				_configurationFile = value;
			}
		}

		public static string PrerequisiteFile
		{
			get
			{
				return _prerequisiteFile;
			}

			set
			{
				_prerequisiteFile = value;
			}
		}

		public static bool CloseTargetWindow
		{
			get
			{
				return _closeTargetWindow;
			}

			set
			{
				_closeTargetWindow = value;
			}
		}

		public static string MsiDatabaseName
		{
			get
			{
				return _msiDatabaseName;
			}

			set
			{
				_msiDatabaseName = value;
			}
		}

        /// <summary>
        /// A new document is parsed on every read, and null is returned when PrerequisiteFile is
        /// empty. Setting XmlResolver to null stops external resources from being resolved, and
        /// malformed text makes LoadXml throw XmlException.
        /// </summary>
        public static XmlDocument PrerequisiteDocument
        {
            get
            {
                if (!string.IsNullOrEmpty(PrerequisiteFile))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;

                    var rawPrerequisiteDocument = ResourceTextProvider.GetResourceFileText(PrerequisiteFile);
                    doc.LoadXml(rawPrerequisiteDocument);

                    return doc;
                }

                return null;
            }
        }

        /// <summary>
        /// Builds a new dictionary on each read from entries with both a description and a value;
        /// ToDictionary throws ArgumentException if two such entries share a description.
        /// </summary>
        public static Dictionary<string, object> DescriptionTable
        {
            get
            {
                return ParametersTable
                    .Where(parameter => 
                        !string.IsNullOrEmpty(parameter.Description) && parameter.Value != null)
                    .ToDictionary(parameter => parameter.Description, parameter => parameter.Value);
            }
        }
    }
}
