// Stand-in for the maker's engine library (AML.Engine), which may not be fetched: the kinds of
// documents an AutomationML container relates to its root document.
namespace Aml.Engine.AmlObjects
{
    /// <summary>
    /// An AutomationML container (.amlx).
    /// </summary>
    public class AutomationMLContainer
    {
        /// <summary>
        /// A kind of related document, with the MIME type of its content.
        /// </summary>
        public class RelationshipType
        {
            RelationshipType(string mimeType)
            {
                MimeType = mimeType;
            }

            /// <summary>
            /// A PLCopen XML logic document.
            /// </summary>
            public static RelationshipType PLCopenXml { get; } = new RelationshipType("application/x.plcopen+xml");

            /// <summary>
            /// Gets the MIME type of the related document.
            /// </summary>
            public string MimeType { get; }
        }
    }
}
