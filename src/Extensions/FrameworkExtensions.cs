using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace cyviRix.Framework.Extensions
{
    public static class FrameworkExtensions
    {
        /// <summary>
        /// The dotted member path of the expression: x =&gt; x.A.B gives "A.B". Conversions around
        /// a member are unwrapped, so c =&gt; (int?)c.Age gives "Age".
        /// </summary>
        public static string GetFullPropertyName(this LambdaExpression expression)
        {
            var names = new List<string>();
            var body = expression.Body;
            while (true)
            {
                if (body is MemberExpression member)
                {
                    names.Insert(0, member.Member.Name);
                    body = member.Expression;
                }
                else if (body is UnaryExpression unary && unary.NodeType == ExpressionType.Convert)
                {
                    body = unary.Operand;
                }
                else
                {
                    return string.Join(".", names);
                }
            }
        }

        /// <summary>
        /// The type's name as C# writes it: CommandResult&lt;Int32&gt; for a closed generic type,
        /// the plain Name otherwise.
        /// </summary>
        public static string CSharpName(this Type type)
        {
            if (!type.IsConstructedGenericType)
            {
                return type.Name;
            }

            var name = type.Name.Substring(0, type.Name.IndexOf('`'));
            return name + "<" + string.Join(", ", type.GenericTypeArguments.Select(CSharpName)) + ">";
        }
    }
}
