using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using Aml.Engine.PLCopen.Extensions;

namespace Aml.Engine.PLCopen
{
    /// <summary>
    /// Enumerates elements as wrappers: through the sequence's constructor, or, with no sequence,
    /// through <see cref="PLCopenExtensions.CreatePLCopenWrapper(XElement)"/>.
    /// </summary>
    /// <typeparam name="T">The wrapper type.</typeparam>
    public class PLCopenSequenceEnumerator<T> : IEnumerator<T> where T : PLCopenWrapper
    {
        readonly PLCopenSequence<T> _sequence;
        readonly IEnumerator<XElement> _elements;

        /// <summary>
        /// Initializes a new instance of the <see cref="PLCopenSequenceEnumerator{T}"/> class.
        /// </summary>
        public PLCopenSequenceEnumerator(PLCopenSequence<T> sequence, IEnumerable<XElement> elements)
        {
            _sequence = sequence;
            _elements = elements.GetEnumerator();
        }

        /// <inheritdoc />
        public T Current => _sequence != null
            ? _sequence.Constructor(_elements.Current)
            : _elements.Current.CreatePLCopenWrapper() as T;

        object IEnumerator.Current => Current;

        /// <inheritdoc />
        public bool MoveNext() => _elements.MoveNext();

        /// <inheritdoc />
        public void Reset() => _elements.Reset();

        /// <inheritdoc />
        public void Dispose() => _elements.Dispose();
    }
}
