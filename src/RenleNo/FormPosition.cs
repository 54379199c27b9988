namespace RenleNo
{
    /// <summary>
    /// Where the calling form stands, for placing a sign-in window; the program passes none.
    /// </summary>
    public class FormPosition
    {
    }
}
