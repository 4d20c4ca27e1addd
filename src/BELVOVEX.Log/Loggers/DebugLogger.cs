/*
 * An output that accepts every line and drops it, though LogBook still counts it as a registered
 * logger.
 */
namespace BELVOVEX.Log.Loggers
{
    public class DebugLogger : LoggerBase
    {
        public override string ID { get { return "DebugLogger"; } }


        protected override void ProtectedAdd(string message)
        {

        }

        public override void Clear()
        {

        }
    }
}
