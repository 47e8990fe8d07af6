// Stand-in for the XCode ORM, which no registry here serves. Written from the callers in src/,
// it holds only the members they use and stores the rows in a SQLite file through
// Microsoft.Data.Sqlite.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Data.Sqlite;
using XCode.Configuration;
using XCode.DataAccessLayer;

namespace XCode.DataAccessLayer
{
    /// <summary>数据库类型</summary>
    public enum DatabaseType
    {
        /// <summary>Oracle</summary>
        Oracle
    }
}

namespace XCode.Configuration
{
    /// <summary>字段：实体上绑定的一列</summary>
    public class Field
    {
        /// <summary>列名</summary>
        public String Name { get; internal set; }

        /// <summary>原始数据类型，建表时使用</summary>
        public String RawType { get; internal set; }

        /// <summary>长度，来自DataObjectField</summary>
        public Int32 Length { get; internal set; }
    }

    /// <summary>数据表：从实体类的特性读取</summary>
    public class TableItem
    {
        /// <summary>表名</summary>
        public String TableName { get; private set; }

        /// <summary>连接名</summary>
        public String ConnName { get; private set; }

        /// <summary>按BindColumn顺序排列的字段</summary>
        public IList<Field> Fields { get; private set; }

        internal TableItem(Type type)
        {
            BindTableAttribute table = type.GetCustomAttribute<BindTableAttribute>();
            TableName = table.Name;
            ConnName = table.ConnName;
            Fields = type.GetProperties()
                .Select(p => new { Column = p.GetCustomAttribute<BindColumnAttribute>(), Data = p.GetCustomAttribute<DataObjectFieldAttribute>() })
                .Where(c => c.Column != null)
                .OrderBy(c => c.Column.Order)
                .Select(c => new Field { Name = c.Column.Name, RawType = c.Column.RawType, Length = c.Data?.Length ?? 0 })
                .ToList();
        }

        /// <summary>根据列名查找字段，找不到时返回null</summary>
        public Field FindByName(String name)
        {
            return Fields.FirstOrDefault(f => f.Name == name);
        }
    }
}

namespace XCode
{
    /// <summary>绑定表</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class BindTableAttribute : Attribute
    {
        /// <summary>表名</summary>
        public String Name { get; private set; }

        /// <summary>说明</summary>
        public String Description { get; set; }

        /// <summary>连接名，也是数据库文件名</summary>
        public String ConnName { get; set; }

        /// <summary>数据库类型</summary>
        public DatabaseType DbType { get; set; }

        /// <summary>绑定表</summary>
        public BindTableAttribute(String name)
        {
            Name = name;
        }
    }

    /// <summary>绑定列</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class BindColumnAttribute : Attribute
    {
        /// <summary>顺序</summary>
        public Int32 Order { get; private set; }

        /// <summary>列名</summary>
        public String Name { get; private set; }

        /// <summary>原始数据类型</summary>
        public String RawType { get; private set; }

        /// <summary>绑定列</summary>
        public BindColumnAttribute(Int32 order, String name, String description, String defaultValue, String rawType, Int32 precision, Int32 scale, Boolean isUnicode)
        {
            // Only the order, name and raw type are kept; XCode's BindColumnAttribute also exposes
            // the description, default value, precision, scale and Unicode flag that are passed
            // here.
            Order = order;
            Name = name;
            RawType = rawType;
        }
    }

    /// <summary>实体基类</summary>
    public class Entity<TEntity> where TEntity : Entity<TEntity>
    {
        #region 元数据
        /// <summary>元数据</summary>
        public static class Meta
        {
            /// <summary>数据表，从实体类的特性读取一次</summary>
            public static TableItem Table { get; } = new TableItem(typeof(TEntity));
        }
        #endregion

        #region 脏数据
        private readonly HashSet<String> _dirty = new HashSet<String>();
        private readonly Dictionary<String, Object> _extends = new Dictionary<String, Object>();

        /// <summary>是否有属性被修改过</summary>
        protected Boolean HasDirty { get { return _dirty.Count > 0; } }

        /// <summary>属性改变前：新值与当前值相同时返回false</summary>
        protected Boolean OnPropertyChanging(String fieldName, Object newValue)
        {
            return !Object.Equals(this[fieldName], newValue);
        }

        /// <summary>属性改变后：记下被修改的属性</summary>
        protected void OnPropertyChanged(String fieldName)
        {
            _dirty.Add(fieldName);
        }
        #endregion

        #region 获取/设置 字段值
        /// <summary>获取/设置 不属于绑定列的值</summary>
        public virtual Object this[String name]
        {
            get
            {
                Object value;
                return _extends.TryGetValue(name, out value) ? value : null;
            }
            set { _extends[name] = value; }
        }
        #endregion

        #region 验证
        /// <summary>验证：字符串不得超过其列的长度</summary>
        public virtual void Valid(Boolean isNew)
        {
            foreach (Field field in Meta.Table.Fields)
            {
                String value = this[field.Name] as String;
                if (value != null && field.Length > 0 && value.Length > field.Length)
                    throw new ArgumentOutOfRangeException(field.Name, String.Format("{0}的长度不能超过{1}", field.Name, field.Length));
            }
        }
        #endregion
    }

    /// <summary>实体列表</summary>
    public class EntityList<T> : List<T> where T : Entity<T>
    {
        /// <summary>
        /// 保存：每个实体先验证，再插入到程序目录下以连接名命名的SQLite文件；返回保存的行数
        /// </summary>
        public Int32 Save(Boolean useTransaction)
        {
            TableItem table = Entity<T>.Meta.Table;
            // The stub always writes to a SQLite file named after the connection name in the
            // program folder, whatever DbType says; XCode resolves the connection name through its
            // configured connections.
            String file = Path.Combine(AppContext.BaseDirectory, table.ConnName + ".db");
            using (SqliteConnection conn = new SqliteConnection("Data Source=" + file))
            {
                conn.Open();
                SqliteCommand create = conn.CreateCommand();
                create.CommandText = String.Format("CREATE TABLE IF NOT EXISTS \"{0}\" ({1})", table.TableName,
                    String.Join(", ", table.Fields.Select(f => String.Format("\"{0}\" {1}", f.Name, f.RawType))));
                create.ExecuteNonQuery();

                using (SqliteTransaction tran = useTransaction ? conn.BeginTransaction() : null)
                {
                    SqliteCommand insert = conn.CreateCommand();
                    insert.CommandText = String.Format("INSERT INTO \"{0}\" ({1}) VALUES ({2})", table.TableName,
                        String.Join(", ", table.Fields.Select(f => "\"" + f.Name + "\"")),
                        String.Join(", ", table.Fields.Select((f, i) => "$p" + i)));
                    for (Int32 i = 0; i < table.Fields.Count; i++) insert.Parameters.AddWithValue("$p" + i, DBNull.Value);

                    // Each entity is validated as new and then inserted, with no update path;
                    // XCode's save decides for each entity whether to insert or update it.
                    foreach (T entity in this)
                    {
                        entity.Valid(true);
                        for (Int32 i = 0; i < table.Fields.Count; i++)
                            insert.Parameters[i].Value = entity[table.Fields[i].Name] ?? DBNull.Value;
                        insert.ExecuteNonQuery();
                    }
                    if (tran != null) tran.Commit();
                }
            }
            return Count;
        }
    }
}
