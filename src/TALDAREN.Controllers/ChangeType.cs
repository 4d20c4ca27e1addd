namespace TALDAREN.Controllers
{
    /// <summary>
    /// The type of change
    /// </summary>
    public enum ChangeType
    {
        /// <summary>
        /// Bug fix
        /// </summary>
        Bug,

        /// <summary>
        /// New feature
        /// </summary>
        Feature,

        /// <summary>
        /// Enhancement
        /// </summary>
        Enhancement,

        /// <summary>
        /// Informational change
        /// </summary>
        Info
    }
}
