/*
 * Builds display strings from the executing assembly's title, company and version attributes,
 * optionally combined with license details.
 */
using System;
using System.Reflection;

namespace AutoAttachmentDownloader
{
	public sealed class AssemblyHelper
	{
		public static string GetLicenseInfo(LicenseData license)
		{
			string licenseKind = string.Empty;
			string title = GetAssemblyTitle();
			// The title is uppercased before the containment test; both a match and a non-null
			// license are needed, otherwise the license kind stays empty and the two separators
			// end up side by side.
			if (title.ToUpperInvariant().Contains(ResourceStringLoader.GetString(2050172266)) && license != null)
			{
				licenseKind = license.IsLicenseTypeServer()
					? ResourceStringLoader.GetString(2050172081)
					: ResourceStringLoader.GetString(2050172235);
				title = ResourceStringLoader.GetString(2050172070);
			}
			return title + ResourceStringLoader.GetString(2050172039) + licenseKind
				+ ResourceStringLoader.GetString(2050172039) + GetVersionString();
		}

		public static string GetAssemblyTitle()
		{
			// GetCustomAttribute returns null when the attribute is absent, so an assembly without
			// a title would throw a NullReferenceException on the next line.
			AssemblyTitleAttribute attribute = (AssemblyTitleAttribute)Attribute.GetCustomAttribute(
				Assembly.GetExecutingAssembly(), typeof(AssemblyTitleAttribute), false);
			return attribute.Title;
		}

		public static string GetAssemblyCompany()
		{
			AssemblyCompanyAttribute attribute = (AssemblyCompanyAttribute)Attribute.GetCustomAttribute(
				Assembly.GetExecutingAssembly(), typeof(AssemblyCompanyAttribute), false);
			return attribute.Company;
		}

		public static string GetVersionString()
		{
			Version version = Assembly.GetExecutingAssembly().GetName().Version;
			return string.Concat(version.Major, ResourceStringLoader.GetString(2050171590), version.Minor);
		}

		public static string GetFullVersion()
		{
			return Assembly.GetExecutingAssembly().GetName().Version.ToString();
		}
	}
}
