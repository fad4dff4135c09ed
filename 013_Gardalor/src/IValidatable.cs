/*
 * Lets an entity check itself with a validator, reporting rule texts.
 */
using System.Collections.Generic;

namespace Gardalor
{
    public interface IValidatable<out T>
    {
        bool Validate(IValidator<T> validator, out IEnumerable<string> rules);
    }
}
