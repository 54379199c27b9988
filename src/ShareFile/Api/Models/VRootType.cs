namespace ShareFile.Api.Models
{
    using System.Runtime.InteropServices;

    /// <remarks/>
    [ComVisible(true)]
    public enum VRootType 
    { 
        /// <remarks/>
        Account = 0, 
        /// <remarks/>
        Virtual = 1, 
        /// <remarks/>
        ForcedVirtual = 2, 
        /// <remarks/>
        ClassicVirtual = 3, 
        /// <remarks/>
        ForcedClassicVirtual = 4, 
        /// <remarks/>
        Home = 5, 

        /// <remarks/>
        ForcedDefault = 254,
        /// <remarks/>
        Default = 255,
    }
}
