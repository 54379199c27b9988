/*
 * Token subclass that only adds a read-only helper property, set once in the constructor to the
 * label "Google Drive".
 */
using System;

namespace RenleNo.Library
{
    [Serializable]
    public class GoogleToken : TokenBase
    {
        public GoogleToken()
        {
            GoogleDriveTokenHelperProperty = "Google Drive";
        }

        public string GoogleDriveTokenHelperProperty { get; private set; }
    }
}
