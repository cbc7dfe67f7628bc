using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Aml.Engine.PLCopen
{
    /// <summary>
    /// Provides filtering and sorting of a potentially type-specific
    /// collection for an XSequence
    /// </summary>
    /// <typeparam name="T">Type of <see cref="PLCopenWrapper"/> to filter.</typeparam>
    public class PLCopenEnumerable<T>: IEnumerable<T> where T : PLCopenWrapper
    {
        readonly IEnumerable<XElement> _elements;
        /// <summary>
        /// This is null when built through the single-argument constructor. The enumerator receives
        /// it as given.
        /// </summary>
        readonly PLCopenSequence<T> _sequence;

        /// <summary>
        /// Constructs an instance of <see cref="PLCopenEnumerable{T}"/>.
        /// </summary>
        /// <param name="sequence">The <see cref="PLCopenSequence{T}"/> to be filtered.</param>
        /// <param name="elements">The <see cref="XElement"/> list
        /// from which to filter.</param>
        public PLCopenEnumerable(PLCopenSequence<T> sequence, IEnumerable<XElement> elements)
        {
            _sequence = sequence;

            // A null source becomes an empty sequence, so enumeration never has to test for null.
            _elements = elements ?? Enumerable.Empty<XElement>();
        }

        /// <summary>
        /// Constructs an instance of <see cref="PLCopenEnumerable{T}"/>.
        /// </summary>
        /// <param name="elements">The <see cref="IEnumerable{T}"/> sequence.</param>
        public PLCopenEnumerable(IEnumerable<XElement> elements)
            : this(null, elements)
        {
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>
        /// A <see cref="IEnumerator{T}"/> that can be used to iterate through the collection.
        /// </returns>
        public IEnumerator<T> GetEnumerator()
        {
            // Each call creates a fresh enumerator over the stored elements, so every foreach
            // starts over. A lazy source is re-evaluated each time.
            return new PLCopenSequenceEnumerator<T>(_sequence, _elements);
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>
        /// A <see cref="IEnumerator"/> that can be used to iterate through the collection.
        /// </returns>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
