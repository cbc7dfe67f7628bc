namespace Aml.Editor.Plugin.XMLViewer.ViewModels
{
    /// <summary>
    /// A view model of an element that is shown, such as a copied element.
    /// </summary>
    public interface IVisible
    {
    }
}
