/*
 * Holds one change-log entry; ToString prints its change type in brackets, then its description.
 */
namespace TALDAREN.Controllers
{
    public class Change
    {
        public ChangeType ChangeType { get; set; }

        public string Description { get; set; }

        public string Version { get; set; }

        public override string ToString()
        {
            return $"[{ChangeType}] {Description}";
        }
    }
}
