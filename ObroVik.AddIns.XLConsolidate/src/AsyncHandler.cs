/*
 * Declares a delegate type for handlers that take one untyped object parameter.
 */
namespace ObroVik.AddIns.XLConsolidate
{
    internal delegate void AsyncHandler(object param);
}
