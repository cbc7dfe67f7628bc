namespace Aml.Engine.PLCopen
{
    /// <summary>
    /// Interface for named classes.
    /// </summary>
    public interface INamed
    {
        /// <summary>
        /// Gets the name of the class object.
        /// </summary>
        /// <value>The name.</value>
        string name { get; }
    }
}
