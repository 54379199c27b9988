/*
 * COM-visible tour kinds with explicit values from NoTour at zero to ScanSnap at eleven, so stored
 * numbers keep their meaning if members are reordered.
 */
namespace ShareFile.Api.Models
{
    using System.Runtime.InteropServices;

    /// <remarks/>
    [ComVisible(true)]
    public enum TypeOfTour
    {
        /// <remarks/>
        NoTour= 0,

        /// <remarks/>
        Welcome = 1,

        /// <remarks/>
        Sync = 2,

        /// <remarks/>
        DrararioLimited = 3,
        Radiant = 4,
        SuperUserAutoConvert = 5,
        SuperUserManualConvert = 6,
        NewFeature = 7,
        NewEmployee = 8,
        TFA = 9,
        GetApp = 10,
        ScanSnap = 11
    }
}
