/*
 * A lazy LINQ query that only holds an expression tree and its provider; nothing runs until it is
 * enumerated. A root query wraps itself as a constant expression, and operators applied to it go
 * through the provider's CreateQuery to build new Query instances around larger trees. Enumeration
 * and ToString both hand the stored tree to the provider, for results and for query text.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Linq;
using System.Linq.Expressions;

namespace MineDex
{
    public class Query<T> : IQueryable<T>, IQueryable, IEnumerable<T>, IOrderedQueryable<T>, IOrderedQueryable
    {
        private QueryProvider _provider;
        private Expression _expression;

        public Query(QueryProvider provider)
        {
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }
            this._provider = provider;
            // A fresh query's Expression is therefore a ConstantExpression whose value is this
            // instance.
            this._expression = Expression.Constant(this);
        }
        public Query(QueryProvider provider, Expression expression)
        {
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }
            if (expression == null)
            {
                throw new ArgumentNullException("expression");
            }
            // Rejects trees whose result type is not an IQueryable<T>, for example a Query<int>
            // given a tree typed IQueryable<string>.
            if (!typeof(IQueryable<T>).IsAssignableFrom(expression.Type))
            {
                throw new ArgumentOutOfRangeException("expression");
            }
            this._provider = provider;
            this._expression = expression;
        }

        Expression IQueryable.Expression
        {
            get { return this._expression; }
        }

        Type IQueryable.ElementType
        {
            get { return typeof(T); }
        }

        IQueryProvider IQueryable.Provider
        {
            get { return this._provider; }
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Each enumeration calls Execute again, so results are not cached; the result must be
            // castable to IEnumerable<T>, or InvalidCastException is thrown.
            return ((IEnumerable<T>)this._provider.Execute(this._expression)).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)this._provider.Execute(this._expression)).GetEnumerator();
        }

        public override string ToString()
        {
            // The text comes from the provider, so printing a query shows its query text rather
            // than the type name.
            return this._provider.GetQueryText(this._expression);
        }
    }
}
