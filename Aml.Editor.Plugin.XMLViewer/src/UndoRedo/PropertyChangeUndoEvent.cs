/*
 * Records one property assignment on an object and restores either side of it by writing the
 * stored value back through reflection. The public property is looked up by name on each call.
 */
using System.Reflection;

namespace Aml.Editor.Plugin.XMLViewer.UndoRedo
{
    public class PropertyChangeUndoEvent : IUndoEvent
    {
        private readonly object _newValue;
        private readonly object _oldValue;
        private readonly string _propertyName;
        private readonly object _target;

        public PropertyChangeUndoEvent(object target, string propertyName, object oldValue, object newValue)
        {
            _target = target;
            _propertyName = propertyName;
            _oldValue = oldValue;
            _newValue = newValue;
        }

        private void SetValue(object value)
        {
            var property = _target.GetType().GetProperty(_propertyName);
            // If the runtime type has no property with that name, Undo and Redo do nothing.
            if(property != null)
                property.SetValue(_target, value, null);
        }

        #region IUndoEvent Members

        public void Redo() { SetValue(_newValue); }

        public void Undo() { SetValue(_oldValue); }
        #endregion
    }
}
