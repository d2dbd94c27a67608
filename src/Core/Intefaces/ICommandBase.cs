/*
 * Declares BindCommand, which takes the WPF UIElement to attach to.
 */
using System.Windows;

namespace FenraLia.Core.Intefaces
{
    public interface ICommandBase
    {
        void BindCommand(UIElement element);
    }
}
