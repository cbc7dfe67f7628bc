using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Aml.Engine.PLCopen.Extensions;
using Aml.Engine.XML;

namespace Aml.Engine.PLCopen
{
    /// <summary>
    /// Represents a base type for PLCopen element wrappers.
    /// </summary>
    public class PLCopenWrapper : IPLCopenWrapper
    {
        XElement _node;

        XElement _owner;

        /// <summary>
        /// Constructs a <see cref="PLCopenWrapper"/> for a given <see cref="XElement"/>.
        /// </summary>
        /// <param name="xElement">The underlying <see cref="XElement"/> object.</param>
        public PLCopenWrapper(XElement xElement)
        {
            // The element may be null. Members check Exists and treat that case as having no
            // underlying element.
            _node = xElement;
        }

        /// <summary>
        /// Gets the owner <see cref="PLCopenWrapper"/> for the underlying <see cref="XElement"/> node.
        /// </summary>
        /// <remarks>This value is in contrast to the <see cref="Owner"/>
        /// property, which is the direct parent of the underlying <see cref="XElement"/> node.</remarks>
        public PLCopenWrapper PLCopenParent => Owner?.CreatePLCopenWrapper();

        /// <summary>
        /// Gets a value indicating whether this object has an underlying XML object.
        /// </summary>
        /// <value>True if this object has an underlying XML object; otherwise, false.</value>
        /// <remarks>This property provides an alternative to comparing a wrapper object to null.</remarks>
        public bool Exists => Node != null;

        /// <summary>
        /// Gets the underlying <see cref="XDocument"/> for this wrapper.
        /// </summary>
        public XDocument Document => Node?.Document;

        /// <summary>
        /// Gets or sets the underlying <see cref="XElement"/> node.
        /// </summary>
        public virtual XElement Node
        {
            get => _node;
            internal set => _node = value;
        }

        /// <summary>
        /// Gets the owner <see cref="XElement"/> of this <see cref="XElement"/>'s wrapper.
        /// </summary>
        /// <remarks>This value is in contrast to the <see cref="PLCopenParent"/>
        /// property, which is the <see cref="PLCopenWrapper"/> for the underlying <see cref="XElement"/> node.</remarks>
        public XElement Owner
        {
            // While the node is attached, its real parent takes precedence. The stored owner is
            // only returned for a detached node or a wrapper with no node.
            get => Node?.Parent ?? _owner;
            internal set => _owner = value;
        }

        /// <summary>
        /// Gets the element name (tag name) of the underlying
        /// XML node as if it were an HTML tag.
        /// </summary>
        /// <value>
        /// A <see cref="string"/>.
        /// </value>
        public string TagName => Node?.Name.LocalName;

        /// <summary>
        /// Determines whether two <see cref="PLCopenWrapper"/> instances are not equal by value.
        /// </summary>
        /// <param name="obj1">The first object.</param>
        /// <param name="obj2">The second object.</param>
        /// <returns>True if the two wrappers are not equal; otherwise, false.</returns>
        public static bool operator !=(PLCopenWrapper obj1, PLCopenWrapper obj2)
        {
            return !(obj1 == obj2);
        }

        /// <summary>
        /// Determines whether two <see cref="PLCopenWrapper"/> instances are equal by value.
        /// </summary>
        /// <param name="obj1">The first object.</param>
        /// <param name="obj2">The second object.</param>
        /// <returns>True if the two wrappers are equal; otherwise, false.</returns>
        public static bool operator ==(PLCopenWrapper obj1, PLCopenWrapper obj2)
        {
            if (obj1 is null) return obj2 is null;

            if (obj2 is null) return false;

            // Null operands are settled first, so the virtual Equals is never called on null. The
            // reference check skips Equals for the same instance.
            return ReferenceEquals(obj1, obj2) || obj1.Equals(obj2);
        }

        /// <summary>
        /// Returns a wrapper of the child element with the specified tag name.
        /// </summary>
        /// <param name="tagName">The XML tag name of the child element.</param>
        /// <returns>A wrapper around the child element</returns>
        /// <example>We can use this method to make quick work of getting wrappers around child elements.
        /// <code>
        /// string xml = @"
        /// <root>
        ///     <grandparent>
        ///         <parent>
        ///             <child a='1' />
        ///             <child a='2' />
        ///             <child a='3' />
        ///         </parent>
        ///     </grandparent>
        /// </root>";
        /// var rootWrapper = new PLCopenWrapper(XElement.Parse(xml));
        /// var grandParentWrapper = rootWrapper.PLCopenChild("grandparent");
        /// var parentWrapper = grandParentWrapper.PLCopenChild("parent");
        /// foreach (var child in parentWrapper.PLCopenChildren("child"))
        /// {
        ///     var attributeValue = child.GetXAttributeValue("a");
        /// }
        /// </code>
        /// </example>
        public PLCopenWrapper PLCopenChild(string tagName)
        {
            // This returns only the first matching child. When there is no match or no node, it
            // returns null rather than a wrapper whose Exists is false.
            return Element(tagName)?.CreatePLCopenWrapper();
        }

        /// <summary>
        /// Returns an enumerable collection of a child element's wrappers
        /// with the specified tag name.
        /// </summary>
        /// <param name="tagName">The XML tag name of the children.</param>
        /// <returns>An enumerable list of wrappers of child elements</returns>
        /// <example>We can use this method to make quick work of getting wrappers for children 
        /// with the same tag name.
        /// <code>
        /// string xml = @"
        /// <root>
        ///     <grandparent>
        ///         <parent>
        ///             <child a='1' />
        ///             <child a='2' />
        ///             <child a='3' />
        ///         </parent>
        ///     </grandparent>
        /// </root>";
        /// var rootWrapper = new PLCopenWrapper(XElement.Parse(xml));
        /// var grandParentWrapper = rootWrapper.PLCopenChild("grandparent");
        /// var parentWrapper = grandParentWrapper.PLCopenChild("parent");
        /// 
        /// var children = parentWrapper.PLCopenChildren("child");
        /// foreach(var child in children)
        /// {
        ///     var attributeValue = child.GetXAttributeValue("a");    
        /// }
        /// </code>
        /// </example>
        public IEnumerable<PLCopenWrapper> PLCopenChildren(string tagName)
        {
            // This wraps a lazy query. Children added under the same node before enumeration are
            // included.
            return new PLCopenEnumerable<PLCopenWrapper>(Elements(tagName));
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>true if the specified object is equal to the current object; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            if (obj is null) return false;

            if (ReferenceEquals(this, obj)) return true;

            // A wrapper with a node equals any wrapper around the same XElement instance, compared
            // by reference because XElement does not override Equals. A wrapper without a node
            // only equals itself. GetHashCode must follow the same rule.
            return obj is PLCopenWrapper wrapper && Exists
                ? Node.Equals(wrapper.Node)
                : base.Equals(obj);
        }

        internal void SetXAttributeValue(XName attributeName, object attributeValue)
        {
            // On a wrapper without a node the write is silently dropped. With a node, LINQ to XML
            // removes the attribute when the value is null.
            if (Exists)
                Node.SetAttributeValue(attributeName, attributeValue);
        }

        /// <summary>
        /// Serves as the default hash function.
        /// </summary>
        /// <returns>A hash code for the current object.</returns>
        public override int GetHashCode()
        {
            // This mirrors Equals: it is node-based while a node exists, otherwise identity-based.
            // If Node is reassigned, the hash changes, so a wrapper held in a hashed collection
            // becomes unfindable.
            return Exists ? Node.GetHashCode() : base.GetHashCode();
        }

        /// <summary>
        /// Provides a simplified interface to
        /// <see cref="XElement.Attribute(System.Xml.Linq.XName)"/>
        /// by returning the requested value of an attribute.
        /// </summary>
        /// <param name="attributeName">The attribute name.</param>
        /// <returns>The value of the named attribute.</returns>
        public string GetXAttributeValue(XName attributeName)
        {
            // This returns null both when the node is missing and when the attribute is absent. A
            // present but empty attribute gives an empty string.
            return Exists ? Node.Attribute(attributeName)?.Value : null;
        }

        /// <summary>
        /// Provides a simplified interface to
        /// <see cref="XElement.Element(System.Xml.Linq.XName)"/> by
        /// ignoring namespaces.
        /// </summary>
        /// <param name="elementName">The element name with the XML element.</param>
        /// <returns>An <see cref="XElement"/>.</returns>
        internal XElement Element(string elementName)
        {
            return Node?.Element(XName(elementName));
        }

        /// <summary>
        /// Provides a simplified interface to
        /// <see cref="XElement.Elements(System.Xml.Linq.XName)"/> by
        /// ignoring namespaces.
        /// </summary>
        /// <param name="elementName">The element name with the XML element.</param>
        /// <returns>An enumerable collection of elements.</returns>
        internal IEnumerable<XElement> Elements(string elementName)
        {
            // This returns an empty sequence rather than null when there is no node, so callers
            // can always enumerate.
            return Node?.Elements(XName(elementName)) ?? Enumerable.Empty<XElement>();
        }

        /// <summary>
        /// Returns the fully qualified name for an XML element.
        /// </summary>
        /// <param name="tagName">XML element name.</param>
        /// <returns>An <see cref="XName"/> representing the fully
        /// qualified name.</returns>
        internal XName XName(string tagName)
        {
            // Without a node, the bare string converts implicitly to an XName with no namespace,
            // so lookups against namespaced children would not match.
            return Exists ? Node.XName(tagName) : tagName;
        }
    }
}
