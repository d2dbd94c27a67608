/*
 * Declares error text, its resource key, and a settable EnableChange flag.
 */
namespace FenraLia.Core.Intefaces
{
    public interface IValidationRule
    {
        string ErrorText { get; set; }

        string ErrorTextResourceKey { get; set; }

        bool EnableChange { get; set; }
    }
}
