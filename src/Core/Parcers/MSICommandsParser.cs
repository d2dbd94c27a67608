/*
 * Builds Windows Installer argument strings for three operations: installing a new instance,
 * uninstalling a selected instance, and applying a patch to it. Values come from
 * RuntimeParameters, the current UI culture and the MSI database. For uninstall and update, the
 * target comes from a registry lookup under a root path that is read from the database.
 * CombineParameters joins every piece with a trailing space, and EncloseWithQuotes wraps paths and
 * values.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using FenraLia.RuntimeInfo;
using Microsoft.Win32;
using FenraLia.Core.Tools.MSIDatabase;
using FenraLia.Utils;
using System.Threading;

namespace FenraLia.Core.Parcers
{
    public class MSICommandsParser
    {
        /// <summary>
        /// This separator is appended after every value, including the last, so each built string
        /// ends with a space.
        /// </summary>
        private const string Space = " ";

        /// <summary>
        /// Keeps only command-line parameters whose key is non-empty and whose value text is
        /// neither empty nor "0". For example, a value of "C:\x" for key DIR becomes DIR="C:\x",
        /// while a numeric 0 is dropped.
        /// </summary>
        private static List<string> GetParameters()
        {
            return RuntimeParameters.ParametersTable
                .Where(runtimeParameter => runtimeParameter.IsCommandLineParameter && !string.IsNullOrEmpty(runtimeParameter.Key) && runtimeParameter.Value != null && runtimeParameter.Value.ToString() != string.Empty && runtimeParameter.Value.ToString() != "0")
                .Select(runtimeParameter => runtimeParameter.Key + "=" + EncloseWithQuotes(runtimeParameter.Value.ToString()))
                .ToList();
        }

        public static string InstallNewInstanceMode
        {
            get
            {
                // The user parameters are joined first and then passed as one element, so they sit
                // between the fixed properties and the log switch.
                var parameters = CombineParameters(GetParameters().ToArray());
                // The /l*+v switch appends verbose logging to the log file instead of overwriting
                // it.
                return CombineParameters(
                    "/i",
                    EncloseWithQuotes(RuntimeParameters.MsiDatabaseName),
                    "TRANSFORMS=" + EncloseWithQuotes(GetTransformValue()),
                    "MSINEWINSTANCE=1",
                    "LOGVERBOSE=1",
                    "SC_LANG=" + EncloseWithQuotes(Thread.CurrentThread.CurrentUICulture.Name),
                    parameters,
                    "/l*+v",
                    EncloseWithQuotes(RuntimeParameters.LogFile)
                    );
            }
        }

        public static string UninstallString
        {
            get
            {
                // /qf runs the uninstall with full UI, and /l*v starts a fresh verbose log.
                return CombineParameters("/x",
                                  EncloseWithQuotes(GetSelectedInstance()),
                                  "/qf /l*v",
                                  EncloseWithQuotes(RuntimeParameters.LogFile)
                    );
            }
        }

        public static string UpdateInstallationString
        {
            get
            {
                // The patch file is looked up in the process's current working directory, not next
                // to the package.
                return CombineParameters("/i",
                                  EncloseWithQuotes(GetSelectedInstance()),
                                  "PATCH=" + EncloseWithQuotes(Environment.CurrentDirectory + @"\patch.msp"),
                                  "REINSTALLMODE=dmus",
                                  "/l*+v" + EncloseWithQuotes(RuntimeParameters.LogFile)
                    );
            }
        }
        
        /// <summary>
        /// For example, ("/x", "\"a\"") gives "/x \"a\" ". An empty array gives an empty string,
        /// and a null element contributes only a space.
        /// </summary>
        public static string CombineParameters(params string[] values)
        {
            return values.Aggregate(string.Empty, (current, value) => current + (value + Space));
        }

        /// <summary>
        /// Compares the CHANGEINSTANCE parameter, ignoring case, against the InstanceName value of
        /// each subkey under the HKLM root named by the SC_REGISTRYROOT property. Subkeys without
        /// an InstanceName value are skipped.
        /// </summary>
        public static string GetSelectedInstance()
        {
            var selectedInstanceName = RuntimeParameters.GetStringParameter("CHANGEINSTANCE");
            using (var database = new MSIDatabase(RuntimeParameters.MsiDatabaseName))
            {
                var componentsRegistryRoot = database.GetProperty("SC_REGISTRYROOT");
                var scRoot = RegistryKeyExt.ReadRegistryKey(Registry.LocalMachine, componentsRegistryRoot);
                if (scRoot != null)
                {
                    var instanceKeys = scRoot.GetSubKeyNames()
                                            .Select(instanceKeyName => new { instanceKeyName, instanceKey = scRoot.OpenSubKey(instanceKeyName) })
                                            .Where(a => a.instanceKey != null && a.instanceKey.GetValueNames().Contains("InstanceName"))
                                            .Select(a => new { a, instanceName = a.instanceKey.GetValue("InstanceName") as string });

                    foreach (var selectedInstance in instanceKeys
                                                        .Where(a => string.Compare(selectedInstanceName, a.instanceName, true) == 0)
                                                        .Select(a => a.a))
                    {
                        // The first match in GetSubKeyNames order wins.
                        return selectedInstance.instanceKeyName;
                    }
                }
            }
            // This covers a missing registry root as well as no matching instance.
            return string.Empty;
        }


        private static string GetTransformValue()
        {
            // For instance id 3 and culture de-DE, this yields
            // ":InstanceId3;:ComponentGUIDTransform3.mst;:de-de.mst". The leading colons refer to
            // transforms embedded in the package.
            return string.Format(":InstanceId{0};:ComponentGUIDTransform{0}.mst{1}", SitecoreInstances.GetAvailableInstanceId(RuntimeParameters.MsiDatabaseName), GetLocalizationSuffix());
        }

        private static string GetLocalizationSuffix()
        {
            // English (en-us) and the fallback culture get no language transform.
            if (string.Compare(Thread.CurrentThread.CurrentUICulture.Name, "en-us", true) != 0 && !ResourcesUtil.IsFallbackCulture)
            {
                return string.Format(";:{0}.mst", Thread.CurrentThread.CurrentUICulture.Name.ToLower());
            }
            return String.Empty;
        }





        /// <summary>
        /// A null value is returned unchanged.
        /// </summary>
        private static string EncloseWithQuotes(string value)
        {
            if (value == null)
            {
                return value;
            }
            return "\"" + value + "\"";
        }
    }
}
