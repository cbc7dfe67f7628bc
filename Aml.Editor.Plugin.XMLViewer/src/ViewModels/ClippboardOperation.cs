using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using System.Xml.Linq;
using Aml.Editor.Plugin.XMLViewer.UndoRedo;

namespace Aml.Editor.Plugin.XMLViewer.ViewModels
{
    /// <summary>
    /// Static helpers that move XElements through the clipboard. The payload is a
    /// List&lt;string&gt; of outer XML, stored under a format named after the full type name of
    /// List&lt;string&gt;.
    /// </summary>
    public static class ClippboardOperation
    {
        /// <summary>
        /// The handler is static and stays attached for the life of the app domain.
        /// </summary>
        static ClippboardOperation()
        {
            // When Paste availability changes, stored copy state is dropped once the clipboard no
            // longer holds this format.
            ApplicationCommands.Paste.CanExecuteChanged += Paste_CanExecuteChanged;
        }

        /// <summary>
        /// Created lazily on first access, so this property never returns null.
        /// </summary>
        public static System.Collections.ObjectModel.ObservableCollection<IVisible> CopiedElementsViewModels
            => copiedElementsViewModels ?? (copiedElementsViewModels = new System.Collections.ObjectModel.ObservableCollection<IVisible>());
        private static System.Collections.ObjectModel.ObservableCollection<IVisible> copiedElementsViewModels;

        /// <summary>
        /// Contains all parents for which a copy command is executed. Copied items should removed from its parents
        /// when a paste command is executed.
        /// </summary>
        public static List<XElement> ParentsOfCopies => parentsOfCopies ?? (parentsOfCopies = new List<XElement>());
        private static List<XElement> parentsOfCopies;
        public static List<XElement> ParentsOfDragData => parentsOfDragData ?? (parentsOfDragData = new List<XElement>());
        private static List<XElement> parentsOfDragData;
        
        /// <summary>
        /// True only when the clipboard holds the List&lt;string&gt; format. Any other clipboard
        /// content gives false.
        /// </summary>
        public static bool CanPaste()
        {
            var clips = Clipboard.GetDataObject();
            if(clips != null)
            {
                string format = typeof(List<string>).FullName;
                return clips.GetDataPresent(format);
            }
            return false;
        }

        /// <summary>
        /// Removes all child elements, if parent was also selected. This prevents deleting or modifying DOM nodes during iterating the contained nodes.
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        public static IEnumerable<XElement> ClearedFromDescendants(IEnumerable<XElement> items)
        {
            var obsoleteNodes = new List<XElement>();
            // The input is materialized once because it is scanned twice per element. Each pair is
            // checked by an ancestor walk. Only the topmost selected elements are yielded, in
            // input order. For example, selecting A, its child B and an unrelated C yields A and
            // C. The same element given twice is yielded twice, because a pair is skipped only
            // when both sides are the same reference.
            var all = items.ToList();

            foreach(var element in all)
            {
                foreach(var descendant in all.Where(descendant => element != descendant))
                {
                    if(IsAncestor(element, descendant))
                    {
                        if(!obsoleteNodes.Contains(descendant))
                            obsoleteNodes.Add(descendant);
                    }
                    else if(IsAncestor(descendant, element))
                    {
                        if(!obsoleteNodes.Contains(element))
                            obsoleteNodes.Add(element);
                    }
                }
            }

            foreach(XElement node in all.Where(node => !obsoleteNodes.Contains(node)))
            {
                yield return node;
            }
        }

        /// <summary>
        /// Copy data as a string list XmlReader instances into the clipboard.
        /// </summary>
        /// <param name="items"></param>
        public static IEnumerable<XElement> CopyToClipboard(IEnumerable<XElement> items)
        {
            // This is a lazy iterator. Nothing is cleared or copied until it is enumerated. The
            // clipboard is written only after the last element has been yielded, so callers must
            // enumerate to the end.
            DataFormat format = DataFormats.GetDataFormat(typeof(List<string>).FullName);
            IDataObject clips = new DataObject();
            var content = new List<string>();

            // Earlier copy state is cleared even when the selection turns out to be empty. In that
            // case the clipboard itself is left untouched.
            CopiedElementsViewModels.Clear();
            ParentsOfCopies.Clear();
            foreach(var element in ClearedFromDescendants(items))
            {
                var reader = element.CreateReader();
                reader.MoveToContent();
                // MoveToContent puts the reader on the element, so ReadOuterXml serializes the
                // element together with all its descendants.
                var xmlString = reader.ReadOuterXml();
                content.Add(xmlString);

                // Each distinct parent is recorded so a later paste can find the originals.
                // Elements without a parent are not recorded.
                if(element.Parent != null && !ParentsOfCopies.Contains(element.Parent))
                    ParentsOfCopies.Add(element.Parent);

                yield return element;
            }

            if(content.Count > 0)
            {
                clips.SetData(format.Name, content, false);
                // Passing true keeps the data on the clipboard after the application exits.
                Clipboard.SetDataObject(clips, true);
            }
        }

        /// <summary>
        /// This is a lazy iterator, so each element is removed only as it is enumerated.
        /// Descendants of selected elements are skipped because removing the ancestor removes them
        /// too.
        /// </summary>
        public static IEnumerable<XElement> DeleteWithUndoOption(IEnumerable<XElement> items, UndoRedoManager manager)
        {
            foreach(var element in ClearedFromDescendants(items))
            {
                if(element != null)
                {
                    // The undo event is created before Remove, while the element is still attached
                    // to its parent.
                    manager.InsertObjectforUndoRedo(new XElementChangeUndoEvent(XObjectChange.Remove, element));
                    element.Remove();
                    yield return element;
                }
            }
        }

        /// <summary>
        /// Returns a tuple {parent, node, xElement} where node is equal to xElement and parent is one of the parents 
        /// of the copied elements, or nulls for parent and node. This allows to remove copied elements after pasting.
        /// </summary>
        /// <param name="xElement"></param>
        /// <returns></returns>
        public static Tuple<XElement, XElement, XElement> GetOriginalParent(XElement xElement)
        {
            // Pasted elements are freshly parsed copies, so matching compares deep XML value
            // rather than reference. Candidates are found by their full name, and the comparer
            // then checks the content. The first match wins.
            var comparer = new XNodeEqualityComparer();

            foreach(var parent in ParentsOfCopies)
            {
                foreach(var descendant in parent.Elements(xElement.Name))
                {
                    if(comparer.Equals(descendant, xElement))
                        return new Tuple<XElement, XElement, XElement>(parent, descendant, xElement);
                }
            }

            // When nothing matches, parent and node are null and the pasted element is returned as
            // the third item.
            return new Tuple<XElement, XElement, XElement>(null, null, xElement);
        }

        /// <summary>
        /// Returns a tuple {parent, node, xElement} where node is equal to xElement and parent is one of the given 
        /// parents, or nulls for parent and node. This allows to remove copied elements after pasting.
        /// </summary>
        /// <param name="xElement"></param>
        /// <param name="parents"></param>
        /// <returns></returns>
        public static Tuple<XElement, XElement, XElement> GetOriginalParent(XElement xElement, List<XElement> parents)
        {
            // Same search as the overload above, but over the given parent list instead of
            // ParentsOfCopies.
            var comparer = new XNodeEqualityComparer();

            foreach(var parent in parents)
            {
                foreach(var descendant in parent.Elements(xElement.Name))
                {
                    if(comparer.Equals(descendant, xElement))
                        return new Tuple<XElement, XElement, XElement>(parent, descendant, xElement);
                }
            }

            return new Tuple<XElement, XElement, XElement>(null, null, xElement);
        }

        /// <summary>
        /// Returns the clipboard elements paired with each of the targets.
        /// </summary>
        /// <param name="targets"></param>
        public static IEnumerable<Tuple<XElement, XElement>> PasteFromClipboard(IEnumerable<XElement> targets)
        {
            var clips = Clipboard.GetDataObject();
            if(clips == null) yield break;

            string format = typeof(List<string>).FullName;
            if(!clips.GetDataPresent(format)) yield break;

            // The result is null when the stored data is not a List<string>. In that case nothing
            // is yielded.
            var content = clips.GetData(format) as List<string>;
            foreach(var target in targets)
            {
                if(content != null)
                {
                    // The strings are parsed again for every target, so each target gets its own
                    // XElement instances. For example, 2 targets and 3 strings give 6 tuples with
                    // 6 distinct elements. Malformed XML makes XElement.Load throw partway through
                    // the enumeration.
                    var sourceNodes = content.Select(xmlString => XmlReader.Create(new StringReader(xmlString))).Select(XElement.Load);
                    foreach(var xElement in sourceNodes)
                    {
                        yield return new Tuple<XElement, XElement>(target, xElement);
                    }
                }
            }
        }

        public static IEnumerable<XElement> PasteFromClipboard()
        {
            var clips = Clipboard.GetDataObject();
            if(clips == null) yield break;

            string format = typeof(List<string>).FullName;
            if(!clips.GetDataPresent(format)) yield break;

            var content = clips.GetData(format) as List<string>;
            if(content == null)
                yield break;

            var sourceNodes = content.Select(xmlString => XmlReader.Create(new StringReader(xmlString))).Select(XElement.Load);
            foreach(var xElement in sourceNodes)
            {
                yield return xElement;
            }
        }

        /// <summary>
        /// Each pasted element is paired with a matching original under ParentsOfCopies, when one
        /// exists.
        /// </summary>
        public static IEnumerable<Tuple<XElement, XElement, XElement>> PasteFromClipboardWithSourceInfo()
        {
            var clips = Clipboard.GetDataObject();
            if(clips == null) yield break;

            string format = typeof(List<string>).FullName;
            if(!clips.GetDataPresent(format)) yield break;

            var content = clips.GetData(format) as List<string>;
            if(content == null)
                yield break;

            var sourceNodes = content.Select(xmlString => XmlReader.Create(new StringReader(xmlString))).Select(XElement.Load);
            foreach(var xElement in sourceNodes)
            {
                yield return GetOriginalParent(xElement);
            }
        }

        /// <summary>
        /// Walks up the parent chain recursively. An element is never its own ancestor. The
        /// recursion depth equals the nesting depth.
        /// </summary>
        private static bool IsAncestor(XNode ancestor, XObject descendant)
        {
            if(descendant.Parent == null)
                return false;

            if(descendant.Parent == ancestor)
                return true;

            return IsAncestor(ancestor, descendant.Parent);
        }

        /// <summary>
        /// Stored copy state is cleared once the clipboard no longer holds the List&lt;string&gt;
        /// format, so stale parents are not used.
        /// </summary>
        private static void Paste_CanExecuteChanged(object sender, EventArgs e)
        {
            if(CanPaste())
                return;

            CopiedElementsViewModels.Clear();
            ParentsOfCopies.Clear();
        }
    }
}
