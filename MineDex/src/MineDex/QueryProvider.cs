/*
 * Base for LINQ providers: subclasses supply Execute and GetQueryText, and this class implements
 * IQueryProvider on top of them by wrapping expressions in Query<T> and forwarding execution.
 */
using System;

using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace MineDex
{
    public abstract class QueryProvider : IQueryProvider
    {

        public abstract string GetQueryText(Expression expression);
        public abstract Object Execute(Expression expression);

        protected QueryProvider() { }

        IQueryable<S> IQueryProvider.CreateQuery<S>(Expression expression)
        {
            return new Query<S>(this, expression);
        }

        IQueryable IQueryProvider.CreateQuery(Expression expression)
        {
            // The element type comes from the expression's type so that a Query with the matching
            // generic argument can be built by reflection.
            Type elementType = TypeSystem.GetElementType(expression.Type);
            try
            {
                return (IQueryable)Activator.CreateInstance(typeof(Query<>).MakeGenericType(elementType), new object[] { this, expression });
            }
            catch (TargetInvocationException tie)
            {
                // Activator wraps constructor exceptions in TargetInvocationException; the inner
                // one is rethrown so callers see, say, the ArgumentOutOfRangeException from
                // Query's type check.
                throw tie.InnerException;
            }
        }

        S IQueryProvider.Execute<S>(Expression expression)
        {
            // The untyped result is cast to S; a mismatch throws InvalidCastException.
            return (S)this.Execute(expression);
        }

        object IQueryProvider.Execute(Expression expression)
        {
            return this.Execute(expression);
        }
    }
}
