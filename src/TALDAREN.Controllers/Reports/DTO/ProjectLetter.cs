/*
 * Carries the opening text, closing text, project name and subject of one project letter. Two
 * letters count as equal when all four strings match, and GetHashCode is kept consistent with that
 * so equal letters give equal hashes.
 */
namespace TALDAREN.Controllers.Reports.DTO
{
    /// <summary>
    /// All infomation on a project letter
    /// </summary>
    public class ProjectLetter : ILetterFilterable {
        ///<summary>
        /// initialise strings
        ///</summary>
        public ProjectLetter() {
            // All four strings start as empty rather than null, so a new letter can be printed or
            // compared before any field is set.
            LetterStart = "";
            LetterEnd = "";
            Name = "";
            Subject = "";
        }

        ///<summary>
        /// ending text of proejct letter
        ///</summary>
        public string LetterEnd { get; set; }

        ///<summary>
        /// starting text of proejct letter
        ///</summary>
        public string LetterStart { get; set; }

        ///<summary>
        /// Name of project
        ///</summary>
        public string Name { get; set; }

        ///<summary>
        /// subject of project letter
        ///</summary>
        public string Subject { get; set; }

        ///<summary>
        /// Determines whether two System.Object instances are equal.
        ///</summary>
        ///<returns>
        /// True if the specified object is equal to the current object; otherwise, false.
        ///</returns>
        ///<param name="obj">The object to compare with the current object.</param>
        public override bool Equals(object obj) {
            // The is test also returns true for subclasses of ProjectLetter, so a subclass
            // instance can equal a plain ProjectLetter.
            if (obj == null || !(obj is ProjectLetter)) {
                return false;
            }

            // The cast cannot yield null here, because the check above already returned for null
            // and for other types.
            ProjectLetter c = obj as ProjectLetter;

            // String == compares by value, ordinal and case-sensitive, so "Re" and "re" differ.
            return LetterStart == c.LetterStart
                    && LetterEnd == c.LetterEnd
                    && Name == c.Name
                    && Subject == c.Subject;
        }

        ///<summary>
        /// GetHashCode override
        ///</summary>
        ///<returns>
        /// Int32 representing the resulting hash
        ///</returns>
        public override int GetHashCode() {
            // Starts at 0, so a letter whose fields are all null or empty hashes to 0.
            int hash = 0;

            // Null and empty fields are skipped and add nothing. Equals keeps null and empty
            // apart, so such letters share a hash without being equal.
            if (!string.IsNullOrEmpty(Name)) {
                hash = hash ^ Name.GetHashCode();
            }
            if (!string.IsNullOrEmpty(LetterStart)) {
                hash = hash ^ LetterStart.GetHashCode();
            }
            if (!string.IsNullOrEmpty(LetterEnd)) {
                hash = hash ^ LetterEnd.GetHashCode();
            }
            // XOR ignores order, and equal values cancel out: Name "A" and Subject "A" with empty
            // texts give 0.
            if (!string.IsNullOrEmpty(Subject)) {
                hash = hash ^ Subject.GetHashCode();
            }

            return hash;
        }
    }
}
