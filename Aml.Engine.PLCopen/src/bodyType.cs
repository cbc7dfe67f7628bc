using System.Xml.Linq;

namespace Aml.Engine.PLCopen
{
    /// <summary>
    /// Defines a class: bodyType
    /// </summary>
    public class bodyType : PLCopenWrapper
    {
        public bodyType(XElement basicNode)
            : base(basicNode) { }

        /// <summary>
        /// Factory handed to sequences; a null element gives null.
        /// </summary>
        public static System.Func<XElement, bodyType> Constructor => (n) => n == null ? null : new bodyType(n);

        /// <summary>
        /// The SFC network (child element SFC); Exists tells whether the body has one.
        /// </summary>
        public PLCopenWrapper SFC => new PLCopenWrapper(Element(PLCopen_CLASSModel_TagNames.SFC_TYPE));

        /// <summary>
        /// The FBD network (child element FBD).
        /// </summary>
        public PLCopenWrapper FBD => new PLCopenWrapper(Element(PLCopen_CLASSModel_TagNames.FBD_TYPE));

        /// <summary>
        /// The IL text (child element IL).
        /// </summary>
        public PLCopenWrapper IL => new PLCopenWrapper(Element(PLCopen_CLASSModel_TagNames.IL_TYPE));

        /// <summary>
        /// The ST text (child element ST).
        /// </summary>
        public PLCopenWrapper ST => new PLCopenWrapper(Element(PLCopen_CLASSModel_TagNames.ST_TYPE));

        /// <summary>
        /// The LD network (child element LD).
        /// </summary>
        public PLCopenWrapper LD => new PLCopenWrapper(Element(PLCopen_CLASSModel_TagNames.LD_TYPE));
    }
}
