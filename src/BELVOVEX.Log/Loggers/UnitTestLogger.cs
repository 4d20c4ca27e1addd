/*
 * Writes each line straight to the MSTest TestContext output. Nothing is buffered, so Clear and
 * the inherited Flush have nothing to do.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace BELVOVEX.Log.Loggers
{
    public class UnitTestLogger : LoggerBase
    {
        private readonly TestContext context;
        public override string ID { get { return "UnitTestLogger"; } }


        public UnitTestLogger(TestContext context)
            : base()
        {
            this.context = context;

        }




        protected override void ProtectedAdd(string message)
        {
            context.WriteLine("{0}", message);
        }

        public override void Clear()
        {

        }
    }
}
