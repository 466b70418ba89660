// Stand-in for Cybevel.Hardware.Exceptions.UnableToPersistILReferenceException of the maker's instrument library.
namespace Cybevel.Hardware.Exceptions
{
    /// <summary>
    /// A meter could not save its IL references.
    /// </summary>
    public class UnableToPersistILReferenceException : Exception
    {
        public UnableToPersistILReferenceException(string message)
            : base(message)
        {
        }
    }
}
