/*
 * Hooks for changing how the PetaPoco mapper turns types into tables, properties into columns and
 * values to and from the database; IMapper2 adds a converter chosen by destination type instead of
 * by property.
 */
using System;
using System.Reflection;

namespace NewsletterStudio.Infrastucture.Data.PetaPoco
{
    public interface IMapper
    {
        void GetTableInfo(Type t, TableInfo ti);

        bool MapPropertyToColumn(PropertyInfo pi, ref string columnName, ref bool resultColumn);

        Func<object, object> GetFromDbConverter(PropertyInfo pi, Type SourceType);

        Func<object, object> GetToDbConverter(Type SourceType);
    }

    public interface IMapper2 : IMapper
    {
        Func<object, object> GetFromDbConverter(Type DestType, Type SourceType);
    }
}
