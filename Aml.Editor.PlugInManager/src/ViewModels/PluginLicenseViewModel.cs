/*
 * A dialog view model with both OK and Cancel buttons enabled that carries a settable list of
 * plugin view models.
 */
using System.Collections.Generic;

namespace Aml.Editor.PlugInManager.ViewModels
{
    public class PluginLicenseViewModel : DialogViewModel
    {
        public PluginLicenseViewModel()
        {
            this.HasOkButton = true;
            this.HasCancelButton = true;
        }

        public List<PluginViewModel> PluginList { get; set; }
    }
}
