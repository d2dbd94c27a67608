/*
 * Uses System.DirectoryServices to report the current machine, user and domain names, to check
 * credentials by binding to an LDAP path, and to list accounts. Domain users are found by an LDAP
 * search and returned with their organizational unit, and local accounts are read through the
 * WinNT provider. Failures are handled per method: Authenticate returns false on
 * DirectoryServicesCOMException, GetCurrentDomain returns an empty string, and
 * GetLocalUsersLocation reports through RuntimeExceptions and returns what it collected.
 */
namespace FenraLia.Utils
{
    using System;
    using System.DirectoryServices;
    using System.DirectoryServices.ActiveDirectory;
    using System.Text.RegularExpressions;
    using System.Collections.Generic;
    using Core.Tools.Functions;
    using RuntimeInfo;

    public class ADUtil
    {
        public static string CurrentMachineUser
        {
            get
            {
                return Environment.MachineName + @"\" + Environment.UserName;
            }
        }

        public static string CurrentDomain
        {
            get
            {
                return GetCurrentDomain();
            }
        }

        public static string CurrentDomainUser
        {
            get
            {
                return GetUserDomainName() + @"\" + Environment.UserName;
            }
        }

        /// <summary>
        /// A DirectoryEntry binds lazily, so reading NativeObject forces the bind with these
        /// credentials. Reaching the next line means the server accepted them, and exception types
        /// other than DirectoryServicesCOMException still propagate.
        /// </summary>
        public static bool Authenticate(string domain, string username, string password)
        {
            bool isAuthenticated = false;

            try
            {
                using (DirectoryEntry entry = new DirectoryEntry("LDAP://" + domain, username, password))
                {
                    Object nativeObject = entry.NativeObject;
                    isAuthenticated = true;
                }
            }
            catch (DirectoryServicesCOMException)
            {
            }

            return isAuthenticated;
        }

        /// <summary>
        /// Gets domain users on given domain
        /// </summary>
        /// <returns>Returns the account names of the domain users mapped to their organizational unit</returns>
        public static Dictionary<string, string> GetDomainUsersAdsPath(string domain, string user, string password, string filter, int usersLimit, bool findAll)
        {
            // Keys are SAMAccountName values and values are OU names; Dictionary.Add throws if the
            // same account name comes back twice.
            Dictionary<string, string> domainUsers = new Dictionary<string, string>();

            if (Checkers.NotNullOrEmptyThree(domain, user, password))
            {
                using (DirectoryEntry rootEntry = new DirectoryEntry("LDAP://" + domain, user, password))
                using (DirectorySearcher searcher = new DirectorySearcher(rootEntry))
                {
                    searcher.PropertiesToLoad.Add("distinguishedName");
                    searcher.PropertiesToLoad.Add("cn");
                    searcher.PropertiesToLoad.Add("SAMAccountName");

                    // With findAll false and a filter, the search matches one exact account name
                    // among person users. Otherwise the searcher's default filter applies, capped
                    // at usersLimit results, so findAll true ignores the filter.
                    if (!findAll && !string.IsNullOrEmpty(filter))
                    {
                        searcher.Filter = "(&(objectClass=user)(objectCategory=Person)(samaccountname=" + EscapeLdapFilterValue(filter) + "))";
                    }
                    else
                    {
                        searcher.SizeLimit = usersLimit;
                    }

                    using (SearchResultCollection foundEntries = searcher.FindAll())
                    {
                        foreach (SearchResult sr in foundEntries)
                        {
                            // Results lacking either property are skipped rather than added with
                            // an empty value.
                            if (sr.Properties["samaccountname"].Count > 0 && sr.Properties["adspath"].Count > 0)
                            {
                                domainUsers.Add(sr.Properties["samaccountname"][0].ToString(), GetOUFromAdspath(sr.Properties["adspath"][0].ToString()));
                            }
                        }
                    }
                }
            }

            return domainUsers;
        }

        /// <summary>
        /// Adds every child name whatever its schema class, unlike GetLocalUsersLocation, which
        /// keeps only "User" entries; exceptions reach the caller.
        /// </summary>
        public static List<string> GetLocalUsers(string computerName)
        {
            List<string> localUsers = new List<string>();

            if (!string.IsNullOrEmpty(computerName))
            {
                var directoryEntry = new DirectoryEntry("WinNT://" + computerName);

                foreach (DirectoryEntry child in directoryEntry.Children)
                {
                    localUsers.Add(child.Name);
                }
            }

            return localUsers;
        }

        /// <summary>
        /// Every value in the result is the location argument itself; a failure partway, including
        /// a duplicate name in Add, is reported and the entries gathered so far are returned.
        /// </summary>
        public static Dictionary<string, string> GetLocalUsersLocation(string location)
        {
            Dictionary<string, string> localUsers = new Dictionary<string, string>();

            if (!string.IsNullOrEmpty(location))
            {
                try
                {
                    var directoryEntry = new DirectoryEntry("WinNT://" + location);

                    foreach (DirectoryEntry child in directoryEntry.Children)
                    {
                        if (child.SchemaClassName == "User")
                        {
                            localUsers.Add(child.Name, location);
                        }
                    }
                }
                catch(Exception ex)
                {
                    RuntimeExceptions.RaiseException(null, ex);
                }
            }

            return localUsers;
        }

        /// <summary>
        /// Domain.GetCurrentDomain throws when the machine isn't joined to a domain or the domain
        /// can't be reached; both cases give an empty string.
        /// </summary>
        public static string GetCurrentDomain()
        {
            try
            {
                using (var domain = Domain.GetCurrentDomain())
                {
                    return domain.Name;
                }
            }
            catch (Exception)
            {
            }

            return string.Empty;
        }

        public static string GetUserDomainName()
        {
            return Environment.UserDomainName;
        }

        private static string GetOUFromAdspath(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                Match match = Regex.Match(value, @"OU=[^,]+");

                if (match.Success)
                {
                    string result = match.Value;

                    return result.Remove(0, result.IndexOf("=") + 1);
                }

            }

            return string.Empty;
        }

        /// <summary>
        /// The backslash is replaced first so the backslashes added by the later replacements
        /// aren't escaped again; "a(b" becomes "a\28b".
        /// </summary>
        private static string EscapeLdapFilterValue(string value)
        {
            return value
                .Replace("\\", "\\5c")
                .Replace("(", "\\28")
                .Replace(")", "\\29")
                .Replace("\0", "\\00");
        }
    }
}
