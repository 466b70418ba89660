namespace Cybevel.TestPlanAutomation.Legacy
{
    /// <summary>
    /// Defines options for specifying authentication mode used when connecting to the database.
    /// </summary>
    public enum EAuthenticationMode
    {
        #region Options

        /// <summary>
        /// Specifies authentication using the current Windows user credentials.
        /// </summary>
        WindowsAuthentication,

        /// <summary>
        /// Specifies authentication using a SQL Server user name and password.
        /// </summary>
        SQLServerAuthentication,

        #endregion
    }
}
