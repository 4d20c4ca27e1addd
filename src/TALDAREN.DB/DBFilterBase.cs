/*
 * Common base for filter nodes, so column filters and grouped filters can nest in one tree.
 */
namespace TALDAREN.DB
{
    public abstract class DBFilterBase
    {
        protected DBFilterBase() : base()
        {

        }
    }
}
