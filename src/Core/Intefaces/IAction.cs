/*
 * Declares one contract: Perform, which returns a bool to its caller.
 */
namespace FenraLia.Core.Intefaces
{
    public interface IAction
    {
        bool Perform();
    }
}
