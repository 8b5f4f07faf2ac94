// Stand-in for the platform's DTO metadata (Ufida.T.BAP.Web.Util.DtoMetadata): the type of a DTO's field or property.
using System;
using System.Reflection;

namespace Ufida.T.BAP.Web.Util
{
    public static class DtoMetadata
    {
        public static Type GetDtoFieldType(Type dtoType, string fieldName)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;
            FieldInfo field = dtoType.GetField(fieldName, flags);
            if (field != null)
                return field.FieldType;
            PropertyInfo property = dtoType.GetProperty(fieldName, flags);
            return property == null ? null : property.PropertyType;
        }
    }
}
