using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Aml.Engine.PLCopen.Extensions;
using Aml.Engine.XML;

namespace Aml.Engine.PLCopen
{
    /// <summary>
    /// Represents a collection of XElement objects of the specified type.
    /// </summary>
    /// <typeparam name="T">The type of elements in this sequence.</typeparam>
    /// <remarks>This type exposes a property that enables you to
    /// loop through items in a loosely typed select query.</remarks>
    public abstract class NamedElementSequence<T> : IEnumerable<T>
    {
        /// <summary>
        /// Represents an optional condition to specify when to select an element.
        /// </summary>
        /// <remarks>Defaults to <c>null</c>.</remarks>
        protected Predicate<XElement> ElementSelectionCondition;
        /// <summary>
        /// Gets or sets the element at the specified index.
        /// </summary>
        public abstract T this[int index] { get; set; }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns><see cref="System.Collections.Generic.IEnumerator{T}"/>.</returns>
        public abstract IEnumerator<T> GetEnumerator();

        /// <summary>
        /// Initializes a new instance of the <see cref="NamedElementSequence{T}"/> class.
        /// </summary>
        /// <param name="owner">The root <see cref="XElement"/> object.</param>
        /// <param name="elementName">The name of the XElement to return.</param>
        protected NamedElementSequence(XElement owner, string elementName)
        {
            Owner = owner;
            // The name is resolved once, against the owner given here. Later namespace changes on
            // the owner do not change which children match.
            ElementName = owner.XName(elementName);
        }

        /// <summary>
        /// Retrieves the element at the specified <paramref name="index"/>.
        /// </summary>
        /// <param name="index">The index of the element to retrieve.</param>
        /// <returns>An <see cref="XElement"/> object.</returns>
        internal XElement AtIndex(int index)
        {
            try
            {
                // ElementAt walks the filtered sequence from its start on every call, so indexed
                // access costs time linear in the index. A negative or too-large index yields null
                // instead of an exception.
                return Elements.ElementAt(index);
            }
            catch (ArgumentOutOfRangeException)
            {
                return null;
            }
        }

        /// <summary>
        /// Determines the index of a specified element in the sequence.
        /// </summary>
        /// <param name="element">The <see cref="XElement"/> object to locate in the sequence.</param>
        /// <returns>The index of <paramref name="element"/> if found in the sequence;
        ///          otherwise, -1</returns>
        protected int IndexOf(XElement element)
        {
            // XElement does not override Equals, so the match is by reference. A structurally
            // identical element that is not one of these children gives -1.
            return Elements.ToList().IndexOf(element);
        }

        /// <summary>
        /// Gets the underlying <see cref="PLCopenWrapper"/> object.
        /// </summary>
        public PLCopenWrapper PLCopenOwner => Owner.CreatePLCopenWrapper();

        /// <summary>
        /// Returns the number of elements in the sequence.
        /// </summary>
        /// <value>An <see cref="int"/> that represents the count of the elements in the collection.</value>
        public int Count => Elements.Count();

        /// <summary>
        /// Gets the <see cref="XName"/> of the <see cref="XElement"/> object
        /// </summary>
        public XName ElementName { get; }

        /// <summary>
        /// Gets a filtered sequence of <see cref="XElement"/> objects
        /// </summary>
        /// <remarks>This implementation filters on <see cref="XElement.Name"/></remarks>
        public IEnumerable<XElement> Elements => ElementSelectionCondition == null ?
            Owner.Elements().Where(LocalNamesAreEqual) :
            Owner.Elements().Where(LocalNamesAreEqualWithCondition);

        /// <summary>
        /// Gets the check to determine whether the elements exist in the sequence
        /// </summary>
        public bool Exists => Elements.Any();

        /// <summary>
        /// Gets the last element in the collection
        /// </summary>
        protected XElement LastElement => ElementSelectionCondition == null && Owner.LastNode is XElement e && e.Name == ElementName
            ? e
            : Elements.LastOrDefault();

        /// <summary>
        /// Represents the root element of this sequence.
        /// </summary>
        public XElement Owner { get; }

        /// <summary>
        /// Gets the first elements in the collection
        /// </summary>
        protected XElement FirstElement => Elements.FirstOrDefault();

        /// <summary>
        /// Gets a function to determine whether <see cref="XElement.Name"/> matches <see cref="XElement"/>
        /// node in the collection.
        /// </summary>
        protected Func<XElement, bool> LocalNamesAreEqual =>
            delegate (XElement element)
            {
                // This compares the full XName, namespace included, not just the local name.
                return element.Name.Equals(ElementName);
            };

        /// <summary>
        /// Gets a function to determine whether <see cref="XElement.Name"/> matches <see cref="XElement"/>
        /// node in the collection.  In addition to the name, this will also
        /// filter on <see cref="ElementSelectionCondition"/>
        /// </summary>
        protected Func<XElement, bool> LocalNamesAreEqualWithCondition =>
            delegate (XElement element)
            {
                // The && short-circuits, so the selection condition only ever sees elements whose
                // name already matches.
                return element.Name.Equals(ElementName) && ElementSelectionCondition(element);
            };

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>
        /// A <see cref="IEnumerator"/> that can be used to iterate through the collection.
        /// </returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
