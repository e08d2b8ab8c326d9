namespace DBUserPasswordManager
{
    /// <summary>
    /// User login name and description
    /// </summary>
    public struct UserLoginName
    {
        /// <summary>
        /// Get/Set Login Name
        /// </summary>
        public string LoginName { get; set; }
        /// <summary>
        /// Get/Set Login Name Info
        /// </summary>
        public string LoginNameInfo { get; set; }
    }
    /// <summary>
    /// Define services, type, action and component-service to start and stop services
    /// </summary>
    public class BISService
    {
        /// <summary>
        /// Get/Set Service type.(ODBC/IIS/.NET)
        /// </summary>        
        public string Type { get; set; }
        /// <summary>
        /// Get/Set Service Action.(start/stop/start and stop)
        /// </summary>
        public string Action { get; set; }
        /// <summary>
        /// Get/Set Component Service Name.(component the service start stop)
        /// </summary>
        public string Component { get; set; }
    }
}
