using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace SQLite
{
    /// <summary>
    /// Provides methods which allow to query an SQLite database.
    /// </summary>
    /// <typeparam name="T">The type of the table.</typeparam>
    public class TableQuery<T> : IEnumerable<T> where T : new()
    {
        /// <summary>
        /// One ordering key with its direction.
        /// </summary>
        private class Ordering
        {
            public string ColumnName { get; set; }
            public bool Ascending { get; set; }
        }

        /// <summary>
        /// Pairs generated SQL text with the value it evaluated to.
        /// </summary>
        private class CompileResult
        {
            public string CommandText { get; set; }
            public object Value { get; set; }
        }

        private SQLiteConnection connection;

        private TableMapping table;

        public SQLiteConnection Connection
        {
            get { return connection; }
            private set { connection = value; }
        }

        public TableMapping Table
        {
            get { return null; }
            private set { }
        }

        // Persistent query state
        private List<Ordering> orderings;

        /// <summary>
        /// Null means no limit has been set, which is not the same as a limit of zero.
        /// </summary>
        private int? limit;

        private int? offset;

        /// <summary>
        /// Takes a mapping that already exists instead of resolving it from T.
        /// </summary>
        private TableQuery(SQLiteConnection conn, TableMapping table)
        {
            Connection = conn;
            Table = table;
        }

        /// <summary>
        /// Creates a new <see cref="TableQuery{T}"/> object which allows querying on a given database connection.
        /// </summary>
        /// <param name="conn">The database to query</param>
        public TableQuery(SQLiteConnection conn)
        {
            Connection = conn;
            // Here the mapping is looked up from T on the connection.
            Table = Connection.GetMapping<T>();
        }

        public TableQuery<T> Clone()
        {
            return null;
        }

        /// <summary>
        /// Filters the query by adding a constrain.
        /// </summary>
        /// <param name="predExpr">The expression which represents a clause for the query.</param>
        public TableQuery<T> Where(Expression<Func<T, bool>> predExpr)
        {
            return null;
        }

        public TableQuery<T> Take(int n)
        {
            return null;
        }

        public TableQuery<T> Skip(int n)
        {
            return null;
        }

        /// <summary>
        /// Adds an ascending ordering to the query object.
        /// </summary>
        /// <param name="orderExpr">The expression which describes the ordering.</param>
        public TableQuery<T> OrderBy<U>(Expression<Func<T, U>> orderExpr)
        {
            return null;
        }

        /// <summary>
        /// Adds an descending ordering to the query object.
        /// </summary>
        /// <param name="orderExpr">The expression which describes the ordering.</param>
        public TableQuery<T> OrderByDescending<U>(Expression<Func<T, U>> orderExpr)
        {
            return null;
        }

        /// <summary>
        /// Works on a clone, so the query it is called on keeps its own limit and offset. The
        /// expression body must be a ConstantExpression, or the cast throws InvalidCastException. A
        /// constant that is not an int becomes null through "as int?", which clears the setting.
        /// </summary>
        private TableQuery<T> SetLimitOrOffset<TValue>(Expression<Func<T, TValue>> valueExpr, bool isLimit)
        {
            var q = this.Clone();
            // Each call changes either the limit or the offset, never both.
            if (isLimit) q.limit = ((ConstantExpression)valueExpr.Body).Value as int?;
            if (!isLimit) q.offset = ((ConstantExpression)valueExpr.Body).Value as int?;
            return q;
        }

        private void ValidateExpression(Expression expr)
        {
        }

        private SQLiteCommand PrepareCommand(string commandText)
        {
            return null;
        }

        private CompileResult CompileExpr(Expression expr, List<object> queryArgs)
        {
            return null;
        }

        private string GetBinaryText(BinaryExpression expr, CompileResult result)
        {
            // The operator is written as the ExpressionType name, not as an SQL symbol. For x =>
            // x.A > x.B this gives "(A GreaterThan B)". The result argument is never read here.
            return String.Format("({0} {1} {2})", GetExpressionText(expr.Left), expr.NodeType, GetExpressionText(expr.Right));
        }

        private string GetExpressionText(Expression expr)
        {
            // Only member access and binary nodes produce text. Any other node, such as a
            // constant, gives an empty string, so x.A == 5 yields "(A Equal )".
            if (expr is MemberExpression)
                return ((MemberExpression)expr).Member.Name;
            else if (expr is BinaryExpression)
                return GetBinaryText((BinaryExpression)expr, null);
            return String.Empty;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return null;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return null;
        }

        public int Count()
        {
            return 0;
        }
    }
}
