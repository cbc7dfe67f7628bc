namespace Aml.Editor.Plugin.XMLViewer.UndoRedo
{
    /// <summary>
    /// One recorded change that can be reversed and reapplied.
    /// </summary>
    public interface IUndoEvent
    {
        void Undo();
        void Redo();
    }
}
