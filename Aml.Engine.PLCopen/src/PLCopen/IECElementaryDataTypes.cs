/*
 * Enumerates the IEC 61131-3 elementary data types, followed by the generic ANY categories that
 * group them, each prefixed with IEC_.
 */
namespace Aml.Engine.PLCopen.PLCopen
{
    /// <summary>
    /// IEC 61131-3 elementary data types
    /// </summary>
    public enum IECElementaryDataTypes
    {
        /// <summary>
        /// Values are implicit, starting at zero with IEC_BOOL in declaration order, so inserting
        /// or reordering members shifts every later number.
        /// </summary>
        IEC_BOOL,
        IEC_BYTE,
        IEC_WORD,
        IEC_DWORD,
        IEC_LWORD,
        IEC_SINT,
        IEC_INT,
        IEC_DINT,
        IEC_LINT,
        IEC_USINT,
        IEC_UINT,
        IEC_UDINT,
        IEC_ULINT,
        IEC_REAL,
        IEC_LREAL,
        IEC_TIME,
        IEC_DATE,
        IEC_DT,
        IEC_TOD,
        IEC_string,
        IEC_wstring,
        IEC_ANY,
        IEC_ANY_DERIVED,
        IEC_ANY_ELEMENTARY,
        IEC_ANY_MAGNITUDE,
        IEC_ANY_NUM,
        IEC_ANY_REAL,
        IEC_ANY_INT,
        IEC_ANY_BIT,
        IEC_ANY_STRING,
        IEC_ANY_DATE
    }
}
