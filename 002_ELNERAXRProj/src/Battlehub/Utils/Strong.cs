/*
 * Extracts reflection members from lambda expressions. MemberInfo accepts only a body that is a
 * member access and throws ArgumentException otherwise.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Battlehub.Utils
{
    public class Strong
    {
        public static PropertyInfo PropertyInfo<T, U>(Expression<Func<T, U>> expression, string propertyName)
        {
            return (PropertyInfo)MemberInfo(expression);
        }

        public static MemberInfo MemberInfo<T, U>(Expression<Func<T, U>> expression)
        {
            var member = expression.Body as MemberExpression;
            if (member != null)
                return member.Member;

            throw new ArgumentException("Expression is not a member access", "expression");
        }

        public static MethodInfo MethodInfo<T>(Expression<Func<T, Delegate>> expression)
        {
            // Expects the body to be a conversion around a method call whose last argument is a
            // constant holding the MethodInfo; any other shape throws an invalid cast.
            return (MethodInfo)((ConstantExpression)((MethodCallExpression)((UnaryExpression)expression.Body).Operand).Arguments.Last()).Value;
        }
    }
}
