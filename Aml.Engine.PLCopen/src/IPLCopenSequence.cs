using System;
using System.Collections.Generic;
using Aml.Engine.PLCopen;

namespace Aml.Engine.PLCopen
{
    /// <summary>
    /// Provides methods for working with objects containing <see cref="IPLCopenWrapper"/> objects.
    /// </summary>
    public interface IPLCopenSequence
    {
        /// <summary>
        /// Gets the first <see cref="IPLCopenWrapper"/> in this collection.
        /// </summary>
        /// <value>
        /// The first <see cref="IPLCopenWrapper"/> in this collection.
        /// </value>
        IPLCopenWrapper First { get; }
        /// <summary>
        /// Gets the last <see cref="IPLCopenWrapper"/> in this collection.
        /// </summary>
        /// <value>
        /// The last <see cref="IPLCopenWrapper"/> in this collection.
        /// </value>
        IPLCopenWrapper Last { get; }
        /// <summary>
        /// Gets the <see cref="IPLCopenWrapper"/> in this collection which has an Attribute with the provided value
        /// </summary>
        IPLCopenWrapper this[(string Attribute, string Value) attributeValuePair] { get; }
        /// <summary>
        /// Gets or sets the <see cref="IPLCopenWrapper"/> at the specified index in this collection.
        /// </summary>
        IPLCopenWrapper this[int i] { get; set; }
        /// <summary>
        /// Gets the <see cref="IPLCopenWrapper"/> at the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns><see cref="IPLCopenWrapper"/> object</returns>
        IPLCopenWrapper At(int index);
        /// <summary>
        /// Returns an <see cref="System.Collections.IEnumerator"/> to iterate over this sequence.
        /// </summary>
        /// <returns>An <see cref="System.Collections.IEnumerator"/> object. </returns>
        IEnumerator<IPLCopenWrapper> GetEnumerator();
        /// <summary>
        /// Gets the index of the provided <see cref="IPLCopenWrapper"/> object in this collection/>
        /// </summary>
        /// <param name="caexObject">The object for which we try to get the sequence index.</param>
        /// <returns>The index of the object in this collection</returns>
        int IndexOf(IPLCopenWrapper caexObject);
    }
}
