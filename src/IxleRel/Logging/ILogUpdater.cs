namespace IxleRel.Logging
{
    public interface ILogUpdater
    {
        /// <summary>
        /// True when log4net.config and both log4net app settings are in place.
        /// </summary>
        bool CanUpdate { get; }
    }
}
