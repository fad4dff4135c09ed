// Stand-in for the small NameOf library (NameOf.NameOf.Property), which no package registry here serves: the
// name of the member that an expression reads, for the messages of the config storage's REST API.
using System;
using System.Linq.Expressions;

namespace NameOf
{
    internal static class NameOf
    {
        /// <summary>The name of the property or field that the expression reads: Property(() => x.Name) is "Name".</summary>
        public static string Property<T>(Expression<Func<T>> expression)
        {
            var body = expression.Body;
            if (body is UnaryExpression unary)
                body = unary.Operand;
            var member = body as MemberExpression;
            if (member == null)
                throw new ArgumentException("The expression reads no member", "expression");
            return member.Member.Name;
        }
    }
}
