// Stands in for the two outside licence libraries that the plug-in calls (see README).
// It never reads a key and never asks a server: every licence is refused, so the plug-in runs as a trial.
using System;

namespace PackageGarden.Licensing
{
    public class Validator
    {
        public Validator(string productParameters, string productKey, string licenseFilePath, string supportInfo, int productVersion)
        {
        }

        public string LicensedDomainsOrIps()
        {
            return string.Empty;
        }

        public bool IsValid()
        {
            return false;
        }

        public bool IsTrial()
        {
            return true;
        }
    }
}

namespace Umbraco.Licensing
{
    public class Validator
    {
        public Validator(string productName, string parameters)
        {
        }

        public bool IsTrial()
        {
            return true;
        }

        public bool IsInvalid()
        {
            return true;
        }

        public string GetLicenseLimitations()
        {
            return string.Empty;
        }
    }
}

namespace Umbraco.Licensing.Webservices
{
    /// <summary>
    /// The licence web service client: it holds the address and calls nothing.
    /// </summary>
    public class Licensing
    {
        public string Url { get; set; }
    }
}

namespace Umbraco.Licensing.Exceptions
{
    public class InvalidLicenseException : Exception
    {
        public InvalidLicenseException(string message) : base(message)
        {
        }
    }
}
