/*
 * Holds a CanUpdate flag that is fixed when the object is built.
 */
namespace IxleRel.Logging
{
    public class LogUpdater : ILogUpdater
    {
        public LogUpdater(bool canUpdate)
        {
            this.CanUpdate = canUpdate;
        }

        public bool CanUpdate { get; }
    }
}
