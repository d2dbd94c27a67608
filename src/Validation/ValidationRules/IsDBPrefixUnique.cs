/*
 * Rejects a database prefix when any registered database name, built by putting the prefix in
 * place of '*', already exists on the configured SQL Server. The registered-name list, server,
 * user and password come from RuntimeParameters. If any of them is missing, SC_CLIENTONLY is
 * non-empty, or no connection comes back, the rule passes without querying. Inside the connection
 * block, the connection is closed before each return.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Controls;
using FenraLia.Core.TraceListener;
using FenraLia.Utils;
using FenraLia.Constants;
using FenraLia.RuntimeInfo;

namespace FenraLia.Validation.ValidationRules
{
    public class IsDBPrefixUnique : ValidationRuleExt
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            if (value == null)
            {
                return new ValidationResult(true, this.ErrorText);
            }

            string prefix = value.ToString();

            if (!string.IsNullOrEmpty(prefix))
            {
                ArrayList databases = RuntimeParameters.GetArrayListParameter(PublicConstants.RegisteredDatabases);

                string server = RuntimeParameters.GetStringParameter("SC_SQL_SERVER");
                string user = RuntimeParameters.GetStringParameter("SC_SQL_SERVER_USER");
                string password = RuntimeParameters.GetStringParameter("SC_SQL_SERVER_PASSWORD");

                string clientOnly = RuntimeParameters.GetStringParameter("SC_CLIENTONLY");

                // Every credential must be non-empty and SC_CLIENTONLY must be empty; any value in
                // SC_CLIENTONLY skips the server check.
                if (databases != null && !string.IsNullOrEmpty(server) && !string.IsNullOrEmpty(user) && !string.IsNullOrEmpty(password) && string.IsNullOrEmpty(clientOnly))
                {
                    SqlConnection connection = SQLUtil.GetSqlServerConnection(server, user, password);

                    if (connection != null)
                    {
                        var dbNames = GetDBNames(databases, prefix);

                        // With no registered names there is nothing to collide with, so the prefix
                        // is valid.
                        if (dbNames == null || dbNames.Count == 0)
                        {
                            connection.Close();
                            return new ValidationResult(true, this.ErrorText);
                        }

                        // Any stops at the first name that exists, so later names are not queried.
                        if (dbNames.Any((dbName) => SQLUtil.DatabaseExists(connection, dbName)))
                        {
                            connection.Close();
                            return new ValidationResult(false, this.ErrorText);
                        }

                        connection.Close();
                    }
                }
            }

            return new ValidationResult(true, this.ErrorText);
        }

        /// <summary>
        /// Replaces every '*' in each registered name with the prefix: "*_Core" with prefix "Dev"
        /// gives "Dev_Core". Names without '*' stay unchanged, and Cast throws if the list holds a
        /// non-string.
        /// </summary>
        private static List<string> GetDBNames(ArrayList databases, string prefix)
        {
            return (from value in databases.Cast<string>() select value.Replace("*", prefix)).ToList();
        }
    }
}
