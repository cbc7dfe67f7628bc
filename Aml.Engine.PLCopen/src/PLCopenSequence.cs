using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Aml.Engine.PLCopen
{
    /// <summary>
    /// A sequence of the child elements of an owner with one tag name, each wrapped as a <typeparamref name="T"/>.
    /// </summary>
    /// <typeparam name="T">The wrapper type of the elements.</typeparam>
    public class PLCopenSequence<T> : NamedElementSequence<T>, IPLCopenSequence where T : PLCopenWrapper
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PLCopenSequence{T}"/> class.
        /// </summary>
        /// <param name="owner">The element that holds the sequence.</param>
        /// <param name="elementName">The tag name of the elements.</param>
        /// <param name="constructor">Wraps one element; gives null for null.</param>
        public PLCopenSequence(XElement owner, string elementName, Func<XElement, T> constructor)
            : base(owner, elementName)
        {
            Constructor = constructor;
        }

        /// <summary>
        /// Gets the factory that wraps one element of this sequence.
        /// </summary>
        public Func<XElement, T> Constructor { get; }

        /// <summary>
        /// Gets the first element, or null when there is none.
        /// </summary>
        public T First => Constructor(FirstElement);

        /// <summary>
        /// Gets the last element, or null when there is none.
        /// </summary>
        public T Last => Constructor(LastElement);

        /// <summary>
        /// Gets the element at the index, or null; setting replaces the element there, or appends
        /// it when the index is past the end.
        /// </summary>
        public override T this[int index]
        {
            get => At(index);
            set
            {
                var old = AtIndex(index);
                if (old != null)
                    old.ReplaceWith(value.Node);
                else
                    Owner.Add(value.Node);
            }
        }

        /// <summary>
        /// Gets the first element whose attribute has the value, or null.
        /// </summary>
        public T this[(string Attribute, string Value) attributeValuePair] =>
            Constructor(Elements.FirstOrDefault(e => e.Attribute(attributeValuePair.Attribute)?.Value == attributeValuePair.Value));

        /// <summary>
        /// Gets the element at the index, or null when the index is out of range.
        /// </summary>
        public T At(int index) => Constructor(AtIndex(index));

        /// <summary>
        /// Gets the index of the wrapped element in this sequence, or -1.
        /// </summary>
        public int IndexOf(IPLCopenWrapper caexObject) => IndexOf(caexObject?.Node);

        /// <inheritdoc />
        public override IEnumerator<T> GetEnumerator() => new PLCopenSequenceEnumerator<T>(this, Elements);

        IPLCopenWrapper IPLCopenSequence.First => First;
        IPLCopenWrapper IPLCopenSequence.Last => Last;
        IPLCopenWrapper IPLCopenSequence.this[(string Attribute, string Value) attributeValuePair] => this[attributeValuePair];
        IPLCopenWrapper IPLCopenSequence.this[int i]
        {
            get => this[i];
            set => this[i] = (T)value;
        }
        IPLCopenWrapper IPLCopenSequence.At(int index) => At(index);
        IEnumerator<IPLCopenWrapper> IPLCopenSequence.GetEnumerator() => GetEnumerator();
    }
}
