/*
 * Adds a placeholder operation whose Identifier equals Separator, with no command, name or icon.
 */
namespace Aml.Editor.Plugin.XMLViewer.ViewModels
{
    public static class SeparatorItem
    {
        public const int Separator = 9999;

        public static void AddSeparatorItem(ItemOperations operations)
        {
            operations.AddPassiveOperation(new ItemOperationViewModel
            {
                Identifier = Separator
            });
        }
    }
}
