/*
 * Declares one contract: Check, which returns a bool to its caller.
 */
namespace FenraLia.Core.Intefaces
{
    public interface IPrerequisite
    {
        bool Check();
    }
}
