// Stand-in for SqlSugar, which the NuGet registry here does not serve: a query over the rows of one table,
// run when ToList, ToPageList, First or Count is called; conditions are applied in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace SqlSugar
{
    public class SugarQueryable<T>
    {
        private readonly SqlSugarScope _db;
        private readonly Func<IEnumerable<T>> _rows;

        internal SugarQueryable(SqlSugarScope db, Func<IEnumerable<T>> rows)
        {
            _db = db;
            _rows = rows;
        }

        /// <summary>
        /// A row whose condition can't be evaluated (a null value, an item that isn't there) does not match, as NULL in SQL.
        /// </summary>
        public SugarQueryable<T> Where(Expression<Func<T, bool>> expression)
        {
            Func<T, bool> condition = expression.Compile();
            return new SugarQueryable<T>(_db, () => _rows().Where(row =>
            {
                try
                {
                    return condition(row);
                }
                catch (Exception e) when (e is NullReferenceException || e is ArgumentOutOfRangeException)
                {
                    return false;
                }
            }));
        }

        public SugarQueryable<T> WhereIF(bool isWhere, Expression<Func<T, bool>> expression)
        {
            return isWhere ? Where(expression) : this;
        }

        /// <summary>
        /// Fills a one-to-many list property (see <see cref="Navigate"/>) of each row.
        /// </summary>
        public SugarQueryable<T> Includes<TItem>(Expression<Func<T, List<TItem>>> navigation) where TItem : class, new()
        {
            PropertyInfo property = (PropertyInfo)((MemberExpression)navigation.Body).Member;
            PropertyInfo foreignKey = typeof(TItem).GetProperty(property.GetCustomAttribute<Navigate>()!.Name)!;
            PropertyInfo primaryKey = typeof(T).GetProperties().First(o => o.GetCustomAttribute<SugarColumn>()?.IsPrimaryKey == true);
            return new SugarQueryable<T>(_db, () =>
            {
                ILookup<object?, TItem> items = _db.Queryable<TItem>().ToList().ToLookup(o => foreignKey.GetValue(o));
                List<T> rows = _rows().ToList();
                rows.ForEach(o => property.SetValue(o, items[primaryKey.GetValue(o)].ToList()));
                return rows;
            });
        }

        public SugarQueryable<T> OrderByDescending<TKey>(Expression<Func<T, TKey>> expression)
        {
            Func<T, TKey> key = expression.Compile();
            return new SugarQueryable<T>(_db, () => _rows().OrderByDescending(key));
        }

        public SugarQueryable<TResult> Select<TResult>(Expression<Func<T, TResult>> expression)
        {
            Func<T, TResult> select = expression.Compile();
            return new SugarQueryable<TResult>(_db, () => _rows().Select(select));
        }

        public List<T> ToList()
        {
            return _rows().ToList();
        }

        /// <summary>
        /// The page, counted from 1.
        /// </summary>
        public List<T> ToPageList(int pageNumber, int pageSize)
        {
            return _rows().Skip((pageNumber - 1) * pageSize).Take(pageSize).ToList();
        }

        /// <summary>
        /// The first row, null where nothing matches.
        /// </summary>
        public T? First()
        {
            return _rows().FirstOrDefault();
        }

        public int Count()
        {
            return _rows().Count();
        }
    }
}
