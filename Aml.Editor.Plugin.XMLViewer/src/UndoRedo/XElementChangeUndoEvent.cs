using System.Linq;
using System.Xml.Linq;

namespace Aml.Editor.Plugin.XMLViewer.UndoRedo
{
    /// <summary>
    /// Records an element added to or removed from its parent. It is created while the element is
    /// still in its parent, so its place there is known.
    /// </summary>
    public class XElementChangeUndoEvent : IUndoEvent
    {
        private readonly XObjectChange _change;
        private readonly XElement _element;
        private readonly XElement _parent;
        private readonly int _index;

        public XElementChangeUndoEvent(XObjectChange change, XElement element)
        {
            _change = change;
            _element = element;
            _parent = element.Parent;
            _index = _parent == null ? 0 : element.NodesBeforeSelf().Count();
        }

        public void Undo()
        {
            if (_change == XObjectChange.Remove) Insert();
            else _element.Remove();
        }

        public void Redo()
        {
            if (_change == XObjectChange.Remove) _element.Remove();
            else Insert();
        }

        private void Insert()
        {
            if (_index == 0) _parent.AddFirst(_element);
            else _parent.Nodes().ElementAt(_index - 1).AddAfterSelf(_element);
        }
    }
}
