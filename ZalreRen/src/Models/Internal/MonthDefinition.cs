/*
 * Month-and-year key whose equality and hash depend only on the two numbers, so equal months match
 * in sets and dictionaries.
 */
namespace ZalreRen.Models.Internal
{
    public class MonthDefinition
    {
        public int Month { get; set; }
        public int Year { get; set; }

        public override int GetHashCode()
        {
            return Month.GetHashCode() ^ Year.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // The direct cast throws for an object of another type, and null fails at the field
            // access.
            var other = (MonthDefinition)obj;
            return Month == other.Month && Year == other.Year;
        }
    }
}
