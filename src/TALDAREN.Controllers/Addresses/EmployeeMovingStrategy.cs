namespace TALDAREN.Controllers.Addresses
{
    /// <summary>
    /// Strategy for moving employees
    /// </summary>
    public enum EmployeeMovingStrategy
    {
        /// <summary>
        /// Moves an employee
        /// </summary>
        Move,

        /// <summary>
        /// Copies the employee (and creates a new one)
        /// </summary>
        Copy,

        /// <summary>
        /// Creates a new employee
        /// </summary>
        CreateNew
    }
}
