// Stand-in for the licensing library (outside code that no registry serves). It grants no
// licence: ExtendedLicenseProvider.GetLicense always refuses, so LicenseManager.Validate throws
// a LicenseException. No key, file, setting or date changes that.
using System;
using System.ComponentModel;

namespace Xheo.Licensing
{
    /// <summary>A licence of the library; this stand-in never issues one.</summary>
    public class ExtendedLicense : License
    {
        private ExtendedLicense()
        {
        }

        /// <summary>The licence type (BASIC, BETA, TRIAL, ...).</summary>
        public string Type
        {
            get { return null; }
        }

        public override string LicenseKey
        {
            get { return null; }
        }

        public void ShowRegistrationForm()
        {
        }

        public override void Dispose()
        {
        }
    }

    /// <summary>The licence provider named by [LicenseProvider]; it always refuses.</summary>
    public class ExtendedLicenseProvider : LicenseProvider
    {
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            if (allowExceptions)
                throw new LicenseException(type, instance, "No valid license was found for " + type.FullName + ".");
            return null;
        }
    }
}
