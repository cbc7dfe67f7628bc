namespace Aml.Engine.PLCopen
{
    /// <summary>
    /// Interface for classes with identification.
    /// </summary>
    public interface IIDentifier : IPLCopenWrapper
    {
        /// <summary>
        /// Gets or sets the globalId.
        /// </summary>
        /// <value>The globalId.</value>
        string globalId { get; set; }
    }
}
