/*
 * Token subclass that sets its read-only helper property to the label "Box" once, in the
 * constructor.
 */
using System;

namespace RenleNo.Library
{
    [Serializable]
    public class BoxToken : TokenBase
    {
        public BoxToken()
        {
            BoxTokenHelperProperty = "Box";
        }

        public string BoxTokenHelperProperty { get; private set; }
    }
}
