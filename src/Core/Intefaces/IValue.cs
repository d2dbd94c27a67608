/*
 * Declares one contract: GetValue, which returns a string to callers.
 */
namespace FenraLia.Core.Intefaces
{
	public interface IValue
	{
		string GetValue();
	}
}
