/*
 * A progress callback taking values of T. Because T is contravariant, a handler for a base type
 * fits.
 */
namespace System
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IProgress<in T>
    {
        void Report(T value);
    }
}
