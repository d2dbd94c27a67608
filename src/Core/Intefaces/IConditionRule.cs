/*
 * Declares a read-only bool ConditionValue and a settable bool Equal.
 */
namespace FenraLia.Core.Intefaces
{
    public interface IConditionRule
    {
        bool ConditionValue { get; }
        bool Equal { get; set; }
    }
}
