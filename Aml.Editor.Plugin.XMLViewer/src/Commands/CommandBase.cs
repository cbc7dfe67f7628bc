using System.Collections.Generic;
using System.Windows.Input;

namespace Aml.Editor.Plugin.XMLViewer.Commands
{
    /// <summary>
    /// The commands of a view and the bindings of its routed commands.
    /// </summary>
    public class CommandBase : List<ICommand>
    {
        public CommandBindingCollection CommandBindings { get; } = new CommandBindingCollection();
    }
}
