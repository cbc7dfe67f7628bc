/*
 * Stores one change to an IList and replays it in either direction against that same list. The
 * constructor only captures the list, change kind, index and values, and nothing is touched until
 * Undo or Redo runs. Calls must alternate, starting with Undo, because each one assumes the list
 * is in the state the other leaves behind.
 */
using System.Collections;
using System.ComponentModel;

namespace Aml.Editor.Plugin.XMLViewer.UndoRedo
{
    /// <summary>
    /// Records one list change. Undo reverses it and Redo reapplies it, using the stored index and
    /// value; a changed item also keeps the value it replaced, which Undo puts back.
    /// </summary>
    public class CollectionChangeUndoEvent : IUndoEvent
    {
        private readonly ListChangedType _command;
        private readonly int _index;
        private readonly IList _target;
        private readonly object _value;
        private readonly object _oldValue;

        public CollectionChangeUndoEvent(IList target, ListChangedType command, int index, object value, object oldValue = null)
        {
            _target = target;
            _command = command;
            _value = value;
            _oldValue = oldValue;
            _index = index;
        }

        #region IUndoEvent Members

        public void Redo()
        {
            switch(_command)
            {
                case ListChangedType.ItemAdded:
                    _target.Insert(_index, _value);
                    break;
                case ListChangedType.ItemDeleted:
                    // Deletion is replayed by value: Remove drops the first item equal to _value,
                    // so with duplicates it may act on a position other than _index.
                    _target.Remove(_value);
                    break;
                case ListChangedType.ItemChanged:
                    {
                        // A change is replayed as a remove followed by an insert at the same
                        // index. For example, with [a, b, c], index 2 and value v, RemoveAt gives
                        // [a, b] and Insert gives [a, b, v].
                        _target.RemoveAt(_index);
                        _target.Insert(_index, _value);
                        break;
                    }
                case ListChangedType.ItemMoved:
                    break;
            }
        }

        public void Undo()
        {
            switch(_command)
            {
                case ListChangedType.ItemAdded:
                    _target.Remove(_value);
                    break;
                case ListChangedType.ItemDeleted:
                    _target.Insert(_index, _value);
                    break;
                case ListChangedType.ItemChanged:
                    {
                        _target.RemoveAt(_index);
                        _target.Insert(_index, _oldValue);
                        break;
                    }
                case ListChangedType.ItemMoved:
                    break;
            }
        }
        #endregion
    }
}
