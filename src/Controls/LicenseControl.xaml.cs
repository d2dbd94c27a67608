/*
 * Holds a license file path, the information parsed from it and a validity flag as dependency
 * properties, so that the UI can bind to them. Setting a non-empty LicensePath runs
 * LicenseParser.GeneralInfo on that path with a fixed section name. The resulting dictionary is
 * stored in LicenseInformation, and IsLicenseValid is set to whether that dictionary has any
 * entries. The static constructor registers all three properties before any instance can read or
 * write them.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using FenraLia.Core.Tools.License;

namespace FenraLia.Controls
{
    public class LicenseControl : DependencyObject
    {
        static LicenseControl()
        {
            // The default is an empty string, so a new instance reports no license and runs no
            // parsing until a path is assigned.
            LicensePathProperty = DependencyProperty.Register(
            "LicensePath",
            typeof(string),
            typeof(LicenseControl),
            new FrameworkPropertyMetadata(
                string.Empty,
                FrameworkPropertyMetadataOptions.None,
                OnLicensePathChanged));

            // This default dictionary is created once at registration, so every instance that has
            // not been given a value shares the same object.
            LicenseInformationProperty = DependencyProperty.Register(
            "LicenseInformation",
            typeof(Dictionary<string, object>),
            typeof(LicenseControl),
            new FrameworkPropertyMetadata(
                new Dictionary<string, object>(),
                FrameworkPropertyMetadataOptions.None,
                OnLicenseInformationChanged));

            // The flag stays false until a parsed path yields at least one entry.
            IsLicenseValidProperty = DependencyProperty.Register(
            "IsLicenseValid",
            typeof(bool),
            typeof(LicenseControl),
            new FrameworkPropertyMetadata(
                false,
                FrameworkPropertyMetadataOptions.None,
                OnIsLicenseValidChanged));
        }

        /// <summary>
        /// WPF calls this only when the stored path actually differs from the previous value.
        /// </summary>
        private static void OnLicensePathChanged(
                             DependencyObject d,
                             DependencyPropertyChangedEventArgs args)
        {
            var newValue = args.NewValue as string;
            d.SetValue(LicensePathProperty, args.NewValue);
            // A null or empty path leaves the earlier information and flag as they were rather
            // than clearing them.
            if (!string.IsNullOrEmpty(newValue))
            {
                var contentsLI = LicenseParser.GeneralInfo(d.GetValue(LicensePathProperty).ToString(), "SiteCore.License");
                d.SetValue(LicenseInformationProperty, contentsLI);
                // For example, a parse that returns three entries sets the flag to true, and an
                // empty dictionary sets it to false.
                d.SetValue(IsLicenseValidProperty, contentsLI.Count != 0);
            }
        }

        public static void OnIsLicenseValidChanged(
                                          DependencyObject d,
                                          DependencyPropertyChangedEventArgs args)
        {
            d.SetValue(IsLicenseValidProperty, args.NewValue);
        }

        public static void OnLicenseInformationChanged(
                                          DependencyObject d,
                                          DependencyPropertyChangedEventArgs args)
        {
            d.SetValue(LicenseInformationProperty, args.NewValue);
        }

        public bool IsLicenseValid
        {
            get
            {
                return (bool)this.GetValue(IsLicenseValidProperty);

            }
            set
            {

                this.SetValue(IsLicenseValidProperty, value);
            }
        }

        public string LicensePath
        {
            get
            {
                return this.GetValue(LicensePathProperty) as string;
            }
            set
            {
                this.SetValue(LicensePathProperty, value);
            }
        }

        public Dictionary<object, object> LicenseInformation
        {
            get
            {
                return this.GetValue(LicenseInformationProperty) as Dictionary<object, object>;
            }
            set
            {
                this.SetValue(LicenseInformationProperty, value);
            }
        }

        /// <summary>
        /// These fields are assigned in the static constructor, and registering the same name twice
        /// for this owner type would throw.
        /// </summary>
        public static DependencyProperty LicensePathProperty;
        public static DependencyProperty LicenseInformationProperty;
        public static DependencyProperty IsLicenseValidProperty;
    }
}
