/*
 * Validator answering validity and listing the rule texts for an entity.
 */
using System.Collections.Generic;

namespace Gardalor
{
    public interface IValidator<in T>
    {
        bool IsValid(T entity);
        IEnumerable<string> Rules(T entity);
    }
}
