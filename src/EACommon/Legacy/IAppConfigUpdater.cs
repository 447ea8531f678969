namespace EACommon.Legacy
{
    /// <summary>
    /// Makes one change to the running program's config file.
    /// </summary>
    public interface IAppConfigUpdater
    {
        void UpdateAppConfigXml();
    }
}
