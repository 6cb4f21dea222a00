/*
 * Extension methods on LiteDatabase that choose a collection for each type by name and pass common
 * operations on to it. The name comes from a CollectionAttribute on the class, or else from the
 * lowercased type name, so class TaskFile maps to "taskfile". Update, both Delete overloads and
 * DropCollection return null whatever the outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LiteDB;
using System.Reflection;
using Synotec.Mobile.UI;
using System.Linq.Expressions;

namespace Synotec.Mobile.Utils
{
    [AttributeUsage(AttributeTargets.Class)]
    public class CollectionAttribute : Attribute
    {
        public string Name { get; set; }

        public CollectionAttribute(string name)
        {
            Name = name;
        }
    }

    public static class LiteDbExtensions
    {
        private static string Name<T>() where T : new()
        {
            var type = typeof(T);

            CollectionAttribute attr = type.GetCustomAttribute<CollectionAttribute>();
            if(attr != null)
            {
                return attr.Name;
            }

            return type.Name.ToLower();
        }

        public static ILiteCollection<T> Collection<T>(this LiteDatabase db) where T : new()
        {
            return db.GetCollection<T>(Name<T>());
        }

        public static T Get<T>(this LiteDatabase db, object id) where T : new()
        {
            return db.Collection<T>().FindById(new BsonValue(id));
        }

        public static List<T> GetAll<T>(this LiteDatabase db) where T : new()
        {
            return db.Collection<T>().FindAll().ToList();
        }

        public static BsonValue Insert<T>(this LiteDatabase db, T record) where T : new()
        {
            return db.Collection<T>().Insert(record);
        }

        public static BsonValue Update<T>(this LiteDatabase db, T record) where T : new()
        {
            db.Collection<T>().Update(record);

            return null;
        }

        public static BsonValue Delete<T>(this LiteDatabase db, T record) where T : new()
        {
            // The id is found by mapping the record to a BsonDocument and reading "_id", so the
            // record's mapped id must match the stored one.
            db.Collection<T>().Delete(db.Mapper.ToDocument(record)["_id"]);

            return null;
        }

        public static BsonValue Delete<T>(this LiteDatabase db, Expression<Func<T, bool>> predicate) where T : new()
        {
            db.Collection<T>().DeleteMany(predicate);

            return null;
        }

        public static BsonValue DropCollection<T>(this LiteDatabase db) where T : new()
        {
            db.DropCollection(Name<T>());

            return null;
        }
    }
}
