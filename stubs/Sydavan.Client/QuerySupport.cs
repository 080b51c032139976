// Stand-in for the grid's older managed client (Sydavan.Client.QuerySupport): tag helpers and the
// LINQ provider of NamedCache.QueryObjects. Where-conditions on tags become index conditions that
// the StateServer stand-in evaluates; the rest of a query runs on the objects it returns.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Sydavan.Client.QuerySupport
{
    public static class TagExtensions
    {
        private const string TagIndex = "TagHolder";

        public static void AddTags(this ITaggable obj, IEnumerable<string> tags)
        {
            SparseBitmap bits = obj.TagHolder ?? new SparseBitmap();
            foreach (string tag in tags) bits.Set(obj.NamedCache.GetTagId(tag, true));
            obj.TagHolder = bits;
        }

        public static bool HasAllTags(this ITaggable obj, IEnumerable<string> tags)
        {
            return obj.TagHolder != null && tags.All(t => Has(obj, t));
        }

        public static bool HasAnyTag(this ITaggable obj, IEnumerable<string> tags)
        {
            return obj.TagHolder != null && tags.Any(t => Has(obj, t));
        }

        public static bool HasAnyTag(this ITaggable obj, string tag)
        {
            return obj.TagHolder != null && Has(obj, tag);
        }

        private static bool Has(ITaggable obj, string tag)
        {
            int id = obj.NamedCache.GetTagId(tag, false);
            return id >= 0 && obj.TagHolder.Get(id);
        }

        /// <summary>Turns a call of HasAllTags/HasAnyTag into an index condition; false for other calls.</summary>
        internal static bool ToCondition(MethodCallExpression call, NamedCache cache, IndexCollection filter)
        {
            if (call.Method.DeclaringType != typeof(TagExtensions) || call.Arguments.Count != 2) return false;
            object arg = Expression.Lambda(call.Arguments[1]).Compile().DynamicInvoke();
            IEnumerable<string> tags = arg as string != null ? new[] { (string)arg } : (IEnumerable<string>)arg;
            string op = call.Method.Name == "HasAllTags" ? "all" : "any";
            var ids = tags.Select(t => cache.GetTagId(t, false)).Where(i => i >= 0).ToList();
            if (op == "all" && ids.Count < tags.Count()) ids.Add(-1); // an unknown tag: nothing matches
            if (ids.Count > 0) filter.AddCondition(TagIndex, op, string.Join(",", ids.Select(i => i.ToString()).ToArray()));
            else filter.AddCondition(TagIndex, "all", "-1"); // no known tag: nothing matches
            return true;
        }
    }

    /// <summary>The IQueryable returned by NamedCache.QueryObjects.</summary>
    internal sealed class GridQuery<T> : IOrderedQueryable<T>, IQueryProvider
    {
        private readonly NamedCache _cache;
        private readonly Expression _expression;

        internal GridQuery(NamedCache cache) : this(cache, null) { }

        private GridQuery(NamedCache cache, Expression expression)
        {
            _cache = cache;
            _expression = expression ?? Expression.Constant(this);
        }

        public Type ElementType { get { return typeof(T); } }
        public Expression Expression { get { return _expression; } }
        public IQueryProvider Provider { get { return this; } }

        public IEnumerator<T> GetEnumerator() { return Execute<IEnumerable<T>>(_expression).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public IQueryable CreateQuery(Expression expression)
        {
            Type t = expression.Type.GetGenericArguments()[0];
            return (IQueryable)Activator.CreateInstance(typeof(GridQuery<>).MakeGenericType(t),
                BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { _cache, expression }, null);
        }

        public IQueryable<TElement> CreateQuery<TElement>(Expression expression)
        {
            return new GridQuery<TElement>(_cache, expression);
        }

        public object Execute(Expression expression) { return Run(expression); }
        public TResult Execute<TResult>(Expression expression) { return (TResult)Run(expression); }

        /// <summary>Sends the tag conditions to the store, then runs the rest over the objects it returns.</summary>
        private object Run(Expression expression)
        {
            var filter = new IndexCollection();
            Expression rest = new Rewriter(_cache, filter).Visit(expression);
            var root = new RootReplacer();
            root.Visit(rest);
            MethodInfo load = typeof(NamedCache).GetMethod("Load", BindingFlags.NonPublic | BindingFlags.Instance).MakeGenericMethod(root.ElementType);
            IEnumerable loaded;
            try
            {
                loaded = (IEnumerable)load.Invoke(_cache, new object[] { filter });
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
            IQueryable objects = Queryable.AsQueryable(loaded);
            root.Replacement = Expression.Constant(objects);
            Expression local = root.Visit(rest);
            if (typeof(IQueryable).IsAssignableFrom(local.Type)) return objects.Provider.CreateQuery(local);
            return objects.Provider.Execute(local);
        }

        /// <summary>Removes Where-calls whose condition is one tag helper call, collecting them as conditions.</summary>
        private sealed class Rewriter : ExpressionVisitor
        {
            private readonly NamedCache _cache;
            private readonly IndexCollection _filter;

            public Rewriter(NamedCache cache, IndexCollection filter) { _cache = cache; _filter = filter; }

            protected override Expression VisitMethodCall(MethodCallExpression node)
            {
                if (node.Method.DeclaringType == typeof(Queryable) && node.Method.Name == "Where" && node.Arguments.Count == 2)
                {
                    var lambda = StripQuotes(node.Arguments[1]) as LambdaExpression;
                    var call = lambda == null ? null : lambda.Body as MethodCallExpression;
                    if (call != null && call.Arguments.Count == 2 && call.Arguments[0] == lambda.Parameters[0]
                        && TagExtensions.ToCondition(call, _cache, _filter))
                    {
                        Expression source = Visit(node.Arguments[0]);
                        return source.Type == node.Type ? source : Expression.Call(typeof(Queryable), "Cast", new[] { node.Type.GetGenericArguments()[0] }, source);
                    }
                }
                return base.VisitMethodCall(node);
            }

            private static Expression StripQuotes(Expression e)
            {
                while (e.NodeType == ExpressionType.Quote) e = ((UnaryExpression)e).Operand;
                return e;
            }
        }

        /// <summary>Finds the query's root (a GridQuery) and puts the loaded objects in its place.</summary>
        private sealed class RootReplacer : ExpressionVisitor
        {
            public Type ElementType;
            public Expression Replacement;

            protected override Expression VisitConstant(ConstantExpression node)
            {
                if (node.Value == null || !node.Value.GetType().IsGenericType || node.Value.GetType().GetGenericTypeDefinition() != typeof(GridQuery<>))
                    return node;
                ElementType = node.Value.GetType().GetGenericArguments()[0];
                return Replacement ?? node;
            }
        }
    }
}
