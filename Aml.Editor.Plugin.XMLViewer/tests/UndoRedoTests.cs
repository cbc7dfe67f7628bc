/*
 * Checks that UndoRedoManager reverses changes newest first, reapplies them in order, and drops
 * its redo list when a new change comes in. The tests use element, property and collection events
 * and record each event before making the change, because an element event reads its parent and
 * position when it is built. A last test checks that ViewingOptions looks up and toggles options
 * by name and raises PropertyChanged with that name.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using Aml.Editor.Plugin.XMLViewer.UndoRedo;
using Aml.Editor.Plugin.XMLViewer.ViewModels;
using Xunit;

namespace Aml.Editor.Plugin.XMLViewer.Tests
{
    public class UndoRedoTests
    {
        [Fact]
        public void DeletedElementIsUndoneAndRedone()
        {
            var root = XElement.Parse("<a><b/><c/><d/></a>");
            var c = root.Element("c");
            var manager = new UndoRedoManager();
            // Recorded before the removal so the event captures c's parent and index 1; after
            // Remove, Parent would be null.
            manager.InsertObjectforUndoRedo(new XElementChangeUndoEvent(XObjectChange.Remove, c));
            c.Remove();

            // Undo puts c back after node 0 (b), which restores the order b, c, d.
            manager.Undo();
            Assert.Equal("<a><b /><c /><d /></a>", root.ToString(SaveOptions.DisableFormatting));
            manager.Redo();
            Assert.Equal("<a><b /><d /></a>", root.ToString(SaveOptions.DisableFormatting));
        }

        class Target
        {
            public string Name { get; set; }
        }

        [Fact]
        public void UndoAndRedoFollowOrderAndNewEventDropsRedo()
        {
            var target = new Target { Name = "c" };
            var list = new List<string> { "x" };
            var manager = new UndoRedoManager();
            // The event stores old "a" and new "b" and ignores the target's current "c", which is
            // why one undo later yields "a".
            manager.InsertObjectforUndoRedo(new PropertyChangeUndoEvent(target, nameof(Target.Name), "a", "b"));
            manager.InsertObjectforUndoRedo(new CollectionChangeUndoEvent(list, ListChangedType.ItemAdded, 1, "y"));
            list.Add("y");

            // The newest event, the add of y, is undone first, and Name keeps "c".
            manager.Undo();
            Assert.Equal(new[] { "x" }, list);
            Assert.Equal("c", target.Name);
            manager.Undo();
            Assert.Equal("a", target.Name);
            Assert.False(manager.CanUndo);
            manager.Redo();
            Assert.Equal("b", target.Name);
            // Recording a new event clears the redo stack, even though the property change could
            // still have been redone.
            manager.InsertObjectforUndoRedo(new CollectionChangeUndoEvent(list, ListChangedType.ItemDeleted, 0, "x"));
            Assert.False(manager.CanRedo);
            list.RemoveAt(0);
            manager.Undo();
            Assert.Equal(new[] { "x" }, list);
            // The arguments are index 0, new value "z", then old value "x"; Undo writes back x and
            // Redo writes z.
            manager.InsertObjectforUndoRedo(new CollectionChangeUndoEvent(list, ListChangedType.ItemChanged, 0, "z", "x"));
            list[0] = "z";
            manager.Undo();
            Assert.Equal(new[] { "x" }, list);
            manager.Redo();
            Assert.Equal(new[] { "z" }, list);
        }

        [Fact]
        public void ViewingOptionsToggleByName()
        {
            var options = new ViewingOptions { new ViewingOption { OptionName = "Attributes" }, new ViewingOption { OptionName = "Comments" } };
            var changed = new List<string>();
            // PropertyChanged carries the option's name, and it fires for both ToggleState and the
            // indexer setter.
            options.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            options.ToggleState("Comments");
            Assert.True(options["Comments"]);
            options["Attributes"] = true;
            options.ToggleState("Attributes");
            Assert.False(options["Attributes"]);
            // An unknown name reads as false and raises no event.
            Assert.False(options["Missing"]);
            Assert.Equal(new[] { "Comments", "Attributes", "Attributes" }, changed);
        }
    }
}
