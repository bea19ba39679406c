namespace ZalreRen.Specifications
{
    /// <summary>
    /// Define an interface for an specification.
    /// See https://en.wikipedia.org/wiki/Specification_pattern
    /// </summary>
    /// <typeparam name="TEntity">Base type of all entitities to be tested</typeparam>
    public interface ISpecification<TEntity>
    {
        /// <summary>
        /// Returns true when the entity meets the rule. Separate specifications can then be reused
        /// and combined to test the same type.
        /// </summary>
        bool IsSatisfiedBy(TEntity entity);
    }
}
